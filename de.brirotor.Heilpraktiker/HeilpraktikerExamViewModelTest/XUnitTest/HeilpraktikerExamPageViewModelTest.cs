/*
 * Runs the Heilpraktiker exam view model against a mocked IDbAccess that hands back six simulated
 * questions. The test checks the first shown question, the filter's question count and the initial
 * statistic text. It then gives one wrong answer and verifies that the question is persisted only
 * when SaveWrongAnswers is on. Both test cases share this class, and the setup runs fresh before
 * each of them.
 */
using de.brirotor.Heilpraktiker;
using de.brirotor.Heilpraktiker.Collections;
using de.brirotor.Heilpraktiker.Model;
using de.brirotor.Heilpraktiker.Model.AccessLayer;
using de.brirotor.Heilpraktiker.Model.Formatters.OverlayString;
using de.brirotor.Heilpraktiker.ViewModel;
using de.brirotor.Heilpraktiker.ViewModel.Factories;
using de.brirotor.HeilpraktikerTests.Heilpraktiker;
using Moq;

namespace HeilpraktikerExamViewModelTest.XUnitTest
{
    public class HeilpraktikerExamPageViewModelTest
    {
        //Repo
        private Mock<IDbAccess> dbAccessDouble;

        private SimulatedQuestion question1;
        private SimulatedQuestion question2;
        private SimulatedQuestion question3;
        private SimulatedQuestion question4;
        private SimulatedQuestion question5;
        private SimulatedQuestion question6;

        //data
        private QuestionCollection collection = new QuestionCollection();

        /// <summary>
        /// Rebuilds the mock and the collection before each case, so calls recorded by one TestCase
        /// cannot satisfy or break the Verify in the other.
        /// </summary>
        [SetUp]
        public void Setup()
        {
            dbAccessDouble = new Mock<IDbAccess>();
            collection = new QuestionCollection();

            question1 = new SimulatedQuestion(nameof(question1));
            question2 = new SimulatedQuestion(nameof(question2));
            question3 = new SimulatedQuestion(nameof(question3));
            question4 = new SimulatedQuestion(nameof(question4));
            question5 = new SimulatedQuestion(nameof(question5));
            question6 = new SimulatedQuestion(nameof(question6));

            collection.Add(question1);
            collection.Add(question2);
            collection.Add(question3);
            collection.Add(question4);
            collection.Add(question5);
            collection.Add(question6);

            // Whatever pick and token the view model passes, it gets this same six-item
            // collection, so the question order is fixed.
            dbAccessDouble.Setup(x => x.RandomizeQuestionsAsync(It.IsAny<RandomPick>(), It.IsAny<CancellationToken>())).ReturnsAsync(collection);

        }

        [Test]
        [TestCase(true, TestName = "SaveWrongAnsweres")]
        [TestCase(false, TestName = "DontSaveWrongAnswers")]
        public async Task RunAsyncTest(bool saveWrongAnswers)
        {

            // The page factory gets null for all eight of its dependencies. The security and
            // license doubles are the static shared mocks from TestApp.
            var viewModel = new HeilpraktikerExamPageViewModel(
                dbAccessDouble.Object,
                new WrongQuestionCollections(),
                new WrongQuestionCollections(),
                new AppPageViewModelFactory(null!, null!,null!,null!, null!,null!, null!, null!),
                TestApp.SecurityDouble.Object,
                TestApp.LicenceAccessDouble.Object,
                new InAppPurchaseFormatter());

            viewModel.SaveWrongAnswers = saveWrongAnswers;
            viewModel.LeitungsRefFilter.Add("TESTVALUE");
            // Set to 6 here, and the assertion below expects Filter.QuestionCount to report 6
            // after the run.
            viewModel.QuestionCount = collection.Count;
            viewModel.ItemTemplateSelector = new();

            await viewModel.RunAsyncCommand.ExecuteAsync(null);
            // The tuple compares both values in one assertion. question1 is expected because it
            // was added first to the collection the mock returns.
            Assert.That((viewModel.ShownQuestion, viewModel.Filter.QuestionCount), Is.EqualTo((question1, 6)));
            Assert.That(viewModel.StatisticViewString, Is.EqualTo("Richtig: 0  Falsch: 0"));

            // One wrong answer on question1. Verify expects exactly one SaveQuestionAsync call
            // with its ref id when saving is on, and none when it is off.
            await viewModel.WRONG_HANDLEREXECUTECommand.ExecuteAsync(null);
            dbAccessDouble.Verify(x => x.SaveQuestionAsync(question1.QuestionRefId), saveWrongAnswers ? Times.Once() : Times.Never());
        }




    }
}
