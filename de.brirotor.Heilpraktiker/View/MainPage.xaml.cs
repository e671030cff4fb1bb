/*
 * Shows the main page, bound to the view model its constructor receives.
 */
using de.brirotor.Heilpraktiker.ViewModel;

namespace de.brirotor.Heilpraktiker.View;

public partial class MainPage : ContentPage
{
	public MainPage(MainPageViewModel viewModel)
	{
		InitializeComponent();
		BindingContext = viewModel;
	}
}
