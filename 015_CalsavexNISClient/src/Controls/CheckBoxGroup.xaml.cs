using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Seldelor.Utilities.Bindable;

namespace Calsavex.NIS.Client.Controls
{
    /// <summary>
    /// One check box for each item of a list, all unchecked at first.
    /// </summary>
    public partial class CheckBoxGroup : UserControl
    {
        public CheckBoxGroup()
        {
            InitializeComponent();
        }

        public List<CheckableAdapter<object>> Adapters { get; private set; } = new List<CheckableAdapter<object>>();

        public void InitAdapters(IEnumerable items)
        {
            Adapters = items.Cast<object>().Select(item => new CheckableAdapter<object>(item, false)).ToList();
            itemsControl.ItemsSource = Adapters;
        }

        public void setForAll(bool isChecked)
        {
            foreach (var adapter in Adapters)
            {
                adapter.IsChecked = isChecked;
            }
        }
    }
}
