/*
 * Runs the question bank's queries as parameterised SQL on the shared Connection and traces each
 * step before it runs. In turns filter lists into "column IN (?, …)" fragments and appends their
 * values to a positional argument list; Where joins the fragments with AND. Wrong answers live as
 * SAVE_QUESTION rows tagged with a per-process session id, while right answers are counted in the
 * Corrects column of QUESTION. Several reset methods return true once their statements ran,
 * whatever the number of affected rows.
 */
using de.brirotor.Heilpraktiker.Collections;
using de.brirotor.Heilpraktiker.Model.AccessLayer.User;
using de.brirotor.Heilpraktiker.Model.Data;
using de.brirotor.Heilpraktiker.Model.Util;
using de.brirotor.Heilpraktiker.Shared.Models;

namespace de.brirotor.Heilpraktiker.Model.AccessLayer.CommandBased
{
    /// <summary>
    /// The question bank through SQL commands. Wrong answers are kept as SAVE_QUESTION rows, so
    /// a question's wrongs are its saved rows.
    /// </summary>
    public class HeilpraktikerAccess(TraceExtender tracer, Connection connection) : IDbAccess, ITutorialAccess
    {
        /// <summary>Saved questions of this run of the app belong to this session.</summary>
        static readonly string session = Guid.NewGuid().ToString();

        public ExamType CurrentExamType { get; set; } = ExamType.Fair_HP_Heilpraktiker;

        async Task<int> ExecuteAsync(string sql, params object[] args)
        {
            tracer.Trace(sql);
            // Each call awaits the shared connection first, so the very first query also waits for
            // table creation and seeding.
            return await (await connection.OpenAsync()).ExecuteAsync(sql, args);
        }

        async Task<int> CountAsync(string sql, params object[] args)
        {
            tracer.Trace(sql);
            // ExecuteScalarAsync yields the first column of the first row, which serves both the
            // COUNT(*) queries and the single Corrects lookup.
            return await (await connection.OpenAsync()).ExecuteScalarAsync<int>(sql, args);
        }

        async Task<QuestionCollection> QuestionsAsync(string sql, params object[] args)
        {
            tracer.Trace(sql);
            var questions = new QuestionCollection();
            // Columns map to Question properties by name; a query selecting one column leaves the
            // other properties at their defaults.
            questions.AddRange(await (await connection.OpenAsync()).QueryAsync<Question>(sql, args));
            return questions;
        }

        /// <summary>Adds "column IN (?, …)" for a non-empty filter.</summary>
        static void In<T>(List<string> where, List<object> args, string column, IEnumerable<T> values)
        {
            // An empty filter adds neither a clause nor an argument, so it does not restrict. For
            // ["ORGANE", "UAW"] on Leitungsreferenz this adds "Leitungsreferenz IN (?, ?)" and the
            // two values.
            if (values.Any())
            {
                where.Add($"{column} IN ({string.Join(", ", values.Select(_ => "?"))})");
                // Placeholders are positional, so arguments must be appended in the same order as
                // their clauses.
                args.AddRange(values.Cast<object>());
            }
        }

        /// <summary>
        /// No clauses give an empty string; ["a", "b"] gives " WHERE a AND b".
        /// </summary>
        static string Where(List<string> where) => where.Count == 0 ? "" : " WHERE " + string.Join(" AND ", where);

        public async Task<bool> CleanUpSAVE_QUESTIONAsync()
        {
            await ExecuteAsync("DELETE FROM SAVE_QUESTION WHERE QuestionRefId NOT IN (SELECT QuestionRefId FROM QUESTION)");
            return true;
        }

        public async Task<CategoryCollection> COUNT_QUESTIONS_INTO_KATEGORIE()
        {
            var categories = new CategoryCollection();
            foreach (var question in await QuestionsAsync("SELECT Leitungsreferenz FROM QUESTION"))
            {
                // The indexer reads a missing key as 0, so the first question of a
                // Leitungsreferenz stores 1; each write raises PropertyChanged.
                categories[question.Leitungsreferenz]++;
            }
            return categories;
        }

        public Task<int> COUNT_QUESTIONS_INTO_LEITUNGSREFERENZ(string input) =>
            CountAsync("SELECT COUNT(*) FROM QUESTION WHERE Leitungsreferenz = ?", input);

        public Task<int> EraseSaveQuestionInCurrentSessionAsync(string questionRefID) =>
            ExecuteAsync("DELETE FROM SAVE_QUESTION WHERE QuestionRefId = ? AND Session = ?", questionRefID, session);

        public Task<int> GetCorrectsOfFairHpQuestion(string questionRefID) =>
            CountAsync("SELECT Corrects FROM QUESTION WHERE QuestionRefId = ?", questionRefID);

        /// <summary>
        /// Every saved row counts, so a question saved in several runs has that many wrongs.
        /// </summary>
        public Task<int> GetWrongsOfFairHpQuestion(string questionRefID) =>
            CountAsync("SELECT COUNT(*) FROM SAVE_QUESTION WHERE QuestionRefId = ?", questionRefID);

