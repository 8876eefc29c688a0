using System;
using System.Drawing;
using System.Windows.Forms;

namespace Quasaren.Forms.NBase_GUI.Controls
{
    /// <summary>
    /// Yes, No and Cancel buttons, right-aligned in that order; each raises its own click event
    /// with this control as sender.
    /// </summary>
    public class YesNoCancel : UserControl
    {
        private readonly CtrlNPicture btnYes = new CtrlNPicture { Name = "btnYes", Text = "Yes", Width = 70 };
        private readonly CtrlNPicture btnNo = new CtrlNPicture { Name = "btnNo", Text = "No", Width = 70 };
        private readonly CtrlNPicture btnCancel = new CtrlNPicture { Name = "btnCancel", Text = "Cancel", Width = 70 };
        private bool yesVisible = true, noVisible = true, cancelVisible = true, showLineOnTheTop = true;

        public event EventHandler YesClick;
        public event EventHandler NoClick;
        public event EventHandler CancelClick;

        public YesNoCancel()
        {
            FlowLayoutPanel panel = new FlowLayoutPanel
            {
                Dock = DockStyle.Fill,
                FlowDirection = FlowDirection.RightToLeft,
                BackColor = Color.Transparent,
                WrapContents = false
            };
            panel.Controls.AddRange(new Control[] { btnCancel, btnNo, btnYes });
            Controls.Add(panel);
            btnYes.Click += (s, e) => YesClick?.Invoke(this, e);
            btnNo.Click += (s, e) => NoClick?.Invoke(this, e);
            btnCancel.Click += (s, e) => CancelClick?.Invoke(this, e);
        }

        public string YesText { get => btnYes.Text; set => btnYes.Text = value; }

        public bool YesVisible { get => yesVisible; set => btnYes.Visible = yesVisible = value; }
        public bool NoVisible { get => noVisible; set => btnNo.Visible = noVisible = value; }
        public bool CancelVisible { get => cancelVisible; set => btnCancel.Visible = cancelVisible = value; }

        public CtrlNPicture.ctrlState YesStatus { get => btnYes.Status; set => btnYes.Status = value; }
        public CtrlNPicture.ctrlState NoStatus { get => btnNo.Status; set => btnNo.Status = value; }
        public CtrlNPicture.ctrlState CancelStatus { get => btnCancel.Status; set => btnCancel.Status = value; }

        /// <summary>
        /// Draws a separator line along the top edge.
        /// </summary>
        public bool ShowLineOnTheTop
        {
            get => showLineOnTheTop;
            set { showLineOnTheTop = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (showLineOnTheTop)
                using (Pen pen = new Pen(CalsavexPalette.BasePalette.Gray1))
                    e.Graphics.DrawLine(pen, 0, 0, Width, 0);
        }
    }
}
