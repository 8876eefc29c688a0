/*
 * Combo box that blocks typed text. When the drop-down style is not Simple, every key other than
 * Return, Tab, Shift, Up, Down or Escape is swallowed, so the user can only move through the list
 * and leave the control. The text and selection overrides only pass through to the base class.
 */
using System;
using System.Windows.Forms;
using Quasaren.Forms.NBase_GUI.Enum;

namespace Quasaren.Forms.NBase_GUI.Controls
{
    public class NComboBox : ComboBox
    {
        public NComboBox() : base()
        {
        }

        protected override void OnTextUpdate(EventArgs e)
        {
            base.OnTextUpdate(e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
        }

        protected override void OnSelectedItemChanged(EventArgs e)
        {
            base.OnSelectedItemChanged(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (this.DropDownStyle != ComboBoxStyle.Simple)
                if ((e.KeyCode != Keys.Return)
                    && (e.KeyCode != Keys.Tab)
                    && (e.KeyCode != Keys.Shift)
                    && (e.KeyCode != Keys.Up)
                    && (e.KeyCode != Keys.Down)
                    && (e.KeyCode != Keys.Escape))
                {
                    // SuppressKeyPress also stops the KeyPress event, so no character reaches the
                    // edit part. Returning early skips base.OnKeyDown, so KeyDown subscribers are
                    // not told about these keys.
                    e.SuppressKeyPress = true;
                    return;
                }
            base.OnKeyDown(e);
        }
    }
}
