/*
 * Pairs a question view model with its 1-based position in the question list.
 */
namespace de.brirotor.Heilpraktiker.ViewModels
{
    public class InternFrage
    {
        public int Nr { get; }
        public FrageViewModel Frage { get; }

        public InternFrage(int nr, FrageViewModel frage)
        {
            this.Nr = nr;
            this.Frage = frage;
        }
    }
}
