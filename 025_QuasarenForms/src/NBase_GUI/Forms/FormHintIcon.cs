/*
 * A hint window that draws status icons for panic, alarm, motion and thermal flags in a row at its
 * bottom-left, and widens itself for each flag set. When any flag is set, the text switches to
 * right alignment. The flag setters do not repaint, so a change appears on the next paint, while
 * DisableAllIcons repaints at once.
 */
using Quasaren.Forms.NBase_GUI.Properties;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Quasaren.Forms.NBase_GUI.Forms
{
    public class FormHintIcon : FormHint
    {
        private bool isPanic = false;
        private bool isMotionDetection = false;
        private bool isThermalDetected = false;
        private bool isAnalyticDetected = false;
        private bool isAlarmDetection = false;

        public FormHintIcon()
        {
            // Replaces the base form's 10×10 minimum, keeping the width at 100 or more.
            MinimumSize = new Size(100, 0);
        }

        public bool IsMotionDetection
        {
            get { return isMotionDetection; }
            set
            {
                isMotionDetection = value;
            }
        }

        public bool IsThermalDetected
        {
            get { return isThermalDetected; }
            set
            {
                isThermalDetected = value;
            }
        }

        public bool IsAnalyticDetected
        {
            get { return isAnalyticDetected; }
            set
            {
                isAnalyticDetected = value;
            }
        }


        public bool IsAlarmDetection
        {
            get { return isAlarmDetection; }
            set
            {
                isAlarmDetection = value;
            }
        }

        public bool IsPanic
        {
            get { return isPanic; }
            set
            {
                isPanic = value;
            }
        }

        /// <summary>
        /// Clears the motion, alarm and panic flags only; the thermal and analytic flags keep their
        /// values.
        /// </summary>
        public void DisableAllIcons()
        {
            isMotionDetection = false;
            isAlarmDetection = false;
            isPanic = false;
            Invalidate();
        }

        public override void Show()
        {
            base.Show();
        }

        /// <summary>
        /// Icons start 4 px from the left and 25 px above the bottom edge, each one 20 px right of
        /// the previous, in the order below.
        /// </summary>
        protected override void DrawExtensions(PaintEventArgs e)
        {
            int posX = 4;
            int posY = Height - 25;

            if (isPanic)
            {
                e.Graphics.DrawImage(Resources.panic, posX, posY);
                posX += 20;
            }

            if (isAlarmDetection)
            {

                e.Graphics.DrawImage(Resources.czujka_normal, posX, posY);
                posX += 20;
            }

            if (isMotionDetection)
            {
                e.Graphics.DrawImage(Resources.md_normal, posX, posY);
                posX += 20;
            }

            if (IsThermalDetected)
            {
                e.Graphics.DrawImage(Resources.analyticsDetected, posX, posY);
                posX += 20;
            }


        }


        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // FormHintIcon
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            ClientSize = new Size(200, 87);
            Location = new Point(0, 0);
            MinimumSize = new Size(100, 0);
            this.Name = "FormHintIcon";
            Opacity = 0.01;
            this.ResumeLayout(false);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
        }

        /// <summary>
        /// Text width plus 8, then 18 px (16 icon + 2 gap) per flag set and 2 more if any flag is
        /// set: a 100 px text with panic and motion gives 108 + 36 + 2 = 146, right-aligned.
        /// </summary>
        protected override void UpdateSize(SizeF textSize)
        {
            int wdth = (int)(textSize.Width + 8);
            int imgSize = 16;
            int offset = 2;
            int widthWithoutIcons = wdth;

            if (IsAlarmDetection) wdth += imgSize + offset;
            if (IsPanic) wdth += imgSize + offset;
            if (IsMotionDetection) wdth += imgSize + offset;
            if (IsThermalDetected) wdth += imgSize + offset;
            if (IsAnalyticDetected) wdth += imgSize + offset;

            if (wdth != widthWithoutIcons)
            {
                sf.Alignment = StringAlignment.Far;
                wdth += offset;
            }
            else
                sf.Alignment = StringAlignment.Center;


            Width = wdth;
        }


    }
}
