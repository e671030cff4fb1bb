/*
 * Backs the settings page with two commands. One asks the app store service to restore earlier
 * purchases and reports the result in an alert; the other opens the fixed imprint address through
 * the system launcher.
 */
using System.Windows.Input;
using de.brirotor.Heilpraktiker.Model;

namespace de.brirotor.Heilpraktiker.ViewModels
{
    /// <summary>
    /// Settings page: restores purchases and opens the imprint.
    /// </summary>
    public class SettingsViewModel : ViewModelBase
    {
        private const string ImpressumUrl = "https://www.trainer.example/impressum";

        public ICommand KaeufeWiederherstellenCommand { get; }
        public ICommand ImpressumCommand { get; }

        public SettingsViewModel(AppStoreService appStoreService)
        {
            KaeufeWiederherstellenCommand = new Command(async () =>
            {
                // Only the boolean is used: true gives the success message and false the error
                // message, each with an empty title and a single OK button.
                bool restored = await appStoreService.KaeufeWiederherstellen();
                await Shell.Current.DisplayAlert("", restored
                    ? "Bereits getätigte Käufe wurden wiederhergestellt"
                    : "Es is ein Fehler beim Wiederherstellen der getätigten Käufe aufgetreten", "OK");
            });

            ImpressumCommand = new Command(async () => await Launcher.Default.OpenAsync(ImpressumUrl));
        }
    }
}
