/*
 * Keeps a list of bindable items and hands it out as an observable copy. The protected add, remove
 * and clear helpers raise a Collection change, and any item's own property change raises
 * ItemPropertyChanged on the owner.
 */
using Seldelor.Utilities.Bindable;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using System;
using System.ComponentModel;

namespace Utilities.Bindable
{
    [Serializable]
    public class BindableBaseWithCollection<T> : BindableBase where T : BindableBase
    {
        [XmlIgnore]
        public List<T> Items { get; set; }

        [XmlIgnore]
        public ObservableCollection<T> Collection
        {
            get
            {
                // Each read copies Items into a new collection, so edits to that copy never reach
                // Items.
                var result = new ObservableCollection<T>(Items);
                foreach (var item in result)
                {
                    // Unsubscribing first keeps one handler per item however often Collection is
                    // read.
                    item.PropertyChanged -= Item_PropertyChanged;
                    item.PropertyChanged += Item_PropertyChanged;
                }
                return result;
            }
        }

        void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("ItemPropertyChanged");
        }

        protected void AddItem(T newItem)
        {
            Items.Add(newItem);
            OnPropertyChanged("Collection");
        }

        protected void RemoveItem(T itemToRemove)
        {
            Items.Remove(itemToRemove);
            OnPropertyChanged("Collection");
        }

        protected void RemoveAll()
        {
            Items.Clear();
            OnPropertyChanged("Collection");
        }
    }
}
