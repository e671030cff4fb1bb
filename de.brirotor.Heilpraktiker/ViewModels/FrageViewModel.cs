/*
 * Wraps a question and its answers for binding and enforces single choice. When an answer becomes
 * selected and the question has at most one right answer, every other answer is deselected.
 * Answering delegates to the model and then raises change notices for the answered and right
 * states.
 */
using CommunityToolkit.Mvvm.Input;
using de.brirotor.Heilpraktiker.Model;
using Microsoft.Maui.Media;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace de.brirotor.Heilpraktiker.ViewModels
{
    public class FrageViewModel : ViewModelBase
    {
        private readonly IFrage frage;

        public string AntwortText => frage.AntwortText;
        public string FrageText => frage.FrageText;
        public int Id => frage.Id;
        public int Nr { get; }

        public bool IsBeantwortet => frage.IsBeantwortet;
        public bool IsRichtigBeantwortet => frage.IsRichtigBeantwortet;
        /// <summary>
        /// More than one right answer marks the question as multiple choice, and that turns off the
        /// single-choice rule.
        /// </summary>
        public bool IsMehrfachAntwort => frage.Antworten.Count(f => f.IsRichtig) > 1;

        public ObservableCollection<AntwortViewModel> Antworten { get; } =
            new ObservableCollection<AntwortViewModel>();


        public void Beantworten()
        {
            frage.Beantworten();
            this.NotifyPropertyChanged(nameof(IsBeantwortet));
            this.NotifyPropertyChanged(nameof(IsRichtigBeantwortet));
        }

        public FrageViewModel(IFrage frage)
        {
            this.frage = frage ?? throw new ArgumentNullException(nameof(frage));

            // Answers get 0-based numbers. After the loop Nr equals the answer count, or it stays
            // 0 when there are no answers.
            for (int i = 0; i < frage.Antworten.Count; ++i)
            {
                var aw = new AntwortViewModel(frage.Antworten[i], i);
                aw.PropertyChanged += Antwort_PropertyChanged;
                this.Antworten.Add(aw);
                this.Nr = i + 1;
            }
        }

        private void Antwort_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(AntwortViewModel.IsGewaehlt):
                    if (sender is AntwortViewModel { IsGewaehlt: true } a && !this.IsMehrfachAntwort)
                    {
                        foreach (var ovm in this.Antworten)
                        {
                            // Deselecting the other answers raises their own events, but because
                            // IsGewaehlt is then false those events take no further action.
                            if (ovm != sender)
                                ovm.IsGewaehlt = false;
                        }
                    }
                    break;
            }
        }
    }
}
