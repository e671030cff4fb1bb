/*
 * Declares the database operations for questions, categories, saved wrong answers and Fair HP
 * statistics that the view models and LatestAccess call. Most methods are asynchronous and return
 * a success flag, a count or a question collection. CurrentExamType is read and written through
 * the interface, and LatestAccess uses it to decide whether the given instance is usable.
 */
using de.brirotor.Heilpraktiker.Collections;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using System.Threading;
using System.Threading.Tasks;

namespace de.brirotor.Heilpraktiker.Model.AccessLayer
{
    public interface IDbAccess
    {
        /// <summary>
        /// LatestAccess compares this with Fair_HP_Heilpraktiker in its constructor and swaps in a
        /// different access object when they differ.
        /// </summary>
        Common.ExamType CurrentExamType { get; set; }

        Task<bool> CleanUpSAVE_QUESTIONAsync();
        Task<CategoryCollection> COUNT_QUESTIONS_INTO_KATEGORIE();
        Task<int> COUNT_QUESTIONS_INTO_LEITUNGSREFERENZ(string input);
        Task<int> EraseSaveQuestionInCurrentSessionAsync(string questionRefID);
        Task<int> GetCorrectsOfFairHpQuestion(string questionRefID);
        Task<int> GetLearnProgressFairHpAsync(IPickFilterCollection filter);
        Task<int> GetSavedQuestionCountAsync(IPickFilterCollection filter, bool jumpAnsweredCorrectOnes);
        Task<int> GetWrongsOfFairHpQuestion(string questionRefID);
        Task<bool> ReIndexAsync();
        Task<bool> ResetAllFairHpDataAsync(string exam);
        Task<bool> ResetFairHpCorrectsAsync();
        Task<bool> ResetFairHpFragewahl4VersionAsync(string questionRefID);
        Task<bool> ResetFairHpFragewahl5VersionAsync(string questionRefID);
        Task<bool> ResetFairHpWrongsAsync();
        Task<bool> SaveQuestionAsync(string questionRefID);
        /// <summary>
        /// The token defaults to none, so callers may omit it.
        /// </summary>
        Task<QuestionCollection> RandomizeQuestionsAsync(RandomPick requestedPick, CancellationToken cancellationToken = default);
        /// <summary>
        /// LatestAccess calls this with only a Leitungsreferenz filter filled in, empty subject,
        /// year and state filters, false and the string "00".
        /// </summary>
        Task<QuestionCollection> CreateQuestionPoolAsync(bool jumpAnsweredCorrectOnes, SubjectFilter subjects, LeitungsreferenzFilter leitungsreferenzen, YearFilter years, StateFilter states, string fragewahl);
       

    }
}
