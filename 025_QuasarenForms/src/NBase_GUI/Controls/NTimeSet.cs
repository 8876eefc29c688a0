/*
 * Shows an hours:minutes:seconds value as three clickable labels with up and down buttons.
 * Clicking a label makes it the active part, tracked in activeLabel, and highlights it. The
 * buttons then step that part by its interval through setValue, wrap it at the limits and raise
 * NTimeSetValueChanged. Leaving the control clears the highlight and the selection. Hour, Minute
 * and Second set the stored numbers and their labels directly.
 */
using System;
using System.Windows.Forms;

namespace Quasaren.Forms.NBase_GUI.Controls
{
    public class NTimeSet : UserControl
    {
        private System.Windows.Forms.Button button_up;
        private System.Windows.Forms.Button button_down;
        private System.Windows.Forms.Panel panel_updown;
        private System.Windows.Forms.Panel panel_values;
        private System.Windows.Forms.Label label_minutes;
        private System.Windows.Forms.Label label_colon;
        private System.Windows.Forms.Label label_hours;
        private System.Windows.Forms.Label label_seconds;
        private System.Windows.Forms.Label label_colon1;

        /// <summary>
        /// 0 means no part is selected, and 100, 200 and 300 select hours, minutes and seconds.
        /// setValue also reads this value to choose how to wrap below the lower limit.
        /// </summary>
        int activeLabel = 0;
        int hourDownLimit = 0;
        int hourUpLimit = 23;
        int hourInterval = 1;
        int minuteDownLimit = 0;
        int minuteUpLimit = 59;
        int minuteInterval = 1;
        int secondsDownLimit = 0;
        int secondsUpLimit = 59;
        int secondsInterval = 1;
        int hour = 0;
        int minute = 0;
        int second = 0;
        /// <summary>
        /// This is the width to restore when seconds are shown again, and it stays 0 until seconds
        /// are first hidden.
        /// </summary>
        int widthWithSeconds = 0;

        /// <summary>
        /// This is the step added or subtracted on the hours part by each button click.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        public int HourInterval
        {
            get { return hourInterval; }
            set
            {
                hourInterval = value;
            }
        }

        /// <summary>
        /// This is the step for minutes, and it also decides where minutes land when stepping down
        /// past zero.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        public int MinuteInterval
        {
            get { return minuteInterval; }
            set
            {
                minuteInterval = value;
            }
        }

        [System.ComponentModel.Browsable(true)]
        public int SecondsInterval
        {
            get { return secondsInterval; }
            set
            {
                secondsInterval = value;
            }
        }


        /// <summary>
        /// Hiding hours also hides the colon after them, and the buttons then default to minutes.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        public bool HoursVisible
        {
            get { return label_hours.Visible; }
            set {  label_hours.Visible = value;
                label_colon.Visible = value;
            }
            
        }
        [System.ComponentModel.Browsable(true)]
        public bool MinutesVisible
        {
            get { return label_minutes.Visible; }
            set
            {
                label_minutes.Visible = value;
            }
        }

        [System.ComponentModel.Browsable(true)]
        public bool SecondsVisible
        {
            get { return label_seconds.Visible; }
            set {
                label_seconds.Visible = value;
                // Hiding seconds shrinks the control to its minimum width, first remembering any
                // wider width, and showing them restores the larger of the current and remembered
                // widths. At 89 wide with a 75 minimum, hiding gives 75 and remembers 89, and
                // showing gives 89 again.
                if (!value)
                {
                    label_colon1.Visible = false;
                    if (this.Width > this.MinimumSize.Width)
                        widthWithSeconds = this.Width;
                    this.Width = this.MinimumSize.Width;
                }
                else
                {
                    label_colon1.Visible = true;
                    this.Width = Math.Max(this.Width, widthWithSeconds);
                }
                    
            }
        }


        /// <summary>
        /// These setters store the number as given, with no clamping to the limits, and show it
        /// with a leading zero below 10.
        /// </summary>
        public int Hour { get { return hour;} set { hour=value; showValue(ref label_hours, hour); } }
        public int Minute { get { return minute; } set { minute = value; showValue(ref label_minutes, minute); } }
        public int Second { get { return second; } set { second = value; showValue(ref label_seconds, second); } }



        public NTimeSet()
        {
            InitializeComponent();
        }

