using System.ComponentModel;

namespace de.brirotor.Heilpraktiker.ViewModels
{
    /// <summary>
    /// Base of the exam-set view models: raises PropertyChanged for the bindings.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
