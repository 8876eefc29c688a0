/*
 * Edits the separator string of a TextSeparatorPackageBuilder in one text box. The box shows a new
 * builder's separator unless a builder of this type is passed in. GetSeparatorObject writes the
 * box text back onto the held builder and returns it.
 */
using Calsavex.NIS.Common.Essential.Integrations.DataReader.TextReader;
using System.Windows.Controls;
using System.Windows;
using Calsavex.NIS.Common.Essential.Integrations.DataReader.Communication;

namespace Calsavex.NIS.Client.Devices.TextReader
{
    /// <summary>
    /// Interaction logic for TextSeparatorPackageBuilderCtrl.xaml
    /// </summary>
    public partial class TextSeparatorPackageBuilderCtrl : UserControl, IPackageBuilder
    {
        TextSeparatorPackageBuilder _object = new TextSeparatorPackageBuilder();
        public TextSeparatorPackageBuilderCtrl()
        {
            InitializeComponent();
            nTextBoxStringSeparator.Value = _object.Separator;
        }

        public TextSeparatorPackageBuilderCtrl(PackageBuilderBase obj)
            : this()
        {
            // A builder of another type leaves the default builder, and its separator stays in the
            // box.
            if(obj is TextSeparatorPackageBuilder)
            {
                _object = obj as TextSeparatorPackageBuilder;
                nTextBoxStringSeparator.Value = _object.Separator;
            }
        }

        public PackageBuilderBase GetSeparatorObject()
        {
            // Changes the held builder in place, so a builder given to the constructor is modified
            // rather than copied.
            _object.Separator = nTextBoxStringSeparator.Value;
            return _object;
        }
    }
}
