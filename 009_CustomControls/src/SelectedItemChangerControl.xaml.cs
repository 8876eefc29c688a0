/*
 * Steps the selection of an inner combo box forward or backward from two click handlers, wrapping
 * at either end, and raises SelectedItemHasChanged after each step. Its preview handlers mark all
 * keyboard and mouse input on the box as handled, so the box can't be opened or typed into.
 * SelectedItem, ItemTemplate and ItemsSource reuse the standard selector and items-control
 * properties through AddOwner.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;


namespace CustomControls
{
    /// <summary>
    /// Логика взаимодействия для SelectedItemChangerControl.xaml
    /// </summary>
    public partial class SelectedItemChangerControl : UserControl
    {
        public event EventHandler SelectedItemHasChanged;

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(
                "Text",
                typeof(string),
                typeof(SelectedItemChangerControl),
                new PropertyMetadata(string.Empty));

        public string Text
        {
            get
            {
                return (string)this.GetValue(TextProperty);
            }
            set
            {
                this.SetValue(TextProperty, value);
            }
        }
        public static DependencyProperty SelectedItemProperty =
            Selector.SelectedItemProperty.AddOwner(typeof(SelectedItemChangerControl));

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public static DependencyProperty ItemTemplateProperty =
            ItemsControl.ItemTemplateProperty.AddOwner(typeof(SelectedItemChangerControl));

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public static DependencyProperty ItemsSourceProperty =
            ItemsControl.ItemsSourceProperty.AddOwner(typeof(SelectedItemChangerControl));

        public System.Collections.IEnumerable ItemsSource
        {
            get { return (System.Collections.IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public SelectedItemChangerControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Adding count before the remainder makes negative steps wrap. With 3 items, index 0 and
        /// step -1 gives (-1+3)%3 = 2, and index 2 and step +1 gives (3+3)%3 = 0. With no selection
        /// (-1), step +1 gives 0.
        /// </summary>
        private void changeIndex(int modifier)
        {
            int count = comboBox.Items.Count;
            // An empty box returns before changing anything, so no event is raised.
            if (count == 0)
                return;
            int value = comboBox.SelectedIndex + modifier;
            comboBox.SelectedIndex = (value + count) % count;
            // The event fires after every step, even with one item, where the index stays at 0.
            var eh = SelectedItemHasChanged;
            if (eh != null)
                eh(this, EventArgs.Empty);
        }
        private void ClickDown(object sender, RoutedEventArgs e)
        {
            changeIndex(1);
        }

        private void ClickUp(object sender, RoutedEventArgs e)
        {
            changeIndex(-1);
        }

        private void comboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }

        private void comboBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }
}
