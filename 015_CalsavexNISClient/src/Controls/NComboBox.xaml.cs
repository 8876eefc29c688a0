using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Common.Entities;

namespace Calsavex.NIS.Client.Controls
{
    /// <summary>
    /// A titled combo box. SelectionChanged is the inner combo box's: its handlers get that combo
    /// box as sender, as the views' handlers read it.
    /// </summary>
    public partial class NComboBox : UserControl
    {
        public NComboBox()
        {
            InitializeComponent();
        }

        public event SelectionChangedEventHandler SelectionChanged
        {
            add { comboBox.SelectionChanged += value; }
            remove { comboBox.SelectionChanged -= value; }
        }

        public string Title
        {
            get { return textBlock_Title.Content as string; }
            set { textBlock_Title.Content = value; }
        }

        public ItemCollection Items => comboBox.Items;

        public IEnumerable ItemsSource
        {
            get { return comboBox.ItemsSource; }
            set { comboBox.ItemsSource = value; }
        }

        public object SelectedValue
        {
            get { return comboBox.SelectedValue; }
            set { comboBox.SelectedValue = value; }
        }

        public object SelectedItem
        {
            get { return comboBox.SelectedItem; }
            set { comboBox.SelectedItem = value; }
        }

        public int SelectedIndex
        {
            get { return comboBox.SelectedIndex; }
            set { comboBox.SelectedIndex = value; }
        }

        public string DisplayMemberPath
        {
            get { return comboBox.DisplayMemberPath; }
            set { comboBox.DisplayMemberPath = value; }
        }

        public bool IsReadOnly
        {
            get { return comboBox.IsReadOnly; }
            set { comboBox.IsReadOnly = value; }
        }

        /// <summary>
        /// Selects the first item whose text is the given text; nothing is selected when none is.
        /// </summary>
        public void SelectItem(string text)
        {
            SelectedItem = Items.Cast<object>().FirstOrDefault(item => item?.ToString() == text);
        }

        public static void SelectItem(NComboBox nComboBox, string text)
        {
            nComboBox.SelectItem(text);
        }

        /// <summary>
        /// Selects the first item with the given Id.
        /// </summary>
        public static void SelectItemById(NComboBox nComboBox, long id)
        {
            nComboBox.SelectedItem = nComboBox.Items.OfType<IIdentifiable>().FirstOrDefault(item => item.Id == id);
        }

        /// <summary>
        /// The enum value of the selected item: the value itself, or the value whose name or
        /// translated name the item shows.
        /// </summary>
        public static T GetSelectedEnumVal<T>(NComboBox nComboBox) where T : struct
        {
            object selected = nComboBox.SelectedValue;
            if (selected is T value)
            {
                return value;
            }
            string text = selected?.ToString();
            return Enum.GetValues(typeof(T)).Cast<T>()
                .FirstOrDefault(v => v.ToString() == text || Translation.dictionary.Instance[v.ToString()] == text);
        }
    }
}
