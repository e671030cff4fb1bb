/*
 * Declares the views of an exam, its questions and their answers that callers work with, plus a
 * marker interface for stored rows. An exam tracks its run time through Stop, Resume and
 * CurrentDauer, and Reset clears the answers given.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace de.brirotor.Heilpraktiker.Model
{
    /// <summary>
    /// Marks the rows that PruefungenDatabase stores.
    /// </summary>
    public interface IDBType
    {
    }

    public interface IPruefung
    {
        /// <summary>
        /// An exam without questions, used until the real one is loaded.
        /// </summary>
        static IPruefung Empty { get; } = new Pruefung { Titel = "", Fragen = new List<Frage>() };

        IReadOnlyList<IFrage> Fragen { get; }
        int Id { get; }
        string Titel { get; }

        Modus Modus { get; set; }

        TimeSpan Dauer { get; }
        TimeSpan CurrentDauer { get; }

        int CurrentFrageId { get; set; }
        void Reset();
        void Stop();
        void Resume();
    }

    public interface IFrage
    {
        IReadOnlyList<IAntwort> Antworten { get; }
        string AntwortText { get; }
        string FrageText { get; }
        int Id { get; }
        
        bool IsBeantwortet { get; }

        bool IsRichtigBeantwortet { get; }

        void Beantworten();
    }

    public interface IAntwort
    {
        /// <summary>
        /// The only settable member of an answer, so choosing an answer goes through this flag.
        /// </summary>
        bool IsGewaehlt { get; set; }
        bool IsRichtig { get; }
        string Text { get; }
    }
}
