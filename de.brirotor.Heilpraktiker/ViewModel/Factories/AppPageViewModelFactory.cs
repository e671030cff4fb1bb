/*
 * Builds the shell and exam page view models from one set of services taken by the primary
 * constructor, so callers need not gather them. Each call returns a new instance and also hands
 * the factory itself to it.
 */
using de.brirotor.Heilpraktiker.Collections;
using de.brirotor.Heilpraktiker.Model.AccessLayer;
using de.brirotor.Heilpraktiker.Model.Formatters.OverlayString;
using de.brirotor.Heilpraktiker.Model.Licensing;
using Microsoft.Maui.Dispatching;

namespace de.brirotor.Heilpraktiker.ViewModel.Factories
{
    /// <summary>
    /// Holds what the question bank's page view models need and creates them.
    /// </summary>
    public class AppPageViewModelFactory(IDbAccess dbAccess, ITutorialAccess tutorialAccess, Security security, LicenseService licenseService,
        LabelFormatter labelFormatter, InAppPurchaseFormatter inAppPurchaseFormatter,
        WrongQuestionCollections wrongQuestionCollections, WrongQuestionCollections deletedQuestionCollections)
    {
        /// <summary>
        /// The dispatcher is the only input the factory does not hold, so each caller passes its
        /// own.
        /// </summary>
        public AppShellViewModel CreateAppShellViewModel(IDispatcher dispatcher) =>
            new(dbAccess, tutorialAccess, security, licenseService, dispatcher, this, labelFormatter);

        /// <summary>
        /// Both collections have the same type, so only the argument order separates wrong
        /// questions from deleted ones.
        /// </summary>
        public HeilpraktikerExamPageViewModel CreateHeilpraktikerExamPageViewModel() =>
            new(dbAccess, wrongQuestionCollections, deletedQuestionCollections, this, security, licenseService, inAppPurchaseFormatter);
    }
}
