/*
 * Runs one quiz session: RunAsync draws a random pick from the chosen Leitungsreferenzen, resets
 * the session counters and shows the first drawn question. Each answer command counts a result for
 * the shown question, refreshes both statistic strings and sets IsQuestionAnswered.
 * RIGHT_HANDLEREXECUTE and WRONG_HANDLEREXECUTE check that flag, so each counts once per question.
 * Wrong answers also go into the injected wrong-question list and, with SaveWrongAnswers, into
 * SAVE_QUESTION. PassedQuestionCount doubles as the index of the next question in the draw, and
 * each newly shown question rebuilds the answer buttons in AnswerSelectionGrid.
 */
using de.brirotor.Heilpraktiker.Collections;
using de.brirotor.Heilpraktiker.Extensions;
using de.brirotor.Heilpraktiker.Model.AccessLayer;
using de.brirotor.Heilpraktiker.Model.Formatters.OverlayString;
using de.brirotor.Heilpraktiker.Model.Licensing;
using de.brirotor.Heilpraktiker.Shared.Models;
using de.brirotor.Heilpraktiker.View;
using de.brirotor.Heilpraktiker.ViewModel.Factories;

namespace de.brirotor.Heilpraktiker.ViewModel
{
    /// <summary>
    /// Fragt zufällige Fragen der gewählten Leitungsreferenzen ab und zählt richtige und falsche
    /// Antworten der laufenden Sitzung.
    /// </summary>
    public abstract partial class ExamPageViewModel(IDbAccess dbAccess, WrongQuestionCollections wrongQuestionCollections, WrongQuestionCollections deletedQuestionCollections,
        AppPageViewModelFactory pageViewModelFactory, Security security, LicenseService licenseService, InAppPurchaseFormatter formatter) : ObservableObject
    {
        protected const double IPHONE12_WIDTH = 1170;

        /// <summary>After so many passed questions the app asks for a review.</summary>
        const int AppReviewAfterQuestions = 20;

        /// <summary>
        /// A protected copy of the constructor argument, so derived view models use the same list.
        /// </summary>
        protected readonly WrongQuestionCollections wrongQuestionCollections = wrongQuestionCollections;

        protected string statisticAndroidString;

        /// <summary>
        /// The current run's draw, replaced by each RunAsync and indexed by PassedQuestionCount.
        /// </summary>
        QuestionCollection questions = new();

        public RectConverter CurrentFrameConverter { get; protected set; }

        public LeitungsreferenzFilter LeitungsRefFilter { get; } = new();

        /// <summary>The pick of the last run.</summary>
        public RandomPick Filter { get; private set; } = new();

        public ItemTemplateSelector ItemTemplateSelector { get; set; } = new();

        public Label StatisticView { get; set; }
        public Label StatisticViewAndroid { get; set; }
        public Layout AnswerSelectionGrid { get; set; }

        [ObservableProperty]
        private Question? shownQuestion;

        [ObservableProperty]
        private bool saveWrongAnswers = true;

        [ObservableProperty]
        private int questionCount = 10;

        [ObservableProperty]
        private bool isQuestionAnswered;

        [ObservableProperty]
        private int passedQuestionCount;

        [ObservableProperty]
        private int rightAnsweredInCurrentSession;

        [ObservableProperty]
        private int wrongAnsweredInCurrentSession;

        [ObservableProperty]
        private string statisticViewString;

        /// <summary>What the shown question counted, so taking its rating back takes that back.</summary>
        protected int shownQuestionRightCount, shownQuestionWrongCount;

        partial void OnIsQuestionAnsweredChanged(bool value)
        {
            // A question shown anew (next, new run, rating taken back) has counted nothing yet.
            if (!value) shownQuestionRightCount = shownQuestionWrongCount = 0;
        }

        /// <summary>
        /// The answers of the shown question go into AnswerSelectionGrid (once the page gave it).
        /// </summary>
        partial void OnShownQuestionChanged(Question? value)
        {
            if (AnswerSelectionGrid != null)
            {
                // Cleared first, so the layout makes new buttons (with their template) instead of
                // reusing the last question's.
                BindableLayout.SetItemsSource(AnswerSelectionGrid, null);
                // This runs after the field is set, so the selector, which reads ShownQuestion,
                // already sees the new question when it compares each answer with RightAnswerText.
                BindableLayout.SetItemTemplateSelector(AnswerSelectionGrid, ItemTemplateSelector);
                BindableLayout.SetItemsSource(AnswerSelectionGrid, value?.AnswerTexts);
            }
        }

        IAsyncRelayCommand? runAsyncCommand;
        public IAsyncRelayCommand RunAsyncCommand => runAsyncCommand ??= new AsyncRelayCommand(RunAsync);

        async Task RunAsync()
        {
            // The pick holds LeitungsRefFilter itself, not a copy, so later edits to the filter
            // also show in Filter.
            Filter = new RandomPick { LeitungsreferenzFilter = LeitungsRefFilter, QuestionCount = QuestionCount };
            questions = await dbAccess.RandomizeQuestionsAsync(Filter);
            PassedQuestionCount = 0;
            RightAnsweredInCurrentSession = 0;
            WrongAnsweredInCurrentSession = 0;
            UpdateStatistic();
            // Cleared before the new question is shown, so the per-question counts reset first.
            IsQuestionAnswered = false;
            // An empty draw gives null, so the answer commands return false until the next run.
            ShownQuestion = questions.FirstOrDefault();
        }

        /// <summary>
        /// With 3 right and 1 wrong this gives "Richtig: 3  Falsch: 1", or "✓ 3  ✗ 1" for Android.
        /// </summary>
        public string GetCurrentStatisticString(bool android = false) => android
            ? $"✓ {RightAnsweredInCurrentSession}  ✗ {WrongAnsweredInCurrentSession}"
            : $"Richtig: {RightAnsweredInCurrentSession}  Falsch: {WrongAnsweredInCurrentSession}";

        void UpdateStatistic()
        {
            StatisticViewString = GetCurrentStatisticString();
            statisticAndroidString = GetCurrentStatisticString(true);
            // statisticAndroidString is a plain field, so its property change has to be raised by
            // hand.
            OnPropertyChanged(nameof(HeilpraktikerExamPageViewModel.StatisticViewAndroidString));
        }

        protected Task<int> RemoveWrongQuestionAsync(string questionRefID) => dbAccess.EraseSaveQuestionInCurrentSessionAsync(questionRefID);

        [RelayCommand]
        public virtual Task<bool> RIGHT_HANDLEREXECUTE()
        {
            // A second answer to the same question, or an answer while no question is shown,
            // changes nothing and returns false.
            if (ShownQuestion == null || IsQuestionAnswered)
            {
                return Task.FromResult(false);
            }
            RightAnsweredInCurrentSession++;
            shownQuestionRightCount++;
            UpdateStatistic();
            IsQuestionAnswered = true;
            return Task.FromResult(true);
        }

        [RelayCommand]
        public virtual async Task<bool> WRONG_HANDLEREXECUTE()
        {
            // Short-circuits: once the question is answered, nothing is counted or saved.
            return !IsQuestionAnswered && await BOVB_WRONG_HANDLEREXECUTE(null);
        }

        /// <summary>
        /// Counts the question (the shown one for null) as answered wrong, also after it was
        /// answered right; with SaveWrongAnswers it is stored in the question bank.
        /// </summary>
        [RelayCommand]
        public virtual async Task<bool> BOVB_WRONG_HANDLEREXECUTE(string? questionRefID)
        {
            // Null means the shown question. An id is looked up only in the current draw, so an id
            // outside it returns false without counting.
            var question = questionRefID == null ? ShownQuestion : questions.FirstOrDefault(q => q.QuestionRefId == questionRefID);
            if (question == null)
            {
                return false;
            }
            // There is no duplicate check, so a question counted wrong twice is listed twice.
            wrongQuestionCollections.Add(question);
            if (SaveWrongAnswers)
            {
                // Awaited before the counters change, so a failing save leaves the session
                // statistic as it was.
                await dbAccess.SaveQuestionAsync(question.QuestionRefId);
            }
            WrongAnsweredInCurrentSession++;
            shownQuestionWrongCount++;
            UpdateStatistic();
            IsQuestionAnswered = true;
            return true;
        }

        [RelayCommand]
        protected virtual Task MoveToNextQuestion(object? obj)
        {
            PassedQuestionCount++;
            IsQuestionAnswered = false;
            // After the increment, PassedQuestionCount is the index of the next question. With 10
            // questions drawn, the tenth move sets it to 10 and ShownQuestion to null.
            ShownQuestion = PassedQuestionCount < questions.Count ? questions[PassedQuestionCount] : null;
            return Task.CompletedTask;
        }

        protected void ShowAppReviewIfAppropriate(int passedQuestionCount)
        {
            // Only a count of exactly 20 triggers the prompt; any other count does nothing.
            if (passedQuestionCount == AppReviewAfterQuestions)
            {
                Shell.Current?.DisplayAlert("", "Gefällt Ihnen der Fragenkatalog? Über eine Bewertung im Store freuen wir uns.", "OK");
            }
        }
    }
}