        public delegate void NTimeSetEventHandler(object sender, NTimeSetEventArgs e);
        public event NTimeSetEventHandler NTimeSetValueChanged;
        /// <summary>
        /// The flag tells listeners the direction: the up button passes true and the down button
        /// passes false.
        /// </summary>
        public void onNTimeSetValueChanged(bool value)
        {
            if (NTimeSetValueChanged != null)
                NTimeSetValueChanged(this, (new NTimeSetEventArgs(value)));
        }

        private void button_up_Click(object sender, EventArgs e)
        {
            // With nothing selected, the first click selects hours, or minutes when hours are
            // hidden, and highlights it before stepping. The two checks exclude each other, so
            // only one of them applies.
            if (activeLabel == 0)
            {
                if (label_hours.Visible)
                {
                    activeLabel = 100;
                    labelBackground(ref label_hours, ref label_minutes, ref label_seconds);
                }
                if (!label_hours.Visible)
                {
                    activeLabel = 200;
                    labelBackground(ref label_minutes, ref label_hours, ref label_seconds);

                }
            }

            switch (activeLabel)
            {
                case 100:
                    setValue(ref label_hours, hourInterval, ref hour, hourDownLimit, hourUpLimit, true);
                    break;
                case 200:
                    setValue(ref label_minutes, minuteInterval, ref minute, minuteDownLimit, minuteUpLimit, true);
                    break;
                case 300:
                    setValue(ref label_seconds, secondsInterval, ref second, secondsDownLimit, secondsUpLimit, true);
                    break;
            }
            // The event is raised after every click, once the step is done.
            onNTimeSetValueChanged(true);
        }

        private void button_down_Click(object sender, EventArgs e)
        {
            if (activeLabel == 0)
            {
                if (label_hours.Visible)
                {
                    activeLabel = 100;
                    labelBackground(ref label_hours, ref label_minutes, ref label_seconds);
                }
                if (!label_hours.Visible)
                {
                    activeLabel = 200;
                    labelBackground(ref label_minutes, ref label_hours, ref label_seconds);

                }
            }


            // The literal limits here match the default limit fields that the up button uses.
            switch (activeLabel)
            {
                case 100:
                    setValue(ref label_hours, hourInterval, ref hour, 0, 23, false);
                    break;
                case 200:
                    setValue(ref label_minutes, minuteInterval, ref minute, 0, 59, false);
                    break;
                case 300:
                    setValue(ref label_seconds, secondsInterval, ref second, 0, 59, false);
                    break;
            }
            onNTimeSetValueChanged(false);

        }



        /// <summary>
        /// Steps value in place by interval, wraps it into range and writes it to label, with a
        /// leading zero below 10. Any exception shows 00 instead.
        /// </summary>
        private void setValue(ref Label label, int interval, ref int value, int downLimit, int upLimit, bool up)
        {
            try
            {
                if (up)
                    value += interval;
                else
                    value -= interval;
                // Overflow restarts at 0, not at downLimit: minute 55 plus 5 gives 60, which
                // becomes 0.
                if (value > upLimit)
                    value = 0;
                // Underflow depends on the active part. Hours and seconds go to upLimit, so hour 0
                // minus 1 gives 23, while minutes go to the last step below 60, so minute 0 minus
                // 5 gives 55.
                if (value < downLimit)
                {
                    switch (activeLabel)
                    {
                        case 100://HOURS
                            {
                                value = upLimit;
                            }
                            break;
                        case 200://MINUTES
                            {
                                value = (upLimit + 1) - MinuteInterval;
                            }
                            break;
                        case 300://SECONDS
                            {
                                value = upLimit;
                            }
                            break;
                    }
                }
                if (value >= 10)
                    label.Text = (value).ToString();
                else
                    label.Text = "0" + (value).ToString();
            }
            catch
            {

                label.Text = "00";
            }
        }

        /// <summary>
        /// This uses the same two-digit formatting as setValue but does no wrapping, and Refresh
        /// repaints the label at once.
        /// </summary>
        private void showValue(ref Label label, int value)
        {
            if (value >= 10)
                label.Text = (value).ToString();
            else
                label.Text = "0" + (value).ToString();

            label.Refresh();
        }

        private void label_hours_Click(object sender, EventArgs e)
        {
            activeLabel = 100;
            labelBackground(ref label_hours, ref label_minutes, ref label_seconds);
        }

