/*
 * Hosts a Controls.Devices panel in a dialog so the user can pick devices. The second constructor
 * inserts the panel into the main stack panel. OK copies the panel's checked objects and new
 * visual elements into public properties for the caller, then closes with a true result. Both
 * buttons call DragedOver on the panel before the window closes.
 */
using System.Collections.Generic;
using System.Windows;

using Calsavex.NIS.Common;
using Calsavex.NIS.Client.Controls;

namespace Calsavex.NIS.Client
{
    public partial class SelectDeviceWindow : ToolWindowBase
    {
        /// <summary>
        /// Null when the window is built with the title-only constructor; every use is
        /// null-conditional, so OK then leaves both result properties null.
        /// </summary>
        private Controls.Devices Devices;

        public List<VisualElement> NewSelectedViusalElements { get; set; }
        public List<AppObject> NewCheckedAppObjects { get; set; }
        public SelectDeviceWindow(string title)
        {
            InitializeComponent();
            // The title argument is used as a translation key, not shown as given.
            Title = Translation.dictionary.Instance[title];
            buttonOk.Content = Translation.dictionary.Instance["Ok"];
            buttonCancel.Content = Translation.dictionary.Instance["Cancel"];
        }

        public SelectDeviceWindow(Controls.Devices devices, string title)
            : this(title)
        {
            Devices = devices;
            if (Devices != null)
            {
                stackPanelMain.Children.Add(Devices);
            }
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            this.NewCheckedAppObjects = Devices?.nAppObjectsTree.CheckedAppObjectsRecurency;
            this.NewSelectedViusalElements = Devices?.NewVisualElements; //не по NewCheckedAppObjects, т.к. Stream и Image родители визуальных элементов, а в NewCheckedAppObjects их не получится сопоставить с нужным визуальным элементом (одного уда)
            Devices?.DragedOver();
            DialogResult = true;
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            Devices?.DragedOver();
            DoClose();
        }
    }
}
