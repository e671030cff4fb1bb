/*
 * Backs the main page. It counts the questions for each selectable Leitungsreferenz and opens the
 * exam page for a chosen category through the NavigationStackBuilder. The constructor registers
 * for IClearCache and starts Init at once. Clearing the cache empties the counts and the waiting
 * counters.
 */
using de.brirotor.Heilpraktiker.Model.AccessLayer;
using de.brirotor.Heilpraktiker.Model.Licensing;
using de.brirotor.Heilpraktiker.View;
using de.brirotor.Heilpraktiker.ViewModel.Factories;
using System;
using System.Reflection.Emit;
using System.Threading.Tasks;


namespace de.brirotor.Heilpraktiker.ViewModel
{
    public partial class MainPageViewModel : AppViewModel
    {
        IDbAccess DbAccess;	

        NavigationStackBuilder StackBuilder;

        /// <summary>
        /// The tutorial access, license service and page factory reach the base class as null.
        /// </summary>
        public MainPageViewModel(IDbAccess dbAccess, Security security, NavigationStackBuilder stackBuilder) : base(dbAccess, null!, security, null!, null!)
        {
            WeakReferenceMessenger.Default.Register<MainPageViewModel, IClearCache>(this, static (recipient, _) => recipient.OnClearCache());

            DbAccess = dbAccess;
            StackBuilder = stackBuilder;

            // Init starts here without being awaited, so the counts fill in after the constructor
            // returns.
            InitializedCommand.Execute(null);
        }

        public IAsyncRelayCommand InitializedCommand => InitCommand;

        /// <summary>
        /// Opens the question bank's exam page for the chosen category.
        /// </summary>
        [RelayCommand]
        private Task OpenExam(string leitungsreferenz) => StackBuilder.PushHeilpraktikerExamPageAsync(leitungsreferenz);

        private void OnClearCache()
        {
            CategoryQuestionCount.Clear();
            // Besides the counts, the waiting counters held by the base class are emptied too.
            mustWaitBeforeRaceCount.Clear();
        }

        [RelayCommand]
        private async Task Init()
        {
            // Task.Run moves the counting off the calling thread. IsInitialized and the dictionary
            // are therefore written from a thread-pool thread.
            await Task.WhenAll(
                Task.Run(async () =>
                {

                    IsInitialized = false;

                    foreach (var ReferenceUsed in SelectableReferences)
                    {
                        CategoryQuestionCount[ReferenceUsed] = await DbAccess.COUNT_QUESTIONS_INTO_LEITUNGSREFERENZ(ReferenceUsed);
                    }

                    IsInitialized = true;

                }));
        }
    }


}
