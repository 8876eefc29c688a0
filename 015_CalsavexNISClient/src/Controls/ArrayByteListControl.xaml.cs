/*
 * Shows single bits of a byte list as check boxes and keeps them in step with the bound bytes in
 * both directions. Each list item is an ElementArrayByteListControl whose Index picks a byte in
 * Source and whose Position picks a bit in that byte. Replacing Source runs OnValueChanged, which
 * copies bit states into the rendered check boxes. A click runs CheckBox_Click, which writes the
 * bit back into the same Source list in place.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Media;
using Utilities.ExtensionMethods;
using Utilities.StaticClasses;

namespace Calsavex.NIS.Client.Controls
{
    public partial class ArrayByteListControl : UserControl
    {
        public static readonly DependencyProperty ArrayElementProperty = DependencyProperty.Register(
            "ArrayElement", typeof(List<ElementArrayByteListControl>), typeof(ArrayByteListControl)
            , new PropertyMetadata(null));

        public IList<ElementArrayByteListControl> ArrayElement
        {
            get => (List<ElementArrayByteListControl>)GetValue(ArrayElementProperty);
            set => SetValue(ArrayElementProperty, value);
        }

        public static readonly DependencyProperty KeyboardsProperty = DependencyProperty.Register(
           "Keyboards", typeof(List<ElementArrayByteListControl>), typeof(ArrayByteListControl)
           , new PropertyMetadata(null));
        public IList<ElementArrayByteListControl> Keyboards
        {
            get => (List<ElementArrayByteListControl>)GetValue(KeyboardsProperty);
            set => SetValue(KeyboardsProperty, value);
        }

        /// <summary>
        /// The change callback runs only when a different list is assigned; element writes made by
        /// CheckBox_Click keep the same reference, so they never re-enter OnValueChanged.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            "Source", typeof(IList<byte>), typeof(ArrayByteListControl)
            , new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));
        public IList<byte> Source
        {
            get => (IList<byte>)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        private static void OnValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ArrayByteListControl control = (ArrayByteListControl)obj;
            // Items whose container has not been generated yet (for example scrolled out of view
            // under virtualization) return null here and are skipped at the continue.
            foreach (object item in control.ListControl.Items)
            {
                if (item is ElementArrayByteListControl)
                {
                    ElementArrayByteListControl el = item as ElementArrayByteListControl;
                    ListViewItem lvi = (ListViewItem)control.ListControl.ItemContainerGenerator.ContainerFromItem(item);
                    if (lvi == null)
                        continue;
                    //walk the visual tree to get the CheckBox control of the current ListViewItem
                    DependencyObject o = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(control.ListControl.ItemContainerGenerator.ContainerFromItem(item), 0), 0), 0);
                    if (o is CheckBox)
                    {
                        CheckBox cb = o as CheckBox;


                        // A null Source or an Index past its end leaves the box as it was rather
                        // than throwing.
                        if (control.Source != null && el.Index < control.Source.Count())
                            cb.IsChecked = control.Source[el.Index].IsBitSet(el.Position);
                    }

                }

            }

        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox)
            {
                CheckBox cb = sender as CheckBox;

                if (cb.DataContext is ElementArrayByteListControl)
                {
                    ElementArrayByteListControl el = cb.DataContext as ElementArrayByteListControl;

                    if (Source != null && el.Index < Source.Count())
                    {
                        // IsChecked is a nullable bool, so an indeterminate (null) state falls
                        // into the else branch and clears the bit.
                        if (cb.IsChecked == true)
                            Source[el.Index] = BitAndBytes.setBitOnPosition(Source[el.Index], el.Position);
                        else
                            Source[el.Index] = BitAndBytes.unSetBitOnPosition(Source[el.Index], el.Position);

                    }
                }
            }
        }

        public ArrayByteListControl()
        {
            InitializeComponent();
        }
    }
}
