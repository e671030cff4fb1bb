/*
 * Drives the Heilpraktiker exam page on top of ExamPageViewModel. The constructor picks a frame
 * converter for desktop or mobile. RESET_WRONG_HANDLER undoes the answer to the shown question: it
 * removes the question from the wrong-question collection, deletes the stored record when saving
 * is on, subtracts the shown question's counts from the session totals and rebuilds both statistic
 * strings. The answer handlers forward to the base class, and moving on first gives the app-review
 * check a chance.
 */
using de.brirotor.Heilpraktiker.Collections;
using de.brirotor.Heilpraktiker.Extensions;
using de.brirotor.Heilpraktiker.Model;
using de.brirotor.Heilpraktiker.Model.AccessLayer;
using de.brirotor.Heilpraktiker.Model.Formatters.OverlayString;
using de.brirotor.Heilpraktiker.Model.Licensing;
using de.brirotor.Heilpraktiker.ViewModel.Factories;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using System;
using System.Threading.Tasks;

namespace de.brirotor.Heilpraktiker.ViewModel
{
    public partial class HeilpraktikerExamPageViewModel : ExamPageViewModel
    {

        public HeilpraktikerExamPageViewModel(IDbAccess dbAccess, WrongQuestionCollections wrongQuestionCollections, WrongQuestionCollections deletedQuestionCollections, AppPageViewModelFactory pageViewModelFactory, Security security, LicenseService licenseService, InAppPurchaseFormatter formatter) : base(dbAccess, wrongQuestionCollections, deletedQuestionCollections, pageViewModelFactory, security, licenseService, formatter)
        {

            //Platform Spezialitäten
            if (DeviceInfo.Idiom == DeviceIdiom.Desktop)
            {
                // On desktop the two rectangles differ: the second one is 2560 wide and starts at
                // y 120. On other idioms both rectangles are identical.
                CurrentFrameConverter = new RectConverter(
                            new Microsoft.Maui.Graphics.Rect(0, 110, IPHONE12_WIDTH, 1250),
                            new Microsoft.Maui.Graphics.Rect(0, 120, 2560, 1250)
                            );
            }
            else
            {
                CurrentFrameConverter = new RectConverter(
                            new Microsoft.Maui.Graphics.Rect(0, 85, IPHONE12_WIDTH, 2300),
                            new Microsoft.Maui.Graphics.Rect(0, 85, IPHONE12_WIDTH, 2300)
                            );
            }



        }



        [RelayCommand]
        protected async Task<bool> RESET_WRONG_HANDLER(string? questionRefID)
        {


            if (ShownQuestion != null)
            {
                // With no id given, the command falls back to the shown question's id.
                questionRefID = questionRefID == null ? ShownQuestion.QuestionRefId : questionRefID;

                // The in-memory wrong list is always updated. The stored record is removed only
                // when SaveWrongAnswers is on, mirroring how wrong answers are saved.
                this.wrongQuestionCollections.DeleteWrongQuestionById(questionRefID);
                //Datenbasis löschen
                if (SaveWrongAnswers)
                {
                    await RemoveWrongQuestionAsync(questionRefID);
                }


                //Counter updaten
                RightAnsweredInCurrentSession -= shownQuestionRightCount;
                // Takes back the shown question's share of the totals. For example, a session at 3
                // right and 2 wrong with shown counts 0 and 1 becomes 3 right and 1 wrong.
                WrongAnsweredInCurrentSession -= shownQuestionWrongCount;

                StatisticViewString = GetCurrentStatisticString();
                // The true argument builds the Android variant of the same statistic.
                StatisticViewAndroidString = GetCurrentStatisticString(true);


                //zeigt die Frage ja wieder an, da bereits beantwortet wurde
                IsQuestionAnswered = false;



                // Clearing IsQuestionAnswered lets the same question be answered again.
                return true;

            }


            // With no shown question, the command returns false and leaves the counters and
            // collections untouched.
            return false;
        }

        /// <summary>
        /// For example, "Richtig: 0  Falsch: 0" with a filter count of 6 gives "Richtig: 0  Falsch:
        /// 0 (6)".
        /// </summary>
        public string StatisticViewWithTotalCount => $"{StatisticViewString} ({Filter.QuestionCount})";


        /// <summary>
        /// The Android variant takes its total from QuestionCount rather than from
        /// Filter.QuestionCount.
        /// </summary>
        public string StatisticViewWithTotalCountAndroid => $"{StatisticViewAndroidString} ({QuestionCount})";

        public string StatisticViewAndroidString
        {
            get => statisticAndroidString;
            set
            {
                // SetProperty assigns the value and raises the change notification only when the
                // value differs.
                SetProperty(ref statisticAndroidString, value);
            }
        }

        public override async Task<bool> BOVB_WRONG_HANDLEREXECUTE(string? questionRefID)
        {
            return await base.BOVB_WRONG_HANDLEREXECUTE(questionRefID);
        }

        public override async Task<bool> WRONG_HANDLEREXECUTE()
        {
            return await base.WRONG_HANDLEREXECUTE();
        }

        public override async Task<bool> RIGHT_HANDLEREXECUTE()
        {
            return await base.RIGHT_HANDLEREXECUTE();
        }

        protected override async Task MoveToNextQuestion(object? obj)
        {

            // The review check gets the passed count before the base class advances to the next
            // question.
            ShowAppReviewIfAppropriate(PassedQuestionCount);

            await base.MoveToNextQuestion(obj);

        }




    }
}
