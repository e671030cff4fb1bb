using de.brirotor.Heilpraktiker.ViewModels;

namespace de.brirotor.Heilpraktiker.Views;

/// <summary>
/// The exam list: a tapped set starts once it may (bought, free or bought just now); coming back
/// from an exam releases it.
/// </summary>
public partial class PruefungsListeView : ContentPage
{
    private readonly PruefungsListeViewModel viewModel;

    public PruefungsListeView(PruefungsListeViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = this.viewModel = viewModel;
    }

    private async void ListView_ItemTapped(object? sender, ItemTappedEventArgs e)
    {
        PruefungenListView.SelectedItem = null;
        if (e.Item is PruefungsKopf pruefung && await viewModel.CheckIfPruefungCanStartAsync(pruefung))
        {
            viewModel.SelectPruefungCommand.Execute((pruefung, (bool?)null));
        }
    }

    private void ContentPage_Appearing(object? sender, EventArgs e)
    {
        viewModel.ExitedPruefungCommand.Execute(null);
    }
}
