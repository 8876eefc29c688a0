/*
 * Displays a Polon 6000 linear element (a line or an element on a loop) and returns it, with its
 * inputs and outputs, as new devices. The name box comes from the markup; the loop, zone, type and
 * element-number boxes are created in code and placed in SPDet by OnSetType. The main constructor
 * sets DataContext and the element field first, then SetNTextBoxProperties binds all boxes two-way
 * to the element, then OnSetType builds the layout. NewDevices copies the name, loop and element
 * numbers back into the element. It then rejects the element if appObjects already holds a linear
 * element with the same SerialNumber; otherwise it returns the element followed by its child
 * inputs and outputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Client.Devices.PolonFactory.P6000;
using System.Windows.Data;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Логика взаимодействия для Polon6000BaseLinearElementPropControl.xaml
    /// </summary>
    public partial class Polon6000BaseLinearElementPropControl : UserControl, INewDevice
    {
        private Polon6000BaseLinearElement polonLinearElement;
        private List<AppObject> appObjects;
        /// <summary>
        /// These boxes are created with the control but appear on screen only after OnSetType adds
        /// them to SPDet.
        /// </summary>
        public NTextBox nTextBoxLine = new NTextBox();
        public NTextBox nTextBoxZone = new NTextBox();
        public NTextBox nTextBoxType = new NTextBox();
        public NTextBox nTextBoxElement = new NTextBox();

        public Polon6000BaseLinearElementPropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];

            nTextBoxLine.Title = Translation.dictionary.Instance["Loop number"];
            nTextBoxLine.IsEnabled = false;

            nTextBoxZone.Title = Translation.dictionary.Instance["Zone number"];
            nTextBoxZone.IsEnabled = false;

            nTextBoxType.Title = Translation.dictionary.Instance["Element"];
            nTextBoxType.IsEnabled = false;

            nTextBoxElement.Title = Translation.dictionary.Instance["Element number"];
            nTextBoxElement.IsEnabled = false;
        }

        /// <summary>
        /// Two-way binding with the element as explicit Source, so edits in a bound box are written
        /// back to the named element property; polonLinearElement must already be set.
        /// </summary>
        public void SetBindingProperty(UserControl control, string property, DependencyProperty dp)
        {
            var b = new Binding();
            b.Path = new PropertyPath(property);
            b.Mode = BindingMode.TwoWay;
            b.Source = polonLinearElement;

            BindingOperations.SetBinding(control, dp, b);
        }

        /// <summary>
        /// Copies this control's DataContext into each code-created box, so it must run after
        /// DataContext is assigned; all four boxes share a 4,2,4,2 margin.
        /// </summary>
        public void SetNTextBoxProperties()
        {
            Thickness th = new Thickness();
            th.Left = 4;
            th.Top = 2;
            th.Right = 4;
            th.Bottom = 2;

            nTextBoxLine.Name = "nTextBoxLine";
            nTextBoxLine.Margin = th;
            nTextBoxLine.DataContext = this.DataContext;
            nTextBoxZone.Name = "nTextBoxZone";
            nTextBoxZone.Margin = th;
            nTextBoxZone.DataContext = this.DataContext;
            nTextBoxType.Name = "nTextBoxType";
            nTextBoxType.Margin = th;
            nTextBoxType.DataContext = this.DataContext;
            nTextBoxElement.Name = "nTextBoxElement";
            nTextBoxElement.Margin = th;
            nTextBoxElement.DataContext = this.DataContext;


            // Binds by property name on the element: Name, LoopNb, ZoneNb, Nb and DeviceType.
            SetBindingProperty(nTextBoxName, "Name", NTextBox.ValueProperty);
            SetBindingProperty(nTextBoxLine, "LoopNb", NTextBox.ValueProperty);
            SetBindingProperty(nTextBoxZone, "ZoneNb", NTextBox.ValueProperty);
            SetBindingProperty(nTextBoxElement, "Nb", NTextBox.ValueProperty);
            SetBindingProperty(nTextBoxType, "DeviceType", NTextBox.ValueProperty);
        }

        /// <summary>
        /// Returns a new Separator on each call because a WPF element can have only one parent; it
        /// uses horizontal margins of 5.
        /// </summary>
        public Separator CreateNewSeparator()
        {
            Thickness th = new Thickness();
            th.Left = 5;
            th.Top = 0;
            th.Right = 5;
            th.Bottom = 0;
            return new Separator { Margin = th };
        }

        /// <summary>
        /// Chooses the layout from the element: a Polon6000Line shows only the loop box. With
        /// ZoneNb 0 it shows loop and element number. Otherwise it shows loop, zone and element
        /// number. In the last two cases the type box is added when SerialNumber is not empty. For
        /// example, ZoneNb 2 with a non-empty serial adds loop, separator, zone, separator,
        /// element, separator and type, seven children in all.
        /// </summary>
        public void OnSetType()
        {
            // With no element, SPDet gets no boxes. The method should run once: the boxes are
            // fields, and adding one that already has a parent throws.
            if (polonLinearElement != null)
            {
                Polon6000BaseLinearElement element = polonLinearElement;

                if (element is Polon6000Line)
                {
                    SPDet.Children.Add(nTextBoxLine);
                }

                else if (element.ZoneNb == 0)
                {
                    SPDet.Children.Add(nTextBoxLine);
                    SPDet.Children.Add(CreateNewSeparator());
                    SPDet.Children.Add(nTextBoxElement);

                    if (element.SerialNumber != "")
                    {
                        SPDet.Children.Add(CreateNewSeparator());
                        SPDet.Children.Add(nTextBoxType);
                    }
                }
                else
                {
                    SPDet.Children.Add(nTextBoxLine);
                    SPDet.Children.Add(CreateNewSeparator());
                    SPDet.Children.Add(nTextBoxZone);
                    SPDet.Children.Add(CreateNewSeparator());
                    SPDet.Children.Add(nTextBoxElement);

                    if (element.SerialNumber != "")
                    {
                        SPDet.Children.Add(CreateNewSeparator());
                        SPDet.Children.Add(nTextBoxType);
                    }
                }
            }
        }

        public Polon6000BaseLinearElementPropControl(Polon6000BaseLinearElement polonLinearElement, List<AppObject> appObjects) : this()
        {
            DataContext = polonLinearElement;
            this.polonLinearElement = polonLinearElement;
            this.appObjects = appObjects;

            SetNTextBoxProperties();
            OnSetType();
        }

        /// <summary>
        /// Collects from appObjects the inputs, then the outputs, whose ParentId equals the
        /// element's Id; the result lists all inputs before any output.
        /// </summary>
        private List<AppObject> SelectIO(Polon6000BaseLinearElement element)
        {
            List<AppObject> returnList = new List<AppObject>();
            List<AppObject> inputs = new List<AppObject>();

            inputs = appObjects.Where(x => x is Polon6000Input && ((Polon6000Input)x).ParentId == element.Id).ToList<AppObject>();

            List<AppObject> outputs = new List<AppObject>();

            outputs = appObjects.Where(x => x is Polon6000Output && ((Polon6000Output)x).ParentId == element.Id).ToList<AppObject>();

            if (inputs == null)
            {
                inputs = new List<AppObject>();
            }
            if (outputs == null)
            {
                outputs = new List<AppObject>();
            }


            returnList.AddRange(inputs);
            returnList.AddRange(outputs);

            return returnList;
        }

        public List<AppObject> NewDevices
        {
            get
            {
                // Copies the current box values into the element before the duplicate check;
                // Convert.ToInt32 turns the loop and element-number values into integers.
                polonLinearElement.Name = nTextBoxName.Value;
                polonLinearElement.LoopNb = Convert.ToInt32(nTextBoxLine.Value);
                polonLinearElement.Nb = Convert.ToInt32(nTextBoxElement.Value);
                // Any linear element in appObjects whose SerialNumber equals this one's counts as
                // a duplicate, including when both serials are empty. The user is told and null is
                // returned.
                if (appObjects.Cast<AppObject>().Where(ahl => ahl is Polon6000BaseLinearElement && ((Polon6000BaseLinearElement)ahl).SerialNumber == polonLinearElement.SerialNumber).Any())
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Linear element already exists"], MessageBoxButton.OK, MessageBoxImage.None);

                    return null;
                }
                // The element comes first in the list, followed by its inputs and then its outputs
                // from SelectIO.
                List<AppObject> list = new List<AppObject>() { polonLinearElement };
                list.AddRange(SelectIO(polonLinearElement));

                return list;
            }
        }

        private void nTextBoxName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Writes the name into the element on every text change, in addition to the two-way
            // binding.
            polonLinearElement.Name = nTextBoxName.Value;
        }
    }
}
