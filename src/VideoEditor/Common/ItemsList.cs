using System;
using System.ComponentModel;

namespace VideoEditor.Common
{
    /// <summary>
    /// An observable list that also remembers which of its items is selected.
    /// </summary>
    [Serializable]
    public class ItemsList<T> : SObservableCollection<T> where T : class
    {
        private T _selectedItem;

        public T SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (_selectedItem == value)
                    return;
                _selectedItem = value;
                OnPropertyChanged(new PropertyChangedEventArgs("SelectedItem"));
            }
        }
    }
}
