/*
 * Shows the evaluation of one exam. Shell passes an exam id, the matching exam is loaded from
 * DataService and its questions are wrapped for the list. The question count, right and wrong
 * counts and the duration text are recomputed each time a query is applied. Selecting a question
 * switches the exam to display mode and navigates to that question by its zero-based position.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using de.brirotor.Heilpraktiker.Model;
using Microsoft.Maui.Media;

namespace de.brirotor.Heilpraktiker.ViewModels
{
    public class AuswertungViewModel : ViewModelBase, IQueryAttributable
    {
        private readonly DataService dataService;
        /// <summary>
        /// Holds IPruefung.Empty until a query supplies an exam, so Titel and the counts have an
        /// object to read before then.
        /// </summary>
        private IPruefung pruefung = IPruefung.Empty;

        public string Titel => pruefung.Titel;

        public ObservableCollection<FrageViewModel> Fragen { get; } = new();

        public string AnzahlFragen { get; private set; }
        public string AnzahlRichtig { get; private set; }
        public string AnzahlFalsch { get; private set; }
        public string Dauer { get; private set; }

        /// <summary>
        /// Keeps the last two space-separated words of the title: "A B C" gives "B C", and a
        /// one-word title stays as it is.
        /// </summary>
        public string PageTitel => string.Join(" ", pruefung.Titel.Split(' ').Reverse().Take(2).Reverse()) ?? "";

        public ICommand SelectFrageCommand { get; }

        public AuswertungViewModel(DataService dataService)
        {
            this.dataService = dataService;

            SelectFrageCommand = new AsyncRelayCommand<FrageViewModel>(async f =>
            {
                // The mode is set on the shared exam object before navigating, so the exam page
                // opens it in display mode.
                pruefung.Modus = Modus.Anzeigen;
                await Shell.Current.GoToAsync($"pruefung?id={pruefung.Id}&nr={Fragen.IndexOf(f)}");
            });
        }

        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            if (query.TryGetValue("id", out var pid))
            {
                // The id arrives as a string, and int.Parse throws on a non-numeric value.
                var p = dataService.GetBearbeitungsPruefung(int.Parse((string)pid));
                // Shell applies the query again when the page is shown again after going back; the
                // questions are added once.
                if (p != null && p.Id != pruefung.Id)
                {
                    this.pruefung = p;
                    foreach (var f in pruefung.Fragen)
                    {
                        Fragen.Add(new FrageViewModel(f));
                    }
                    NotifyPropertyChanged(nameof(PageTitel));
                    NotifyPropertyChanged(nameof(Titel));
                }
            }

            // Runs even when the exam is unchanged, so returning from a question refreshes the
            // counts and duration.
            UpdateAuswertungItems();
        }

        private void UpdateAuswertungItems()
        {
            var anzahlFragen = pruefung.Fragen.Count;
            var anzahlRichtig = pruefung.Fragen.Count(f => f.IsBeantwortet && f.IsRichtigBeantwortet);
            // Unanswered questions count as neither right nor wrong, so right plus wrong can be
            // less than the total.
            var anzahlFalsch = pruefung.Fragen.Count(f => f.IsBeantwortet && !f.IsRichtigBeantwortet);
            var dauer = pruefung.CurrentDauer;

            this.AnzahlFragen = $"{anzahlFragen}";
            // Integer percentage, truncated: 2 of 3 right gives 66%. Without questions it is 0%.
            this.AnzahlRichtig = $"{anzahlRichtig} ({anzahlRichtig * 100 / Math.Max(anzahlFragen, 1)}%)";
            this.AnzahlFalsch = $"{anzahlFalsch} ({anzahlFalsch * 100 / Math.Max(anzahlFragen, 1)}%)";
            this.Dauer = $"{dauer:hh\\:mm\\:ss}";

            NotifyPropertyChanged(nameof(AnzahlFragen));
            NotifyPropertyChanged(nameof(AnzahlRichtig));
            NotifyPropertyChanged(nameof(AnzahlFalsch));
            NotifyPropertyChanged(nameof(Dauer));
        }
    }
}
