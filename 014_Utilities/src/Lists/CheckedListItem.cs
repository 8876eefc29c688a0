/*
 * Pairs an item with a checked flag for binding. Setting Item or IsChecked raises PropertyChanged
 * with that property's name every time, even for the same value, while the constructors set the
 * fields without raising it.
 */
using System;
using System.ComponentModel;

namespace Utilities.Lists
{
    [Serializable]
    public class CheckedListItem<T> : INotifyPropertyChanged where T : class
    {
        private bool isChecked;
        private T item;

        /// <summary>
        /// The event's backing field is left out of serialization, so subscribers are not
        /// serialized with the item.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        
        public CheckedListItem()
        {
        }

        public CheckedListItem(T item, bool isChecked = false)
        {
            this.item = item;
            this.isChecked = isChecked;
        }

        public T Item
        {
            get{ return item; }
            set
            {
                item = value;

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Item"));
                }
            }
        }

        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("IsChecked"));
                }
            }
        }
    }
}
