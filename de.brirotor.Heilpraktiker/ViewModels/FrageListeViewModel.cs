/*
 * Lists the questions of one exam with 1-based numbers. Picking one navigates back one level,
 * passing the exam id and the zero-based question index.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using de.brirotor.Heilpraktiker.Model;
using Microsoft.Maui.Media;
using System.Windows.Input;

namespace de.brirotor.Heilpraktiker.ViewModels
{
    public class FrageListeViewModel : ViewModelBase, IQueryAttributable
    {
        private readonly DataService dataService;
        private int pruefungId;

        public string PageTitel { get; private set; }

        public ObservableCollection<InternFrage> Fragen { get; } =
            new ObservableCollection<InternFrage>();


        public ICommand SelectFrageCommand { get; }

        public FrageListeViewModel(DataService dataService)
        {
            this.dataService = dataService;
            SelectFrageCommand = new AsyncRelayCommand<int>(async i => await OnFrageSelected(i));
        }

        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            // A missing id or a null lookup result throws ArgumentNullException, so this page
            // needs an id in its query.
            var pruefung =
                ((query.TryGetValue("id", out var pruefungsId))
                    ? dataService.GetBearbeitungsPruefung(int.Parse((string)pruefungsId))
                    : null)
                ?? throw new ArgumentNullException(nameof(query));

            pruefungId = pruefung.Id;
            // Uses the same last-two-words rule as the evaluation page title.
            this.PageTitel = string.Join(" ", pruefung.Titel.Split(' ').Reverse().Take(2).Reverse()) ?? "";
            NotifyPropertyChanged(nameof(PageTitel));
            // Items are appended on every call, because nothing clears Fragen first.
            for (int i = 1; i <= pruefung.Fragen.Count; ++i)
            {
                Fragen.Add(new InternFrage(i, new FrageViewModel(pruefung.Fragen[i - 1])));
            }
        }

        private async Task OnFrageSelected(int frageNr)
        {
            // Subtracting 1 turns the 1-based list number back into an index: item 3 sends nr=2.
            await Shell.Current.GoToAsync($"..?id={pruefungId}&nr={frageNr - 1}");
        }
    }
}
