/*
 * Edits one line of a VAlert: its name and its line number. When built for a new line under a
 * given VAlert, it gathers the lines that VAlert already has, swaps the read-only number display
 * for an editable one, and pushes every name or number edit into the line through SetProp.
 * NewDevices hands back the line only if no gathered sibling uses the same number; otherwise it
 * shows a message and returns null.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Calsavex.NIS.Common;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Client.CustomValidation;

using CustomControls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for VAlertLinePropControl.xaml
    /// </summary>
    public partial class VAlertLinePropControl : UserControlWithValidationInfo, ISetProp, INewDevice
    {
        private VAlertLine line;

        private VAlert VAlert { get; set; }
        private List<VAlertLine> VAlertLine { get; set; }

        public VAlertLinePropControl()
        {
            InitializeComponent();

            setBinding(vAlertLineName);

            // The editable number control stays hidden unless the constructor is told the line is
            // new.
            vAlertLineNumber.Visibility = System.Windows.Visibility.Collapsed;
        }

        public VAlertLinePropControl(List<AppObject> appObjects, long id = -1) : this()
        {
            // set validation for object name
            vAlertLineName.validation = new AppObjectNameValidation(id, appObjects);
        }

        /// <summary>
        /// VAlert must be assigned before ListsWithBusyNumber, which compares each line's ParentId
        /// with VAlert.Id.
        /// </summary>
        public VAlertLinePropControl(VAlertLine line, List<AppObject> appObjects, VAlert vAlert = null, bool newElement = false) : this(appObjects, line.Id)
        {
            Line = line;
            VAlert = vAlert;
            if (vAlert != null)
            {
                ListsWithBusyNumber(appObjects);
            }
            if(newElement)
            {
                vAlertNumberLine.Visibility = Visibility.Collapsed;
                vAlertLineNumber.Visibility = Visibility.Visible;
                // Both name edits and plus/minus clicks call SetProp, so Line follows the form at
                // once.
                vAlertLineName.TextChanged += new TextChangedEventHandler(ChangeValue);
                vAlertLineNumber.ClickMinusAndPlusChanged += new CustomControls.NUpDown.ClickMinusAndPlusEventHandler(ChangeValue);
            }
        }

        private void ChangeValue(object sender, EventArgs e)
        {
            SetProp();
        }

        public List<AppObject> NewDevices
        {
            get
            {
                List<AppObject> newDev = new List<AppObject>();
                // A null Line also ends in the "already exists" message; a null result tells the
                // caller to add nothing.
                if (Line != null && FreeNumber())
                {
                    newDev.Add(Line);
                }
                else
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Element with that address already exists"]);
                    return null;
                }
                return newDev;
            }
        }

        public VAlertLine Line
        {
            get
            {
                return line;
            }
            set
            {
                line = value;
                DataContext = value;
                // Both number displays are filled: the text one for existing lines, the numeric
                // one for new lines.
                vAlertNumberLine.Value = line.Number.ToString();
                vAlertLineNumber.Value = line.Number;
            }
        }

        /// <summary>
        /// Returns false when any gathered sibling has the entered number, e.g. siblings 1 and 2
        /// with value 2; without a VAlert the list is null and treated as empty, so every number
        /// passes.
        /// </summary>
        private bool FreeNumber()
        {
            bool result = true;
            foreach (var line in VAlertLine ?? new List<VAlertLine>())
            {
                if (line.Number == vAlertLineNumber.Value)
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Keeps only VAlertLine objects whose ParentId equals the VAlert's Id.
        /// </summary>
        private void ListsWithBusyNumber(List<AppObject> appObjects)
        {
            VAlertLine = new List<VAlertLine>();
            foreach (var item in appObjects)
            {
                if (item is VAlertLine && (item as VAlertLine).ParentId == VAlert.Id)
                {
                    VAlertLine.Add(item as VAlertLine);
                }
            }
        }

        public void SetProp()
        {
            Line.Name = vAlertLineName.Value;
            // The number control's value is cast to int before it is stored.
            Line.Number = (int)vAlertLineNumber.Value;
        }
    }
}
