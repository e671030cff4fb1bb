/*
 * Wraps one answer for binding: selection reads and writes through to the model answer, text and
 * correctness are read-only passthroughs, and the display number is fixed at construction.
 */
using de.brirotor.Heilpraktiker.Model;

namespace de.brirotor.Heilpraktiker.ViewModels
{
    public class AntwortViewModel : ViewModelBase
    {
        private readonly IAntwort antwort;

        public bool IsGewaehlt
        {
            get => antwort.IsGewaehlt;
            set
            {
                // Notifies only on a real change, so setting an already deselected answer to false
                // raises no event and cannot re-enter FrageViewModel's handler.
                if (antwort.IsGewaehlt != value)
                {
                    antwort.IsGewaehlt = value;
                    NotifyPropertyChanged(nameof(IsGewaehlt));
                }
            }
        }

        public bool IsRichtig
            => antwort.IsRichtig;

        public string Text
            => antwort.Text;

        public int Nummer { get; }

        public AntwortViewModel(IAntwort antwort, int nummer)
        {
            this.antwort = antwort;
            this.Nummer = nummer;
        }
    }
}
