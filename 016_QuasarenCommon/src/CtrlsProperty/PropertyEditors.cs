using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Quasaren.Common.Base;
using Quasaren.Common.Base.DIO;
using Quasaren.Common.Interfaces.Devices;

namespace Quasaren.Common.CtrlsProperty
{
    /// <summary>
    /// Value of an adjusting control when it changes.
    /// </summary>
    public class AdjustCtrlEventArgs : EventArgs
    {
        public int Value { get; private set; }

        public AdjustCtrlEventArgs(int value)
        {
            Value = value;
        }
    }

    /// <summary>
    /// Base of the drop-down editors: shows the control from CreateControl under the grid row and
    /// returns what GetValue reads from it when the drop-down closes.
    /// </summary>
    public abstract class DropDownUIEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService service = provider?.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (service == null)
                return value;
            using (Control control = CreateControl(value, service))
            {
                service.DropDownControl(control);
                return GetValue(control, value);
            }
        }

        protected abstract Control CreateControl(object value, IWindowsFormsEditorService service);
        protected abstract object GetValue(Control control, object value);
    }

    /// <summary>
    /// Edits an int setting (brightness, contrast, hue, saturation) with a slider from 0 to 255.
    /// </summary>
    public class AdjustUIEditor : DropDownUIEditor
    {
        protected override Control CreateControl(object value, IWindowsFormsEditorService service)
        {
            return new TrackBar { Minimum = 0, Maximum = 255, TickFrequency = 16, Width = 200, Value = Math.Max(0, Math.Min(255, value is int ? (int)value : 0)) };
        }

        protected override object GetValue(Control control, object value)
        {
            return ((TrackBar)control).Value;
        }
    }

    /// <summary>
    /// Edits all four settings of a ColorAdjust in one drop-down grid.
    /// </summary>
    public class ColorAdjustUIEditor : DropDownUIEditor
    {
        protected override Control CreateControl(object value, IWindowsFormsEditorService service)
        {
            ColorAdjust adjust = value as ColorAdjust ?? new ColorAdjust();
            return new PropertyGrid { SelectedObject = adjust, ToolbarVisible = false, HelpVisible = false, Height = 140 };
        }

        protected override object GetValue(Control control, object value)
        {
            return ((PropertyGrid)control).SelectedObject;
        }
    }

    /// <summary>
    /// Picks a value among the entries of the collection the current value belongs to (codecs,
    /// qualities).
    /// </summary>
    public class ListBoxUIEditor : DropDownUIEditor
    {
        protected override Control CreateControl(object value, IWindowsFormsEditorService service)
        {
            ListBox list = new ListBox();
            IEnumerable choices = (value as HierarchyObject)?.Parent as IEnumerable;
            if (choices != null)
                foreach (object item in choices)
                    list.Items.Add(item);
            list.SelectedItem = value;
            list.Click += (s, e) => service.CloseDropDown();
            return list;
        }

        protected override object GetValue(Control control, object value)
        {
            return ((ListBox)control).SelectedItem ?? value;
        }
    }

    /// <summary>
    /// Edits the port, speed and framing of a SerialPortConfig in a drop-down grid.
    /// </summary>
    public class SerialPortUIEditor : DropDownUIEditor
    {
        protected override Control CreateControl(object value, IWindowsFormsEditorService service)
        {
            return new PropertyGrid { SelectedObject = value as SerialPortConfig ?? new SerialPortConfig(), ToolbarVisible = false, HelpVisible = false, Height = 160 };
        }

        protected override object GetValue(Control control, object value)
        {
            return ((PropertyGrid)control).SelectedObject;
        }
    }

    /// <summary>
    /// Edits an address as text (for example rtsp://192.168.1.10:554/stream); text that is not
    /// an address leaves the value as it was.
    /// </summary>
    public class AddressIPUIEditor : DropDownUIEditor
    {
        private readonly object target;

        public AddressIPUIEditor()
        {
        }

        public AddressIPUIEditor(object target)
        {
            this.target = target;
        }

        protected override Control CreateControl(object value, IWindowsFormsEditorService service)
        {
            AddressIP address = value as AddressIP ?? target as AddressIP;
            TextBox box = new TextBox { Width = 240, Text = address?.ToString() ?? "" };
            box.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) service.CloseDropDown(); };
            return box;
        }

        protected override object GetValue(Control control, object value)
        {
            AddressIP parsed = AddressIP.Create(((TextBox)control).Text);
            if (parsed == null)
                return value;
            AddressIP address = value as AddressIP ?? target as AddressIP;
            if (address == null)
                return parsed;
            address.CopyFrom(parsed);
            return address;
        }
    }

    /// <summary>
    /// Shows a list of digital inputs or outputs as its count.
    /// </summary>
    public class DIOStringConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is DigitalIOs)
                return ((DigitalIOs)value).Count.ToString(culture);
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// An int property whose grid row offers the values in the values list.
    /// </summary>
    public class StandardValuesIntConverter : Int32Converter
    {
        protected ArrayList values = new ArrayList();

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(values);
        }
    }

    /// <summary>
    /// The digital I/O of a device: inputs shown, outputs switched by their check box.
    /// </summary>
    public class DioControl : UserControl
    {
        private readonly CheckedListBox list = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };
        private IDIOControl ioControl;
        private bool filling;

        public DioControl()
        {
            Size = new System.Drawing.Size(200, 160);
            Controls.Add(list);
            list.ItemCheck += OnItemCheck;
        }

        public IDIOControl IoControl
        {
            get { return ioControl; }
            set
            {
                ioControl = value;
                Fill();
            }
        }

        private void Fill()
        {
            filling = true;
            list.Items.Clear();
            if (ioControl != null)
            {
                for (int i = 0; i < ioControl.InputsCount; i++)
                    list.Items.Add("I" + (i + 1), ioControl.GetInput(i));
                for (int i = 0; i < ioControl.OutputsCount; i++)
                    list.Items.Add("O" + (i + 1), ioControl.GetOutput(i));
            }
            filling = false;
        }

        private void OnItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (filling || ioControl == null)
                return;
            int output = e.Index - ioControl.InputsCount;
            if (output < 0)
                e.NewValue = e.CurrentValue;
            else
                ioControl.SetOutput(output, e.NewValue == CheckState.Checked);
        }
    }
}
