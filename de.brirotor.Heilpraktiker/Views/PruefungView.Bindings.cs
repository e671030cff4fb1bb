/*
 * Wires the controls of the exam page to a PruefungViewModel in code using compiled lambda
 * bindings, so the bindings only resolve once a PruefungViewModel is the page's BindingContext.
 * The answer state and the mode decide which text and buttons are visible.
 */
using CommunityToolkit.Maui.Converters;
using de.brirotor.Heilpraktiker.ViewModels;

namespace de.brirotor.Heilpraktiker.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PruefungView : ContentPage
{
    public PruefungView()
    {
        Setup();
    }

    void Setup()
    {
        // Must run first because it creates the named controls that the later SetBinding calls
        // use.
        InitializeComponent();

        // Header
        this.SetBinding(TitleProperty, static (PruefungViewModel v) => v.PageTitel);
        backButton.SetBinding(IsVisibleProperty, static (PruefungViewModel v) => v.IsAntwortVisible);

        // Frage
        labelFrageText.SetBinding(Label.TextProperty, static (PruefungViewModel v) => v.AktuelleFrage!.FrageText);
        // Inverted so the question text hides while IsAntwortVisible is true, the opposite of the
        // back button.
        labelFrageText.SetBinding(IsVisibleProperty, static (PruefungViewModel v) => v.IsAntwortVisible, converter: new InvertedBoolConverter());

        labelAntwortText.SetBinding(Label.TextProperty, static (PruefungViewModel v) => v.AktuelleFrage!.AntwortText);
        
        // Button
        buttonAntwort.SetBinding(Button.TextProperty, static (PruefungViewModel v) => v.AntwortButtonText);
        buttonAntwort.SetBinding(Button.CommandProperty, static (PruefungViewModel v) => v.AntwortenCommand);
        // Together with the buttonOk binding, exactly one of the two is shown; for example, Modus
        // equal to Fragen shows buttonAntwort and hides buttonOk.
        buttonAntwort.SetBinding(IsVisibleProperty, static (PruefungViewModel v) => v.Modus, converter: new IsEqualConverter(), converterParameter: Model.Modus.Fragen);

        buttonOk.SetBinding(Button.TextProperty, static (PruefungViewModel v) => v.AntwortButtonText);
        buttonOk.SetBinding(IsVisibleProperty, static (PruefungViewModel v) => v.Modus, converter: new IsEqualConverter(), converterParameter: Model.Modus.Antworten);

        // Footer
        collectionViewAntwort.SetBinding(ItemsView.ItemsSourceProperty, static (PruefungViewModel v) => v.AktuelleFrage!.Antworten);

        // The previous and next buttons both invoke the same ChangeFrageCommand.
        buttonVorherige.SetBinding(Button.CommandProperty, static (PruefungViewModel v) => v.ChangeFrageCommand);

        labelNr.SetBinding(Label.TextProperty, static (PruefungViewModel v) => v.FrageNrText);
        // A Label has no command property, so a tap recognizer carries ShowFrageListe.
        var labelNrTap = new TapGestureRecognizer();
        labelNrTap.SetBinding(TapGestureRecognizer.CommandProperty, static (PruefungViewModel v) => v.ShowFrageListe);
        labelNr.GestureRecognizers.Add(labelNrTap);

        buttonNext.SetBinding(Button.CommandProperty, static (PruefungViewModel v) => v.ChangeFrageCommand);
    }
}
