/*
 * Shows an evaluation page bound to the given view model. Whenever questions are added to its
 * Fragen collection, it appends one round numbered button per new question to FragenCollection.
 * Each button passes its question to SelectFrageCommand and takes its colors from theme resources
 * according to the answer state.
 */
using de.brirotor.Heilpraktiker.ViewModels;

namespace de.brirotor.Heilpraktiker.Views;

public partial class AuswertungView : ContentPage
{
    public AuswertungView( AuswertungViewModel auswertung )
    {
        InitializeComponent();
        // The view model is checked for null before the subscription below, and the handler later
        // reads it back from BindingContext.
        BindingContext = auswertung ?? throw new ArgumentNullException( nameof( auswertung ) );
        auswertung.Fragen.CollectionChanged += Auswertung_CollectionChanged;
    }

    private void Auswertung_CollectionChanged( object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e )
    {
        var viewModel = (AuswertungViewModel) BindingContext;
        // Count is read after the change, so with three questions and one added, Count is 4 and
        // the new button is labeled 4.
        int fragenIndex = viewModel.Fragen.Count;

        foreach ( FrageViewModel frage in e.NewItems! )
        {
            // Answered questions map to Richtig or Falsch and unanswered ones to Gewaehlt, and the
            // Dark-suffixed key gives the dark-theme color.
            string buttonBackgroundColorKeyPrefix = frage.IsBeantwortet
                ? ( frage.IsRichtigBeantwortet ? "Richtig" : "Falsch" )
                : "Gewaehlt";

            var button = new Button() {
                Text = fragenIndex.ToString( System.Globalization.CultureInfo.InvariantCulture ),
                FontSize = 15,
                FontFamily = "Avenir-Roman",
                FontAttributes = FontAttributes.Bold,
                Command = viewModel.SelectFrageCommand,
                CommandParameter = frage,
                HeightRequest = 50,
                WidthRequest = 50,
                CornerRadius = 25,
                Margin = new Thickness( 4 )
            };

            button.SetAppThemeColor( BackgroundColorProperty, (Color) Application.Current.Resources[buttonBackgroundColorKeyPrefix], (Color) Application.Current.Resources[$"{buttonBackgroundColorKeyPrefix}Dark"] );
            button.SetAppThemeColor( Button.TextColorProperty, (Color) Application.Current.Resources["LightLabel"], (Color) Application.Current.Resources["LightLabelDark"] );
            FragenCollection.Children.Add( button );
            fragenIndex++;
        }
    }
}
