/*
 * Holds bindable string content that starts empty. The setter raises a change notice on every
 * assignment, even when the value is the same.
 */
namespace de.brirotor.Heilpraktiker.ViewModels
{
    public class HtmlDocument : ViewModelBase
    {
        public HtmlDocument()
        {
            this.Content = string.Empty;
        }

        private string content;

        public string Content
        { 
            get => content;
            set
            {
                content = value;
                this.NotifyPropertyChanged(nameof(this.Content));
            }
        }
    }
}
