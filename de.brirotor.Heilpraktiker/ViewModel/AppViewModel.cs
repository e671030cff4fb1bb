/*
 * Abstract base view model holding shared state for derived pages: the licence service, a
 * dispatcher, observable title and initialized flag, the fixed selectable categories and two
 * category collections.
 */
using de.brirotor.Heilpraktiker.Collections;
using de.brirotor.Heilpraktiker.Model.AccessLayer;
using de.brirotor.Heilpraktiker.Model.Licensing;
using de.brirotor.Heilpraktiker.ViewModel.Factories;
using Microsoft.Maui.Dispatching;

namespace de.brirotor.Heilpraktiker.ViewModel
{
    /// <summary>
    /// Base of the question bank's view models: title, question count per category, licences.
    /// </summary>
    public abstract partial class AppViewModel(IDbAccess dbAccess, ITutorialAccess tutorialAccess, Security security, LicenseService licenceAccess, AppPageViewModelFactory pageViewModelFactory) : ObservableObject
    {
        /// <summary>
        /// Kept in a protected field so derived view models can reach each exam type's licence.
        /// </summary>
        protected readonly LicenseService licenceAccess = licenceAccess;

        /// <summary>
        /// Has no initializer and is not set by the constructor, so it stays null until assigned.
        /// </summary>
        public IDispatcher Dispatcher { get; set; }

        /// <summary>
        /// The ObservableProperty attribute generates a public Title property that raises
        /// PropertyChanged when its value changes.
        /// </summary>
        [ObservableProperty]
        private string title;

        [ObservableProperty]
        private bool isInitialized;

        /// <summary>The categories that can be chosen for an exam.</summary>
        public static IReadOnlyList<string> SelectableReferences { get; } =
            ["VITALFUNKTIONEN", "ORGANE", "ZAEHLFRAGEN", "RECHTSKUNDE_P1", "RECHTSKUNDE_P2", "ARZNEIMITTEL", "INFEKTK", "SONSTIGENSTOFFE", "UAW"];

        public CategoryCollection CategoryQuestionCount { get; } = new();

        protected readonly CategoryCollection mustWaitBeforeRaceCount = new();
    }
}
