/*
 * Settings page whose XAML bindings resolve against the view model passed to its constructor.
 */
using de.brirotor.Heilpraktiker.ViewModels;

namespace de.brirotor.Heilpraktiker.Views;

public partial class SettingsView : ContentPage
{
	public SettingsView(SettingsViewModel settings)
	{
		InitializeComponent();
		BindingContext = settings;
	}
}
