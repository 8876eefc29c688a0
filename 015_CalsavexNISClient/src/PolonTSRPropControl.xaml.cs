/*
 * Shows one PolonTSR element (name, type, loop and element number) read-only and offers it as the
 * new device to add. Every input is disabled. The type combo holds a single entry, which OnSetType
 * selects when the element's IOType is _4001. NewDevices refuses the element when appObjects
 * already holds a PolonTSR with the same parent, loop, number and IOType.
 */
using Calsavex.NIS.Client.CustomValidation;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for PolonTSRPropControl.xaml
    /// </summary>
    public partial class PolonTSRPropControl : UserControl, INewDevice
    {
        private PolonTSR polonTSR;
        private List<AppObject> appObjects;
        /// <summary>
        /// Translated display text for _4001. It serves both as the only combo item and as the
        /// value compared on selection.
        /// </summary>
        private string sTSR = Translation.dictionary.Instance[PolonIOType._4001.ToString()];
        
        public PolonTSRPropControl()
        {
            InitializeComponent();

            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nTextBoxName.IsEnabled = false;
            nComboType.Title = Translation.dictionary.Instance["Type"];
            nComboType.IsEnabled = false;
            nUpDownLoop.Title = Translation.dictionary.Instance["Loop number"];
            ((UIElement)nUpDownLoop).IsEnabled = false;
            nUpDownElem.Title = Translation.dictionary.Instance["Element number"];
            ((UIElement)nUpDownElem).IsEnabled = false;
            nComboType.Items.Add(sTSR);
           
        }
        public PolonTSRPropControl(PolonTSR polonTSR, List<AppObject> appObjects) : this()
        {
            this.DataContext = polonTSR;
            this.polonTSR = polonTSR;
            this.appObjects = appObjects;
            OnSetType();
        }

       

        private void OnSetType()
        {
            // Any other IOType leaves the combo without a selection.
            if (polonTSR.IOType == PolonIOType._4001)
                nComboType.SelectItem(sTSR);

            // The detector section stays hidden for this element in every case.
            SPDet.Visibility = Visibility.Hidden;
        }

       
        public List<AppObject> NewDevices
        {
            get
            {
                // A duplicate shows a message and returns null, so the caller adds nothing. The
                // search does not skip the element itself, so the element must not already be in
                // appObjects.
                if (appObjects.Cast<AppObject>().Where(ob => ob is PolonTSR && ((PolonTSR)ob).ParentId == polonTSR.ParentId && ((PolonTSR)ob).Nb == polonTSR.Nb && ((PolonTSR)ob).LoopNb == polonTSR.LoopNb && ((PolonTSR)ob).IOType == polonTSR.IOType).Any())
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Terminal TSR-4001 already exists"], MessageBoxButton.OK);
                    return null;

                }               
                return new List<AppObject>() { polonTSR };
            }
        }

        private void nComboType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Maps the single display entry back to _4001 before the view is refreshed.
            if (nComboType.SelectedValue.ToString() == sTSR)
            {
                polonTSR.IOType = PolonIOType._4001;
            }
            OnSetType();
        }
    }
}
