/*
 * Pairs a Hartmann device with a TreeViewItem node.
 */
using System.Windows.Controls;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client
{

    public class NodeClass
    {
        public Hartmann Device { get; set; }
        public TreeViewItem Node { get; set; }
    }
}