        /// <summary>Percentage of the filter's questions answered right at least once.</summary>
        public async Task<int> GetLearnProgressFairHpAsync(IPickFilterCollection filter)
        {
            List<string> where = [];
            List<object> args = [];
            In(where, args, "Leitungsreferenz", filter.LeitungsreferenzFilter);
            // The same clause list is reused for the second count: the added "Corrects > 0" has no
            // placeholder, so the argument array still matches.
            var all = await CountAsync("SELECT COUNT(*) FROM QUESTION" + Where(where), args.ToArray());
            where.Add("Corrects > 0");
            var learned = await CountAsync("SELECT COUNT(*) FROM QUESTION" + Where(where), args.ToArray());
            // Integer division truncates: 7 learned of 9 gives 77. With no matching questions the
            // result is 0, so nothing is divided by zero.
            return all == 0 ? 0 : learned * 100 / all;
        }

        public Task<int> GetSavedQuestionCountAsync(IPickFilterCollection filter, bool jumpAnsweredCorrectOnes)
        {
            List<string> where = [];
            List<object> args = [];
            In(where, args, "q.Leitungsreferenz", filter.LeitungsreferenzFilter);
            if (jumpAnsweredCorrectOnes) where.Add("q.Corrects = 0");
            // DISTINCT counts a question saved several times only once; the q. prefixes take the
            // filter columns from QUESTION.
            return CountAsync("SELECT COUNT(DISTINCT s.QuestionRefId) FROM SAVE_QUESTION s JOIN QUESTION q ON q.QuestionRefId = s.QuestionRefId" + Where(where), args.ToArray());
        }

        public async Task<bool> ReIndexAsync()
        {
            await ExecuteAsync("REINDEX");
            return true;
        }

        public async Task<bool> ResetAllFairHpDataAsync(string exam)
        {
            // exam is matched against the Exam column, which holds an ExamType name.
            await ExecuteAsync("DELETE FROM SAVE_QUESTION WHERE QuestionRefId IN (SELECT QuestionRefId FROM QUESTION WHERE Exam = ?)", exam);
            await ExecuteAsync("UPDATE QUESTION SET Corrects = 0 WHERE Exam = ?", exam);
            return true;
        }

        public async Task<bool> ResetFairHpCorrectsAsync()
        {
            await ExecuteAsync("UPDATE QUESTION SET Corrects = 0");
            return true;
        }

        public async Task<bool> ResetFairHpFragewahl4VersionAsync(string questionRefID) =>
            await ExecuteAsync("UPDATE QUESTION SET Fragewahl = ? WHERE QuestionRefId = ?", "04", questionRefID) > 0;

        public async Task<bool> ResetFairHpFragewahl5VersionAsync(string questionRefID) =>
            await ExecuteAsync("UPDATE QUESTION SET Fragewahl = ? WHERE QuestionRefId = ?", "05", questionRefID) > 0;

        public async Task<bool> ResetFairHpWrongsAsync()
        {
            await ExecuteAsync("DELETE FROM SAVE_QUESTION");
            return true;
        }

        public async Task<bool> SaveQuestionAsync(string questionRefID)
        {
            tracer.Trace(nameof(SaveQuestionAsync));
            // The session id ties the row to this run, and EraseSaveQuestionInCurrentSessionAsync
            // matches on it.
            return await (await connection.OpenAsync()).InsertAsync(new SavedQuestion { QuestionRefId = questionRefID, Session = session }) > 0;
        }

        public async Task<QuestionCollection> RandomizeQuestionsAsync(RandomPick requestedPick, CancellationToken cancellationToken = default)
        {
            List<string> where = [];
            List<object> args = [];
            In(where, args, "Leitungsreferenz", requestedPick.LeitungsreferenzFilter);
            // The LIMIT value goes last because its placeholder follows all filter placeholders in
            // the SQL.
            args.Add(requestedPick.QuestionCount);
            // SQLite shuffles the rows; with fewer matches than QuestionCount, every match comes
            // back.
            var questions = await QuestionsAsync("SELECT * FROM QUESTION" + Where(where) + " ORDER BY RANDOM() LIMIT ?", args.ToArray());
            // Checked only after the query has finished; the query itself is not cancelled.
            cancellationToken.ThrowIfCancellationRequested();
            return questions;
        }

        /// <summary>
        /// Empty filters do not restrict; fragewahl "00" takes every version.
        /// </summary>
        public Task<QuestionCollection> CreateQuestionPoolAsync(bool jumpAnsweredCorrectOnes, SubjectFilter subjects, LeitungsreferenzFilter leitungsreferenzen, YearFilter years, StateFilter states, string fragewahl)
        {
            List<string> where = [];
            List<object> args = [];
            In(where, args, "Subject", subjects);
            In(where, args, "Leitungsreferenz", leitungsreferenzen);
            In(where, args, "Year", years);
            In(where, args, "State", states);
            if (jumpAnsweredCorrectOnes) where.Add("Corrects = 0");
            if (fragewahl != "00")
            {
                where.Add("Fragewahl = ?");
                args.Add(fragewahl);
            }
            // All clauses combine with AND, so a question must pass every non-empty filter.
            return QuestionsAsync("SELECT * FROM QUESTION" + Where(where), args.ToArray());
        }
    }
}
