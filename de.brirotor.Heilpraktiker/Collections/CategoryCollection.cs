/*
 * A dictionary of counts by key that raises PropertyChanged with "Item" on each indexer write and
 * on Clear, so indexed bindings reread their entry.
 */
using System.ComponentModel;

namespace de.brirotor.Heilpraktiker.Collections
{
    /// <summary>
    /// Question count per Leitungsreferenz; bindings to an entry ("[KEY]") follow its changes.
    /// </summary>
    public class CategoryCollection : Dictionary<string, int>, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        public new int this[string key]
        {
            // A missing key reads as 0, so ++ on a new key stores 1.
            get => TryGetValue(key, out var count) ? count : 0;
            set
            {
                base[key] = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item"));
            }
        }

        public new void Clear()
        {
            base.Clear();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item"));
        }
    }
}
