/*
 * Summarises one exam for the list. The constructor copies the id, price and purchase state and
 * computes the counts, and Update refreshes the duration and counts from the live exam and raises
 * change notices. Headers are grouped by purchase state in GroupedPruefungen.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using de.brirotor.Heilpraktiker.Model;

namespace de.brirotor.Heilpraktiker.ViewModels
{
    public class PruefungsKopf : ViewModelBase
    {
        public int Id { get; }
        public string ShopId { get; }

        public string Titel { get; }
        public string Preis { get; }
        public string PreisString => IsGekauft ? "" : Preis;
        /// <summary>
        /// Progress shows only for bought exams that already have some time spent on them, for
        /// example "4 / 20"; otherwise it is empty.
        /// </summary>
        public string FortschrittString => (IsGekauft && Dauer > TimeSpan.Zero) ? $"{AnzahlBeantwortet} / {AnzahlFragen}" : "";

        public bool IsGekauft { get; }

        public int AnzahlFragen { get; }
        public int AnzahlBeantwortet { get; private set; }
        public int AnzahlRichtig { get; private set; }
        public int AnzahlFalsch { get; private set; }

        public TimeSpan Dauer { get; private set;}

        public PruefungsKopf(Pruefung pruefung)
        {
            // An unknown purchase state is rejected here, and the list view model skips such exams
            // by catching the exception.
            if (pruefung == null || pruefung.IsGekauft == null) throw new ArgumentNullException(nameof(pruefung));

            this.Id = pruefung.Id;
            this.ShopId = pruefung.ShopId;
            this.Titel = pruefung.Titel;
            this.Preis = pruefung.Preis;
            // Free exams count as bought, so they show no price and go in the bought group.
            this.IsGekauft = pruefung.IsGekauft.Value || pruefung.IsKostenlos;
            this.AnzahlFragen = pruefung.Fragen.Count;
            this.AnzahlRichtig = pruefung.Fragen.Count(f => f.IsBeantwortet && f.IsRichtigBeantwortet);
            this.AnzahlFalsch = pruefung.Fragen.Count(f => f.IsBeantwortet && !f.IsRichtigBeantwortet);

            this.Update(pruefung);
        }

        public void Update(IPruefung pruefung)
        {
            // A null exam, or one with a different id, is ignored.
            if (pruefung?.Id == this.Id)
            {
                this.Dauer = pruefung.Dauer;
                this.AnzahlBeantwortet = pruefung.Fragen.Count(f => f.IsBeantwortet);
                this.AnzahlRichtig = pruefung.Fragen.Count(f => f.IsBeantwortet && f.IsRichtigBeantwortet);
                this.AnzahlFalsch = pruefung.Fragen.Count(f => f.IsBeantwortet && !f.IsRichtigBeantwortet);

                NotifyPropertyChanged(nameof(FortschrittString));
                NotifyPropertyChanged(nameof(AnzahlBeantwortet));
                NotifyPropertyChanged(nameof(AnzahlRichtig));
                NotifyPropertyChanged(nameof(AnzahlFalsch));
                NotifyPropertyChanged(nameof(Dauer));
            }
        }
    }

    /// <summary>
    /// One list group; the two names are the long and short labels for the bought and not-bought
    /// groups.
    /// </summary>
    public class GroupedPruefungen : ObservableCollection<PruefungsKopf>
    {
        public string LongName => this.IsGekauft ? "Gekauft" : "Nicht gekauft";
        public string ShortName => this.IsGekauft ? "G" : "NG";

        public bool IsGekauft { get; }

        public GroupedPruefungen(bool isGekauft)
        { 
            this.IsGekauft = isGekauft;
        }
    }
}
