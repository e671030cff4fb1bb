/*
 * Runs the application lifecycle. The constructor stores the purchase-restore service and attaches
 * handlers for process-wide unhandled exceptions and unobserved task exceptions. OnStart starts
 * App Center with Analytics and Crashes. On the first launch it asks whether earlier purchases
 * should be restored and shows a second alert for success or failure. CreateWindow wraps an
 * AppShell in the window.
 */
using de.brirotor.Heilpraktiker.Model;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using System;
using System.Threading.Tasks;

namespace de.brirotor.Heilpraktiker
{
    public partial class App : Application
    {
        private readonly AppStoreService appStoreService;

        private static void FatalExceptionObject(object exceptionObject)
        {
            var exception = exceptionObject as Exception;
        }

        public App(AppStoreService appStoreService)
        {
            this.appStoreService = appStoreService;

            // These handlers are attached before InitializeComponent, so they are in place while
            // the XAML resources load.
            AppDomain.CurrentDomain.UnhandledException += (_, e) => FatalExceptionObject(e.ExceptionObject);
            TaskScheduler.UnobservedTaskException += (_, e) => FatalExceptionObject(e.Exception);

            InitializeComponent();
        }

        /// <summary>
        /// OnStart is an async void override, so the base class cannot await the alerts or the
        /// restore.
        /// </summary>
        protected override async void OnStart()
        {
            AppCenter.Start("ios={ios-app-secret};android={android-app-secret}", typeof(Analytics), typeof(Crashes));

            if (UserSettings.FirstStart)
            {
                // The flag is cleared before the prompt appears, so the question comes up only on
                // this start, even when the user says no or the restore fails.
                UserSettings.FirstStart = false;

                bool restore = await Shell.Current.DisplayAlert("", "Sollen gekaufte Prüfungen wiederhergestellt werden?", "Ja", "Nein");
                if (restore)
                {
                    // The boolean result alone decides which of the two follow-up alerts is shown.
                    bool restored = await appStoreService.KaeufeWiederherstellen();
                    if (restored)
                    {
                        await Shell.Current.DisplayAlert("", "Bereits getätigte Käufe wurden wiederhergestellt", "OK");
                    }
                    else
                    {
                        await Shell.Current.DisplayAlert("", "Es is ein Fehler beim Wiederherstellen der getätigten Käufe aufgetreten", "OK");
                    }
                }
            }
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

        protected override Window CreateWindow(IActivationState? activationState)
        {
            return new Window(new AppShell());
        }
    }
}
