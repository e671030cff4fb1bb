/*
 * Hands every caller one shared SQLiteAsyncConnection task for the current DatabasePath. The first
 * open creates the QUESTION and SAVE_QUESTION tables and fills QUESTION from Seed when that table
 * is empty. Later opens of the same path reuse that task.
 */
using de.brirotor.Heilpraktiker.Model.AccessLayer.User;
using de.brirotor.Heilpraktiker.Model.Data.Seeding;
using de.brirotor.Heilpraktiker.Shared.Models;
using SQLite;

namespace de.brirotor.Heilpraktiker.Model.Data
{
    /// <summary>
    /// The question bank's SQLite file; tables and seed are created on first use.
    /// </summary>
    public class Connection
    {
        /// <summary>
        /// The start and the tests may point it at another file.
        /// </summary>
        public static string DatabasePath { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FragenkatalogSQLite.db3");

        static readonly object sync = new();
        static string? openedPath;
        static Task<SQLiteAsyncConnection>? opened;

        public Task<SQLiteAsyncConnection> OpenAsync()
        {
            lock (sync)
            {
                // A changed DatabasePath, as tests may set, gets a new connection task in place of
                // the cached one.
                if (opened == null || openedPath != DatabasePath)
                {
                    openedPath = DatabasePath;
                    // The task is stored unawaited inside the lock, so concurrent first callers
                    // share one creation instead of seeding twice.
                    opened = CreateAsync(DatabasePath);
                }
                return opened;
            }
        }

        static async Task<SQLiteAsyncConnection> CreateAsync(string path)
        {
            var database = new SQLiteAsyncConnection(path);
            await database.CreateTableAsync<Question>();
            await database.CreateTableAsync<SavedQuestion>();
            if (await database.Table<Question>().CountAsync() == 0)
            {
                await database.InsertAllAsync(Seed.Questions());
            }
            return database;
        }
    }
}
