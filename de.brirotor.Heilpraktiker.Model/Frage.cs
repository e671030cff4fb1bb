/*
 * Holds one stored question of an exam, with its answers loaded separately, and judges whether the
 * chosen answers match the correct ones.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using SQLite;

namespace de.brirotor.Heilpraktiker.Model
{
    public class Frage : IDBType, IFrage
    {
        [PrimaryKey]
        public int Id { get; set; }

        public string FrageText { get; set; }

        public string AntwortText { get; set; }

        [Ignore]
        public List<Antwort> Antworten { get; internal set; }

        [Ignore]
        IReadOnlyList<IAntwort> IFrage.Antworten => Antworten.ToList();


        [Indexed]
        public int PruefungId { get; set; }


        public bool IsBeantwortet { get; set; }

        /// <summary>
        /// True only when every answer's chosen flag equals its correct flag; with no answers, All
        /// yields true.
        /// </summary>
        [Ignore]
        public bool IsRichtigBeantwortet => Antworten.All(a => a.IsGewaehlt == a.IsRichtig);

        public void Beantworten()
        {
            // Only the first call marks the question and saves it; later calls do nothing.
            if (!IsBeantwortet)
            {
                IsBeantwortet = true;
                DataService.Database.SaveItem(this);
            }
        }
    }
}
