using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;
using de.brirotor.Heilpraktiker.Common;

namespace de.brirotor.Heilpraktiker.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PruefungView : ContentPage
{
#if IOS || ANDROID
	FloatingActionButton fab;
#endif

	public PruefungView()
	{
		InitializeComponent();
		HandlerChanged += (s, e) => { hidePruefen(); };

#if IOS || ANDROID
		// FAB erstellen
		fab = new FloatingActionButton(this)
		{
			Text = "✓ Prüfen",
			BackgroundColor = Colors.Blue,
			TextColor = Colors.White,
			IsVisible = false,  // Initial nicht sichtbar
			Margin = new Thickness(20)
		};

		// FAB zum Layout hinzufügen
		var mainGrid = (Grid)Content;
		mainGrid.Children.Add(fab);
#endif
	}

	private void OnFrageAntwortChanged(object sender, CheckedChangedEventArgs e)
	{
		var radioButton = (RadioButton)sender;
		if (radioButton.BindingContext is not FrageAntwort frageAntwort) return;
		if (!radioButton.IsChecked) return;

		frageAntwort.gewaehlt = true;
		hidePruefen();
	}

	private void hidePruefen()
	{
		if (BindingContext is not PruefungViewModel model) return;

		var allAnswered = model.Fragen.All(f => f.FrageAntworten.Any(a => a.gewaehlt));
		CommitButton.IsVisible = allAnswered;
#if IOS || ANDROID
		// FAB ein-/ausblenden
		fab.IsVisible = allAnswered;
#else
		HelpButton.IsVisible = !allAnswered;
#endif
	}
}
