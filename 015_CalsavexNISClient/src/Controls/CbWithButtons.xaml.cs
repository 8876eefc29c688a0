/*
 * Wraps a combo box named cb with choose, clear and add controls and keeps its selection tied to a
 * long Id held in SelectedIndex. Items come from MyItemSource and are expected to implement
 * IIdentifiable. When either SelectedIndex or MyItemSource changes, RefreshSelectedItem looks up
 * the item with the matching Id and selects it in cb. User picks flow back the other way through
 * cb_SelectionChanged, which writes the picked item's Id into SelectedIndex.
 */
using Calsavex.NIS.Common.Entities;
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Calsavex.NIS.Client.Controls
{
    public partial class CbWithButtons : UserControl
    {

        public CbWithButtons()
        {
            // Captions are read from the translation dictionary before InitializeComponent, so
            // they already hold text when the markup is built.
            ClearText = Translation.dictionary.Instance["Deselect"];
            EditTextBtn = Translation.dictionary.Instance["Edit"];
            ChooseText = Translation.dictionary.Instance["Choose"];
            InitializeComponent();
        }

        public Visibility btnChooseVisible
        {
            get => (Visibility)GetValue(btnChooseVisibleProperty);
            set => SetValue(btnChooseVisibleProperty, value);
        }
        /// <summary>
        /// Raises addButtonClick so the host can add an item, then closes the drop-down.
        /// </summary>
        private void btnAddItem_Click(object sender, RoutedEventArgs e)
        {
            OnAddButtonClick(new EventArgs());
           cb.IsDropDownOpen = false;

        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            // Setting -1 runs RefreshSelectedItem, which normally finds no item with that Id and
            // so clears cb's selection.
            SelectedIndex = -1;
            cb.IsDropDownOpen = false;
        }
        /// <summary>
        /// Clears the selection the same way as the clear button, but leaves the drop-down open or
        /// closed as it was.
        /// </summary>
        public void unselctObjectWitoutEvent()
        {
            SelectedIndex = -1;
        }

        public delegate void AddButtonClick(object sender, EventArgs e);
        public event AddButtonClick addButtonClick;

        protected virtual void OnAddButtonClick(EventArgs eventArgs)
        {
            addButtonClick?.Invoke(this, eventArgs);
        }


        /// <summary>
        /// Clicking the label toggles the drop-down.
        /// </summary>
        private void startLabel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            cb.IsDropDownOpen = !cb.IsDropDownOpen;
        }
        public string EditTextBtn { get; set; }
        public string ClearText { get; set; }
        public string ChooseText { get; set; }

        private void cb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A selection that is not IIdentifiable, including a cleared one, leaves SelectedIndex
            // unchanged.
            if (cb.SelectedValue is IIdentifiable identifiable)
            {
                long a = identifiable.Id;
                // Only a different Id is written; writing it runs RefreshSelectedItem, which
                // selects that same item in cb again.
                if (SelectedIndex != a)
                {
                    SelectedIndex = a;
                }
            }
        }
        #region DependencyProperty

        public static readonly DependencyProperty btnChooseVisibleProperty = DependencyProperty.Register("btnChooseVisible", typeof(Visibility), typeof(CbWithButtons), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty MyItemSourceProperty = DependencyProperty.Register("MyItemSource", typeof(IEnumerable), typeof(CbWithButtons),
    new FrameworkPropertyMetadata(null, OnIteamSourceChanged));

        public IEnumerable MyItemSource
        {
            get => (IEnumerable)GetValue(MyItemSourceProperty);
            set => SetValue(MyItemSourceProperty, value);
        }

        /// <summary>
        /// Despite its name, SelectedIndex holds an item Id rather than a position, defaults to -1
        /// for nothing selected, and binds two-way by default so the host sees user picks.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(long), typeof(CbWithButtons),
            new FrameworkPropertyMetadata(-1L, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(SelectedItemChanged)));

        public long SelectedIndex
        {
            get => (long)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        private static void SelectedItemChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            RefreshSelectedItem(obj);
        }

        private static void OnIteamSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            RefreshSelectedItem(obj);
        }

        private static void RefreshSelectedItem(DependencyObject obj)
        {
            CbWithButtons c = (CbWithButtons)obj;
            var selectedIndex = c.SelectedIndex;
            var itemSource = c.MyItemSource;
            // With no source set, cb's selection is left as it is.
            if (itemSource != null)
            {
                // Every element is cast to IIdentifiable, so a source holding other types throws,
                // while null elements are skipped; if no Id matches, item is null and cb's
                // selection is cleared, and for example SelectedIndex 7 selects the element whose
                // Id is 7.
                var item = itemSource.Cast<IIdentifiable>().Where(xx => xx != null && xx.Id == selectedIndex).FirstOrDefault();
                c.cb.SelectedItem = item;
            }
        }

        #endregion
    }
}
