/*
 * Stores exams, questions and answers in one SQLite file and loads or saves an exam together with
 * its questions and their answers. Every public read and write locks on the connection, so one
 * thread uses it at a time. Loading fills the ignored Fragen and Antworten lists by PruefungId and
 * FrageId. Saving writes the exam row first so its Id exists, then copies that Id into each
 * question and each question's Id into its answers. Each save runs in an explicit transaction, and
 * the exam and question saves return 0 after a rollback.
 */
using SQLite;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace de.brirotor.Heilpraktiker.Model
{
    class PruefungenDatabase
    {
        readonly SQLiteConnection database;


        public PruefungenDatabase(string dbPath)
        {
            database = new SQLiteConnection(dbPath, storeDateTimeAsTicks: true);
            database.RunInTransaction(() =>
            {
                database.CreateTable<Antwort>();
                database.CreateTable<Frage>();
                database.CreateTable<Pruefung>();
            });
        }

        private void GetPruefungCascaded(Pruefung p)
        {
            // One query fetches the questions, then one query per question fetches its answers;
            // callers already hold the lock.
            p.Fragen = database.Table<Frage>().Where(f => f.PruefungId == p.Id).ToList();

            foreach (var f in p.Fragen)
            {
                f.Antworten = database.Table<Antwort>().Where(a => a.FrageId == f.Id).ToList();
            }
        }

        private void SavePruefungCascaded(Pruefung p)
        {
            foreach (var f in p.Fragen)
            {
                // Needs the exam's Id to be set already, which is why SaveItem inserts or updates
                // the exam before this call.
                f.PruefungId = p.Id;

                // Question Ids are not auto-assigned, so InsertOrReplace overwrites the row with
                // the same Id; questions no longer in the list stay in the table.
                database.InsertOrReplace(f);

                SaveFrageCascaded(f);
            }
        }

        void SaveFrageCascaded(Frage f)
        {
            foreach (var a in f.Antworten)
            {
                a.FrageId = f.Id;
                // Answer Ids are derived, not auto-assigned: FrageId 42 with Nr 3 gives 423, so
                // saving the same answer again replaces its row.
                a.Id = 10 * a.FrageId + a.Nr;

                database.InsertOrReplace(a);
            }
        }

        public List<Pruefung> GetAllPruefungen()
        {
            List<Pruefung> res = null;
            lock (database)
            {

                res = database.Table<Pruefung>().ToList();
                foreach (var p in res)
                    GetPruefungCascaded(p);
            }

            return res;
        }

        public Pruefung GetPruefung(int id)
        {
            Pruefung p;
            lock (database)
            {
                p = database.Table<Pruefung>().Where(i => i.Id == id).FirstOrDefault();
                if (p is not null)
                    GetPruefungCascaded(p);
            }

            return p;
        }

        public Pruefung GetPruefung(string shopId)
        {
            Pruefung p;
            lock (database)
            {
                // Matches ShopId regardless of case; returns null when no exam has it.
                p = database.Table<Pruefung>().Where(i => i.ShopId.ToLower() == shopId.ToLower()).FirstOrDefault();
                if (p is not null)
                    GetPruefungCascaded(p);
            }

            return p;
        }

        public int SaveItem(IDBType item)
        {
            if (item is Pruefung pruefung)
            {
                int res = 0;
                lock (database)
                {
                    bool retry = true;
                    // Loops until a transaction can be begun; one already open on this connection
                    // can't close while the lock is held, so that error goes to the caller.
                    while (retry)
                    {
                        retry = false;
                        try
                        {
                            database.BeginTransaction();
                        }
                        catch when (!database.IsInTransaction)
                        {
                            retry = true;
                        }
                    }

                    try
                    {
                        // An exam already stored under the same ShopId, in any case, lends its Id,
                        // so saving again updates that row instead of adding one. For example,
                        // stored Id 5 with ShopId abc makes an incoming ABC with Id 0 update row
                        // 5.
                        var p = database.Table<Pruefung>().Where(i => i.ShopId.ToLower() == pruefung.ShopId.ToLower()).FirstOrDefault();
                        if (p is not null)
                            pruefung.Id = p.Id;

                        // With Id 0, Insert runs and writes the new auto-increment key back into
                        // Id, which the cascade then copies to the questions.
                        if (pruefung.Id != 0)
                            res = database.Update(pruefung);
                        else
                            res = database.Insert(pruefung);

                        SavePruefungCascaded(pruefung);

                        database.Commit();
                    }
                    catch (Exception)
                    {
                        // On failure the whole cascade is undone and 0 is returned.
                        database.Rollback();
                        res = 0;
                    }
                }
                return res;
            }

            if (item is Frage f)
            {
                int res = 0;
                lock (database)
                {
                    bool retry = true;
                    while (retry)
                    {
                        retry = false;
                        try
                        {
                            database.BeginTransaction();
                        }
                        catch when (!database.IsInTransaction)
                        {
                            retry = true;
                        }
                    }

                    try
                    {
                        // A question with a non-zero Id is updated, otherwise inserted; its
                        // answers are then written with derived Ids.
                        if (f.Id != 0)
                            res = database.Update(f);
                        else
                            res = database.Insert(f);

                        SaveFrageCascaded(f);

                        database.Commit();
                    }
                    catch (Exception)
                    {
                        database.Rollback();
                        res = 0;
                    }
                }
                return res;
            }

            if (item is Antwort a)
            {
                int res = 0;
                lock (database)
                {
                    bool retry = true;
                    while (retry)
                    {
                        retry = false;
                        try
                        {
                            database.BeginTransaction();
                        }
                        catch when (!database.IsInTransaction)
                        {
                            retry = true;
                        }
                    }

                    try
                    {
                        // An answer counts as stored once both Nr and FrageId are set; no cascade
                        // follows.
                        if (a.Nr != 0 && a.FrageId != 0)
                            res = database.Update(a);
                        else
                            res = database.Insert(a);

                        database.Commit();
                    }
                    catch (Exception)
                    {
                        database.Rollback();
                    }
                }
                return res;
            }

            // Any other IDBType is rejected.
            throw new NotSupportedException();
        }


        public int DeleteItem<T>(T item) where T : IDBType
        {
            int res = -1;
            lock (database)
            {
                database.RunInTransaction(() =>
                {
                    // Removes only the given row by its key; questions or answers that belong to
                    // it stay in place.
                    res = database.Delete(item);
                });
            }

            return res;
        }

        internal void Clear()
        {
            lock (database)
            {
                // Drops and recreates all three tables in one transaction, leaving them empty.
                database.RunInTransaction(() =>
                {
                    database.DropTable<Pruefung>();
                    database.DropTable<Frage>();
                    database.DropTable<Antwort>();

                    database.CreateTable<Antwort>();
                    database.CreateTable<Frage>();
                    database.CreateTable<Pruefung>();
                });
            }
        }
    }
}
