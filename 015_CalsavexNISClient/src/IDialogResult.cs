/*
 * Contract exposing a read-write Windows Forms DialogResult property.
 */
using System.Windows.Forms;

namespace Calsavex.NIS.Client
{
    public interface IDialogResult
    {
        DialogResult DialogResult { get; set; }
    }
}