        private void label_minutes_Click(object sender, EventArgs e)
        {
            activeLabel = 200;
            labelBackground(ref label_minutes, ref label_hours, ref label_seconds);
        }

        private void label_seconds_Click(object sender, EventArgs e)
        {
            activeLabel = 300;
            labelBackground(ref label_seconds, ref label_minutes, ref label_hours);
        }

        /// <summary>
        /// Marks one part as selected with the selection colors and resets the other two to black
        /// on white. Callers pass the selected label first.
        /// </summary>
        private void labelBackground(ref Label active, ref Label inactive1, ref Label inactive2)
        {
            active.BackColor = System.Drawing.Color.FromArgb(10, 36, 106);
            active.ForeColor = System.Drawing.Color.White;

            inactive1.BackColor = System.Drawing.Color.White;
            inactive1.ForeColor = System.Drawing.Color.Black;

            inactive2.BackColor = System.Drawing.Color.White;
            inactive2.ForeColor = System.Drawing.Color.Black;
        }

        /// <summary>
        /// The label texts are joined even for hidden parts, giving for example 09:05:00.
        /// </summary>
        public override string ToString()
        {
            return label_hours.Text + ":" + label_minutes.Text + ":" + label_seconds.Text;
        }

        /// <summary>
        /// Only the background colors are reset here, and the text colors and the selection stay
        /// until Leave.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            label_hours.BackColor = System.Drawing.Color.White;
            label_minutes.BackColor = System.Drawing.Color.White;
            label_seconds.BackColor = System.Drawing.Color.White;
        }

