/*
 * Feeds the shell with its title, the per-category question counts and the license for each exam
 * type. The constructor registers with the weak messenger: an IInitSeeding message reruns
 * initialization and an IClearCache message empties the counts. Init runs on the dispatcher,
 * counts the questions for each selectable reference, then cleans up saved questions and reindexes
 * before it sets IsInitialized.
 */
using de.brirotor.Heilpraktiker.Model;
using de.brirotor.Heilpraktiker.Model.AccessLayer;
using de.brirotor.Heilpraktiker.Model.Data;
using de.brirotor.Heilpraktiker.Model.Data.Seeding;
using de.brirotor.Heilpraktiker.Model.Formatters.OverlayString;
using de.brirotor.Heilpraktiker.Model.Licensing;
using de.brirotor.Heilpraktiker.ViewModel.Factories;
using Microsoft.Maui.Dispatching;

namespace de.brirotor.Heilpraktiker.ViewModel
{
    /// <summary>
    /// ViewModel which is dependend on the Shell.
    /// </summary>
    public partial class AppShellViewModel : AppViewModel
    {
        IDbAccess DbAccess;
        LabelFormatter Formatter;


        public AppShellViewModel(
            IDbAccess dbAccess, 
            ITutorialAccess tutorialAccess,
            Security security, 
            LicenseService licenceAccess, 
            IDispatcher dispatcher, 
            AppPageViewModelFactory pageViewModelFactory, 
            LabelFormatter formatter) : base(dbAccess, tutorialAccess, security, licenceAccess, pageViewModelFactory)
        {
            DbAccess = dbAccess;
            Dispatcher = dispatcher;
            Formatter = formatter;

            Title = formatter.Format("APP_NAME");

            // The messenger holds weak references, so registering does not keep the view model
            // alive. The static lambdas get the recipient as a parameter instead of capturing
            // this.
            WeakReferenceMessenger.Default.Register<AppShellViewModel, IInitSeeding>(this, static (recipient, _) => recipient.Init());
            WeakReferenceMessenger.Default.Register<AppShellViewModel, IClearCache>(this, static (recipient, _) => recipient.OnClearCache());

        }

        private void OnClearCache()
        {
            CategoryQuestionCount.Clear();
        }

        public ILicense LicenceFor(ExamType examType)
        {
            return licenceAccess.Licenses[examType];
        }

        public IAsyncRelayCommand InitializedCommand => InitCommand;

        [RelayCommand]
        private async Task Init()
        {
            // The whole body runs through the dispatcher, so IsInitialized and the count
            // dictionary change on the dispatcher's thread.
            await Dispatcher.DispatchAsync(async () =>
            {

                IsInitialized = false;

                foreach (var ReferenceUsed in SelectableReferences)
                {
                    // The references are counted one after another, one database call each. A
                    // repeated run overwrites the existing entries.
                    CategoryQuestionCount[ReferenceUsed] = await DbAccess.COUNT_QUESTIONS_INTO_LEITUNGSREFERENZ(ReferenceUsed);
                }

                //clean or update some stuff
                await DbAccess.CleanUpSAVE_QUESTIONAsync();
                // The cleanup of saved questions is awaited before the reindex starts.
                await DbAccess.ReIndexAsync();


                // Reached only when every awaited call above has completed without throwing;
                // otherwise IsInitialized stays false.
                IsInitialized = true;
                //don't use base.onAppearing because this seems to be a MAUI bug!!!

            });
        }

        public ILicense HPLicence { get => licenceAccess.Licenses[ExamType.Fair_HP_Heilpraktiker]; }
        public ILicense PraxisLicence { get => licenceAccess.Licenses[ExamType.Fair_HP_Praxis]; }
        public ILicense AnatomieArzneimittelLicence { get => licenceAccess.Licenses[ExamType.Fair_HP_AnatomieUndArzneimittel]; }
        public ILicense InfektionskrankheitenLicence { get => licenceAccess.Licenses[ExamType.Fair_HP_Infektionskrankheiten]; }
        public ILicense UAWLicence { get => licenceAccess.Licenses[ExamType.Fair_HP_UAW]; }

    }


}
