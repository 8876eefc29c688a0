/*
 * Places a CheckBox in a ToolStrip or StatusStrip by hosting it inside a transparent
 * FlowLayoutPanel. Text and Checked read and write the inner check box directly, and its
 * CheckedChanged is raised again from this item.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Quasaren.Forms.NBase_GUI.Controls.Menu
{
    [ToolboxItem(true)]
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip |
                                       ToolStripItemDesignerAvailability.StatusStrip)]
    public class ToolStripCheckBox : ToolStripControlHost
    {
        private CheckBox checkBox = new CheckBox();
        private FlowLayoutPanel controlPanel;

        public ToolStripCheckBox() : base(new FlowLayoutPanel())
        {
            // Control returns the panel handed to the base constructor, so the cast matches it.
            controlPanel = (FlowLayoutPanel)Control;
            controlPanel.BackColor = System.Drawing.Color.Transparent;
            checkBox.CheckedChanged += checkBox_CheckedChanged;
            controlPanel.Controls.Add(checkBox);
        }

        public event EventHandler CheckedChanged;

        private void checkBox_CheckedChanged(object sender, EventArgs e)
        {
            // The sender becomes this host rather than the inner CheckBox; with no subscribers,
            // nothing is raised.
            if (CheckedChanged != null) CheckedChanged(this, e);
        }

        public override string Text
        {
            get { return checkBox.Text; }
            set { checkBox.Text = value; }
        }

        public bool Checked
        {
            get { return checkBox.Checked; }
            set { checkBox.Checked = value; }
        }

        protected override void OnSubscribeControlEvents(Control control)
        {
            base.OnSubscribeControlEvents(control);
        }

        protected override void OnUnsubscribeControlEvents(Control control)
        {
            base.OnUnsubscribeControlEvents(control);
        }
    }
}
