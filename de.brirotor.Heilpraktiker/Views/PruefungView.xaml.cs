/*
 * Shows a quiz view model on a MAUI page and passes answer taps to it. The constructor binds the
 * model. Unless the current shell route contains "auswertung", it also adds a toolbar item bound
 * to the model's AuswertungCommand. Both tap handlers take the answer from the sender's binding
 * context and run the model's selection command if it can execute.
 */
using System;
using System.Linq;
using Microsoft.Maui.Controls;
using de.brirotor.Heilpraktiker.ViewModels;

namespace de.brirotor.Heilpraktiker.Views;

public partial class PruefungView : ContentPage
{
	public PruefungView(PruefungViewModel pruefung) : this()
	{   

		// Rejects a null model before the toolbar item takes its command from it.
		BindingContext = pruefung ?? throw new ArgumentNullException("pruefung");

        // The route is read once, at construction, so later navigation leaves the toolbar as
        // built.
        ShellNavigationState state = Shell.Current.CurrentState;

        // This is a case-sensitive substring test on the whole route. A match empties the toolbar
        // instead of adding the item.
        if (state.Location.OriginalString.Contains("auswertung"))
        {
			ToolbarItems.Clear();
		}
        else
        {
			ToolbarItems.Add(new ToolbarItem { Text = "Auswertung", Command = pruefung.AuswertungCommand });
		}
    }

	private void AntwortRow_Tapped(object sender, EventArgs e)
    {
        PruefungViewModel? model = (BindingContext as PruefungViewModel);
        if (model != null)
        {
			VisualElement? element = sender as VisualElement;
            if (element != null)
            {
                AntwortViewModel? antwort = (element.BindingContext as AntwortViewModel);
                if (antwort != null)
                {
                    // If any earlier cast fails or CanExecute is false, the tap is silently
                    // ignored.
                    if (model.ChangeAntwortSelectedCommand.CanExecute(antwort))
                    {
                        model.ChangeAntwortSelectedCommand.Execute(antwort);
                    }
                }
            }
        }
	}

    private void RadioButton_Tapped(object sender, EventArgs e)
    {
        PruefungViewModel? model = (BindingContext as PruefungViewModel);
        if (model != null)
        {
            RadioButton? radioButton = sender as RadioButton;
            if (radioButton != null)
            {
				// This handler uses the same lookup as AntwortRow_Tapped but accepts only
				// RadioButton senders.
				AntwortViewModel? antwort = (radioButton.BindingContext as AntwortViewModel);
                if (antwort != null)
                {
                    if (model.ChangeAntwortSelectedCommand.CanExecute(antwort))
                    {
						model.ChangeAntwortSelectedCommand.Execute(antwort);
                    }
                }
            }
        }
    }
}
