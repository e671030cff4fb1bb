/*
 * Represents one exam row with its questions and measures the time spent on it. Resume marks a
 * start moment, Stop adds the time since then to Dauer, and CurrentDauer shows the stored time
 * plus any running interval. The start moment is static, so one timer is shared by every Pruefung
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using SQLite;

namespace de.brirotor.Heilpraktiker.Model
{
    public enum Modus
    {
        Pruefung,
        Uebung,
        /// <summary>
        /// The exam list and the evaluation name the practice mode by what it offers: the answers
        /// can be shown.
        /// </summary>
        Anzeigen = Uebung
    }

    public class Pruefung : IDBType, IPruefung
    {
        private static DateTime? start;

        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }
        
        public string ShopId { get; set; }

        public string Titel { get; set; }

        public string Preis { get; set; }

        public double LocalPreis { get; set; }

        public bool IsKostenlos { get; set; }

        public bool? IsGekauft { get; set; }

        public long UpdateTime { get; set; }

        public Modus Modus { get; set; }

        public TimeSpan Dauer { get; set; }

        public int CurrentFrageId { get; set; }

        [Ignore]
        public TimeSpan CurrentDauer => Dauer + (DateTime.UtcNow - (start ?? DateTime.UtcNow));

        [Ignore]
        public List<Frage> Fragen { get; internal set; }

        [Ignore]
        IReadOnlyList<IFrage> IPruefung.Fragen => Fragen.ToList();

        /// <summary>
        /// Clears the time, answered flags and chosen answers, and points back to the first
        /// question, or to 0 when there are none; it saves nothing itself.
        /// </summary>
        public void Reset()
        {
            Dauer = TimeSpan.FromSeconds(0);

            foreach (var frage in Fragen)
            {
                frage.IsBeantwortet = false;
                foreach (var antwort in frage.Antworten)
                {
                    antwort.IsGewaehlt = false;
                }
            }

            CurrentFrageId = Fragen.FirstOrDefault()?.Id ?? 0;
        }

        public void Stop()
        {
            // Without a running timer Stop does nothing, so a second call adds no further time.
            if (start.HasValue)
            {
                Dauer += DateTime.UtcNow - start.Value;
                start = null;
            }

        }

        public void Resume()
        {
            start = DateTime.UtcNow;
        }

        public override string ToString() => ShopId;
    }
}
