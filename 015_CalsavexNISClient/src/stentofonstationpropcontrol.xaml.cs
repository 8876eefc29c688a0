/*
 * Panel for a Stentofon station. It sets localized titles on the directory-number and
 * physical-number fields and uses the passed station as DataContext for the XAML's bindings.
 */
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for stentofonstationpropcontrol.xaml
    /// </summary>
    public partial class StentofonStationPropControl : UserControl
    {
        public StentofonStationPropControl(Calsavex.NIS.Common.StentofonStation stentofonNode)
        {
            InitializeComponent();
            #region Locale
            nUpDownDirectoryNb.Title = Translation.dictionary.Instance["DirectoryNumber"];
            nUpDownPhysicalNb.Title = Translation.dictionary.Instance["PhysicalNumber"];
            #endregion

            this.DataContext = stentofonNode;
        }
    }
}