        private void NTimeSet_Leave(object sender, EventArgs e)
        {
            label_hours.BackColor = System.Drawing.Color.White;
            label_hours.ForeColor = System.Drawing.Color.Black;

            label_minutes.BackColor = System.Drawing.Color.White;
            label_minutes.ForeColor = System.Drawing.Color.Black;

            label_seconds.BackColor = System.Drawing.Color.White;
            label_seconds.ForeColor = System.Drawing.Color.Black;
            // Clearing the selection makes the next button click pick the default part again.
            activeLabel = 0;
        }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The designer container is disposed only when disposing is true and the container exists,
        /// and then the base class releases the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NTimeSet));
            this.button_up = new System.Windows.Forms.Button();
            this.button_down = new System.Windows.Forms.Button();
            this.panel_updown = new System.Windows.Forms.Panel();
            this.panel_values = new System.Windows.Forms.Panel();
            this.label_seconds = new System.Windows.Forms.Label();
            this.label_colon1 = new System.Windows.Forms.Label();
            this.label_minutes = new System.Windows.Forms.Label();
            this.label_colon = new System.Windows.Forms.Label();
            this.label_hours = new System.Windows.Forms.Label();
            this.panel_updown.SuspendLayout();
            this.panel_values.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_up
            // 
            this.button_up.BackColor = System.Drawing.SystemColors.Control;
            this.button_up.Dock = System.Windows.Forms.DockStyle.Top;
            this.button_up.FlatAppearance.BorderSize = 0;
            this.button_up.Image = ((System.Drawing.Image)(resources.GetObject("button_up.Image")));
            this.button_up.Location = new System.Drawing.Point(0, 0);
            this.button_up.Name = "button_up";
            this.button_up.Size = new System.Drawing.Size(16, 10);
            this.button_up.TabIndex = 5;
            this.button_up.UseVisualStyleBackColor = false;
            this.button_up.Click += new System.EventHandler(this.button_up_Click);
            // 
            // button_down
            // 
            this.button_down.BackColor = System.Drawing.SystemColors.Control;
            this.button_down.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.button_down.FlatAppearance.BorderSize = 0;
            this.button_down.Image = ((System.Drawing.Image)(resources.GetObject("button_down.Image")));
            this.button_down.Location = new System.Drawing.Point(0, 12);
            this.button_down.Name = "button_down";
            this.button_down.Size = new System.Drawing.Size(16, 10);
            this.button_down.TabIndex = 6;
            this.button_down.UseVisualStyleBackColor = false;
            this.button_down.Click += new System.EventHandler(this.button_down_Click);
            // 
            // panel_updown
            // 
            this.panel_updown.Controls.Add(this.button_down);
            this.panel_updown.Controls.Add(this.button_up);
            this.panel_updown.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel_updown.Location = new System.Drawing.Point(73, 0);
            this.panel_updown.Name = "panel_updown";
            this.panel_updown.Size = new System.Drawing.Size(16, 22);
            this.panel_updown.TabIndex = 7;
            // 
            // panel_values
            // 
            this.panel_values.BackColor = System.Drawing.Color.White;
            this.panel_values.Controls.Add(this.label_seconds);
            this.panel_values.Controls.Add(this.label_colon1);
            this.panel_values.Controls.Add(this.label_minutes);
            this.panel_values.Controls.Add(this.label_colon);
            this.panel_values.Controls.Add(this.label_hours);
            this.panel_values.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_values.Location = new System.Drawing.Point(0, 0);
            this.panel_values.Name = "panel_values";
            this.panel_values.Size = new System.Drawing.Size(73, 22);
            this.panel_values.TabIndex = 8;
            // 
            // label_seconds
            // 
            this.label_seconds.Dock = System.Windows.Forms.DockStyle.Left;
            this.label_seconds.Location = new System.Drawing.Point(54, 0);
            this.label_seconds.Margin = new System.Windows.Forms.Padding(0);
            this.label_seconds.MinimumSize = new System.Drawing.Size(19, 19);
            this.label_seconds.Name = "label_seconds";
            this.label_seconds.Size = new System.Drawing.Size(19, 22);
            this.label_seconds.TabIndex = 9;
            this.label_seconds.Text = "00";
            this.label_seconds.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.label_seconds.Click += new System.EventHandler(this.label_seconds_Click);
            // 
            // label_colon1
            // 
            this.label_colon1.Dock = System.Windows.Forms.DockStyle.Left;
            this.label_colon1.Location = new System.Drawing.Point(46, 0);
            this.label_colon1.MinimumSize = new System.Drawing.Size(8, 19);
            this.label_colon1.Name = "label_colon1";
            this.label_colon1.Size = new System.Drawing.Size(8, 22);
            this.label_colon1.TabIndex = 8;
            this.label_colon1.Text = ":";
            this.label_colon1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label_minutes
            // 
            this.label_minutes.Dock = System.Windows.Forms.DockStyle.Left;
            this.label_minutes.Location = new System.Drawing.Point(27, 0);
            this.label_minutes.Margin = new System.Windows.Forms.Padding(0);
            this.label_minutes.MinimumSize = new System.Drawing.Size(19, 19);
            this.label_minutes.Name = "label_minutes";
            this.label_minutes.Size = new System.Drawing.Size(19, 22);
            this.label_minutes.TabIndex = 7;
            this.label_minutes.Text = "00";
            this.label_minutes.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.label_minutes.Click += new System.EventHandler(this.label_minutes_Click);
            // 
            // label_colon
            // 
            this.label_colon.Dock = System.Windows.Forms.DockStyle.Left;
            this.label_colon.Location = new System.Drawing.Point(19, 0);
            this.label_colon.MinimumSize = new System.Drawing.Size(8, 19);
            this.label_colon.Name = "label_colon";
            this.label_colon.Size = new System.Drawing.Size(8, 22);
            this.label_colon.TabIndex = 6;
            this.label_colon.Text = ":";
            this.label_colon.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label_hours
            // 
            this.label_hours.Dock = System.Windows.Forms.DockStyle.Left;
            this.label_hours.Location = new System.Drawing.Point(0, 0);
            this.label_hours.Margin = new System.Windows.Forms.Padding(0);
            this.label_hours.MinimumSize = new System.Drawing.Size(19, 19);
            this.label_hours.Name = "label_hours";
            this.label_hours.Size = new System.Drawing.Size(19, 22);
            this.label_hours.TabIndex = 5;
            this.label_hours.Text = "00";
            this.label_hours.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.label_hours.Click += new System.EventHandler(this.label_hours_Click);
            // 
            // NTimeSet
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Controls.Add(this.panel_values);
            this.Controls.Add(this.panel_updown);
            this.DoubleBuffered = true;
            this.MinimumSize = new System.Drawing.Size(75, 22);
            this.Name = "NTimeSet";
            this.Size = new System.Drawing.Size(89, 22);
            this.Leave += new System.EventHandler(this.NTimeSet_Leave);
            this.panel_updown.ResumeLayout(false);
            this.panel_values.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
