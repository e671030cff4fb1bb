using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;
using de.brirotor.Heilpraktiker.Common;
using de.brirotor.Heilpraktiker.ViewModels;

namespace de.brirotor.Heilpraktiker.Views;

public partial class PruefungView : ContentPage
{
#if IOS || ANDROID
	FloatingActionButton fab;
#endif

	private void OnFrageAntwortChanged(object sender, CheckedChangedEventArgs e)
	{
		var radioButton = (RadioButton)sender;
		if (radioButton.BindingContext is not AntwortViewModel frageAntwort) return;
		if (!radioButton.IsChecked) return;

		frageAntwort.IsGewaehlt = true;
		UpdatePruefenVisibility();
	}

	private void UpdatePruefenVisibility()
	{
		if (BindingContext is not PruefungViewModel model) return;

		var allAnswered = model.Fragen.All(f => f.Antworten.Any(a => a.IsGewaehlt));
		CommitButton.IsVisible = allAnswered;
#if IOS || ANDROID
		// FAB ein-/ausblenden
		fab.IsVisible = allAnswered;
#else
		HelpButton.IsVisible = !allAnswered;
#endif
	}
}
