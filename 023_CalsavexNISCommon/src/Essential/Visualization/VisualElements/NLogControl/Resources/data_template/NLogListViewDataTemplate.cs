/*
 * Declares a ResourceDictionary subclass that adds no members.
 */
using System.Windows;

namespace Calsavex.NIS.Common.Essential.Visualization.VisualElements.NLogControl.Resources.data_template
{
    class NLogListViewDataTemplate : ResourceDictionary
    {

    }
}
