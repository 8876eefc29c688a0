/*
 * Carries the current tab and the tab about to be selected to a tab-change handler; a handler sets
 * Cancel to true to ask that the switch not go ahead.
 */
using System;
using System.Windows.Forms;
namespace Quasaren.Forms.NBase_GUI.Controls
{
    public class TabPageChangeEventArgs : EventArgs
    {
        private TabPage _Selected = null;
        private TabPage _PreSelected = null;

        public bool Cancel = false;


        public TabPage CurrentTab
        {
            get { return _Selected; }
        }
        public TabPage NextTab
        {
            get { return _PreSelected; }
        }

        public TabPageChangeEventArgs(TabPage CurrentTab, TabPage NextTab)
        {
            _Selected = CurrentTab;
            _PreSelected = NextTab;
        }
    }
}
