/*
 * Edits the start and stop strings of a StartStopSeparatorPackageBuilder in two text boxes. The
 * boxes first show the values of a new builder. A passed builder of that type replaces it and
 * refills the boxes, and GetSeparatorObject copies the box texts back onto the held builder and
 * returns it.
 */
using Calsavex.NIS.Common.Essential.Integrations.DataReader.TextReader;
using System.Windows.Controls;
using System.Windows;
using Calsavex.NIS.Common.Essential.Integrations.DataReader.Communication;

namespace Calsavex.NIS.Client.Devices.TextReader
{
    /// <summary>
    /// Interaction logic for StartStopSeparatorPackageBuilderCtrl.xaml
    /// </summary>
    public partial class StartStopSeparatorPackageBuilderCtrl : UserControl, IPackageBuilder
    {
        StartStopSeparatorPackageBuilder _object = new StartStopSeparatorPackageBuilder();
        public StartStopSeparatorPackageBuilderCtrl()
        {
            InitializeComponent();
            SetControls();
        }

        public StartStopSeparatorPackageBuilderCtrl(PackageBuilderBase obj)
            : this()
        {
            // A builder of any other type is ignored, leaving the new default builder in place.
            if(obj is StartStopSeparatorPackageBuilder)
            {
                _object = obj as StartStopSeparatorPackageBuilder;
                SetControls();
            }
        }

        private void SetControls()
        {
            nTextBoxStringStart.Value = _object.Start;
            nTextBoxStringStop.Value = _object.Stop;
        }

        public PackageBuilderBase GetSeparatorObject()
        {
            // Writes into the same instance that was passed in, so the caller's builder is changed
            // in place.
            _object.Start = nTextBoxStringStart.Value;
            _object.Stop = nTextBoxStringStop.Value;
            return _object;
        }
    }
}
