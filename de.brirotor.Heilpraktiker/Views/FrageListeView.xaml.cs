/*
 * Shows the question list as round numbered buttons, one per question added to the view model's
 * question collection, each colored by its answer state with separate light and dark theme colors.
 * The constructor stores and binds the view model and subscribes to the collection, so buttons
 * appear only for items added after construction. Pressing a button or tapping a list item runs
 * the view model's select command with that question's number.
 */
using de.brirotor.Heilpraktiker.Model;
using de.brirotor.Heilpraktiker.ViewModels;

using Page = Microsoft.Maui.Controls.Page;

namespace de.brirotor.Heilpraktiker.Views;

public partial class FrageListeView : ContentPage
{
    private readonly FrageListeViewModel frageListeViewModel;

    public FrageListeView(FrageListeViewModel fragen)
    {
        ArgumentNullException.ThrowIfNull(fragen);
        InitializeComponent();

        // The field must be set before subscribing, because the change handler reads the select
        // command from it.
        frageListeViewModel = fragen;
        this.BindingContext = fragen;

        fragen.Fragen.CollectionChanged += FrageListeViewModel_CollectionChanged;
    }

    private void FrageListeViewModel_CollectionChanged(
        object? sender,
        System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // Each item added by this event becomes one button, appended after those already shown.
        foreach (InternFrage item in e.NewItems!)
        {
            // The key names a color resource: answered correctly gives "Richtig", answered wrongly
            // gives "Falsch", and unanswered gives "Gewaehlt".
            string btnColor;
            if (item.Frage.IsBeantwortet)
            {
                if (item.Frage.IsRichtigBeantwortet)
                {
                    btnColor = "Richtig";
                }
                else
                {
                    btnColor = "Falsch";
                }
            }
            else
            {
                btnColor = "Gewaehlt";
            }

            Button btn = new()
            {
                Text = item.Nr.ToString(System.Globalization.CultureInfo.InvariantCulture),
                FontSize = 15.0,
                FontFamily = "Avenir-Roman",
                FontAttributes = FontAttributes.Bold,
                HeightRequest = 50.0,
                WidthRequest = 50.0,
                CornerRadius = 25,
                Margin = new Thickness(4.0),
                Command = frageListeViewModel.SelectFrageCommand,
                CommandParameter = item.Nr,
            };

            // The dark color comes from the same key plus "Dark", e.g. "Falsch" in light mode and
            // "FalschDark" in dark mode.
            btn.SetAppThemeColor(
                BackgroundColorProperty,
                (Color)Application.Current!.Resources[btnColor],
                (Color)Application.Current!.Resources[btnColor + "Dark"]);
            btn.SetAppThemeColor(
                Button.TextColorProperty,
                (Color)Application.Current!.Resources["LightLabel"],
                (Color)Application.Current!.Resources["LightLabelDark"]);

            FragenCollection.Children.Add(btn);
        }
    }

    private void ListView_ItemTapped(object? sender, EventArgs e)
    {
        if (e is ItemTappedEventArgs args)
        {
            if (BindingContext is FrageListeViewModel viewModel)
            {
                if (args.Item is InternFrage internFrage)
                {
                    // Passes the question number, the same parameter the buttons send.
                    viewModel.SelectFrageCommand.Execute(internFrage.Nr);
                }
            }
        }
    }

    private void ContentPage_Disappearing(object? sender, EventArgs e)
    {
    }
}
