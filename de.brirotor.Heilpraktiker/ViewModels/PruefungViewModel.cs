using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using de.brirotor.Heilpraktiker.Model;

namespace de.brirotor.Heilpraktiker.ViewModels
{
    /// <summary>
    /// One exam on the exam page: the current question with its answers, moving between questions,
    /// answering and the running time. Every change is saved by the Bearbeitungs wrappers.
    /// </summary>
    public class PruefungViewModel : ViewModelBase, IQueryAttributable
    {
        private readonly DataService dataService;
        private IPruefung pruefung = IPruefung.Empty;
        private int frageIndex;
        private bool isAntwortVisible;

        public IReadOnlyList<FrageViewModel> Fragen { get; private set; } = new List<FrageViewModel>();

        public FrageViewModel? AktuelleFrage => frageIndex < Fragen.Count ? Fragen[frageIndex] : null;

        public Modus Modus => pruefung.Modus;

        /// <summary>
        /// Keeps the last two words of the title, like the evaluation and the question list.
        /// </summary>
        public string PageTitel => string.Join(" ", pruefung.Titel.Split(' ').Reverse().Take(2).Reverse());

        public string FrageNrText => $"{frageIndex + 1}/{Fragen.Count}";

        /// <summary>
        /// True while the commented answer is shown instead of the question text.
        /// </summary>
        public bool IsAntwortVisible
        {
            get => isAntwortVisible;
            private set
            {
                isAntwortVisible = value;
                NotifyPropertyChanged(nameof(IsAntwortVisible));
                NotifyPropertyChanged(nameof(AntwortButtonText));
            }
        }

        /// <summary>
        /// In an exam the running time (the page shows it in place of the answer button), otherwise
        /// the answer button's text.
        /// </summary>
        public string AntwortButtonText => Modus == Modus.Pruefung
            ? $"{pruefung.CurrentDauer:hh\\:mm\\:ss}"
            : (IsAntwortVisible ? "OK" : "Antworten");

        public ICommand AntwortenCommand { get; }
        public ICommand ChangeFrageCommand { get; }
        public ICommand ShowFrageListe { get; }
        public ICommand AuswertungCommand { get; }
        public RelayCommand<AntwortViewModel> ChangeAntwortSelectedCommand { get; }

        public PruefungViewModel(DataService dataService)
        {
            this.dataService = dataService;

            AntwortenCommand = new RelayCommand(() =>
            {
                // The first press scores the question and shows the commented answer, the second
                // goes back to the question.
                if (!IsAntwortVisible)
                {
                    AktuelleFrage?.Beantworten();
                    ChangeAntwortSelectedCommand!.NotifyCanExecuteChanged();
                }
                IsAntwortVisible = !IsAntwortVisible;
            });

            ChangeFrageCommand = new RelayCommand<string>(richtung =>
                ZeigeFrage(richtung == "<" ? frageIndex - 1 : frageIndex + 1));

            ShowFrageListe = new AsyncRelayCommand(async () =>
                await Shell.Current.GoToAsync($"frageListe?id={pruefung.Id}"));

            AuswertungCommand = new AsyncRelayCommand(async () =>
            {
                // Questions with a chosen answer are scored, so an exam run is evaluated here;
                // questions without one stay unanswered.
                foreach (var frage in Fragen.Where(f => f.Antworten.Any(a => a.IsGewaehlt)))
                {
                    frage.Beantworten();
                }
                ChangeAntwortSelectedCommand!.NotifyCanExecuteChanged();
                await Shell.Current.GoToAsync($"auswertung?id={pruefung.Id}");
            });

            // Answers may not change once the question is scored, so a question opened from the
            // evaluation is read-only.
            ChangeAntwortSelectedCommand = new RelayCommand<AntwortViewModel>(
                antwort => antwort!.IsGewaehlt = !antwort.IsGewaehlt,
                antwort => antwort != null && AktuelleFrage?.IsBeantwortet == false);
        }

        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            if (query.TryGetValue("id", out var pid) && int.Parse((string)pid) is int id && id != pruefung.Id
                && dataService.GetBearbeitungsPruefung(id) is IPruefung p)
            {
                pruefung = p;
                Fragen = pruefung.Fragen.Select(f => new FrageViewModel(f)).ToList();
                NotifyPropertyChanged(nameof(Fragen));
                NotifyPropertyChanged(nameof(PageTitel));
                NotifyPropertyChanged(nameof(Modus));

                if (Modus == Modus.Pruefung)
                {
                    // Ticks while the exam's clock runs; leaving the exam stops the clock.
                    Application.Current?.Dispatcher.StartTimer(TimeSpan.FromSeconds(1), () =>
                    {
                        NotifyPropertyChanged(nameof(AntwortButtonText));
                        return pruefung.CurrentDauer != pruefung.Dauer;
                    });
                }
            }

            // Without a number the exam goes on at the saved question.
            var nr = query.TryGetValue("nr", out var n)
                ? int.Parse((string)n)
                : Fragen.ToList().FindIndex(f => f.Id == pruefung.CurrentFrageId);
            ZeigeFrage(Math.Max(nr, 0));
        }

        private void ZeigeFrage(int index)
        {
            if (index < 0 || index >= Fragen.Count)
                return;

            frageIndex = index;
            pruefung.CurrentFrageId = Fragen[index].Id;
            IsAntwortVisible = false;
            NotifyPropertyChanged(nameof(AktuelleFrage));
            NotifyPropertyChanged(nameof(FrageNrText));
            ChangeAntwortSelectedCommand.NotifyCanExecuteChanged();
        }
    }
}
