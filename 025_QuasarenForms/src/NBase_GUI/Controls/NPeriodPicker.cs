/*
 * User control with two date-time pickers that bound a period, and a label that shows its length.
 * Initialize sets both values and confines each picker to the given range. Every value change on
 * either picker recomputes To minus From and writes it to the label as days plus hh:mm:ss.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Quasaren.Forms.NBase_GUI.Enum;

namespace Quasaren.Forms.NBase_GUI.Controls
{
    public class NPeriodPicker : NBaseControl
    {
        private DateTimePicker dpDataFrom;
        private Label label_from;
        private DateTimePicker dpDataTo;
        private Label label_to;
        private Label lbText;
        private System.ComponentModel.IContainer components = null;

        public NPeriodPicker()
        {
            InitializeComponent();
        }

        public void Initialize(DateTime DateFrom, DateTime DateTo)
        {
            // The bounds are first widened to the full DateTimePicker range. Otherwise, assigning
            // the new values could fall outside a range left by an earlier call, which would
            // throw.
            dpDataFrom.MinDate = DateTimePicker.MinimumDateTime;
            dpDataFrom.MaxDate = DateTimePicker.MaximumDateTime;
            dpDataTo.MinDate = DateTimePicker.MinimumDateTime;
            dpDataTo.MaxDate = DateTimePicker.MaximumDateTime;

            dpDataFrom.Value = DateFrom;
            dpDataTo.Value = DateTo;

            // Both pickers get the same bounds, so each can move anywhere within the range.
            // DateFrom must not be later than DateTo, or the minimum would exceed the maximum.
            dpDataFrom.MinDate = DateFrom;
            dpDataFrom.MaxDate = DateTo;

            dpDataTo.MinDate = DateFrom;
            dpDataTo.MaxDate = DateTo;
        }

        public DateTime DateFrom
        {
            get
            {
                return dpDataFrom.Value;
            }
        }

        public DateTime DateTo
        {
            get
            {
                return dpDataTo.Value;
            }
        }

        private TimeSpan Period
        {
            get
            {
                return dpDataTo.Value - dpDataFrom.Value;
            }
        }

        private void RefreshPeriod()
        {
            TimeSpan ts = Period;
            // A span of 2 days, 1 hour, 48 minutes and 32 seconds shows as "2 dni  01:48:32".
            // Hours, Minutes and Seconds are the parts left after whole days.
            lbText.Text = ts.Days.ToString() + " dni  " + ts.Hours.ToString("00") + ":" + ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");
        }

        private void dpDataFrom_ValueChanged(object sender, EventArgs e)
        {
            RefreshPeriod();
        }

        private void dpDataTo_ValueChanged(object sender, EventArgs e)
        {
            RefreshPeriod();
        }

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
            this.dpDataFrom = new System.Windows.Forms.DateTimePicker();
            this.label_from = new System.Windows.Forms.Label();
            this.dpDataTo = new System.Windows.Forms.DateTimePicker();
            this.label_to = new System.Windows.Forms.Label();
            this.lbText = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // dpDataFrom
            // 
            this.dpDataFrom.CustomFormat = "yyyy-MM-dd   HH-mm-ss";
            this.dpDataFrom.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dpDataFrom.Location = new System.Drawing.Point(103, 10);
            this.dpDataFrom.Name = "dpDataFrom";
            this.dpDataFrom.Size = new System.Drawing.Size(159, 21);
            this.dpDataFrom.TabIndex = 13;
            this.dpDataFrom.Value = new System.DateTime(2009, 12, 7, 12, 11, 28, 0);
            this.dpDataFrom.ValueChanged += new System.EventHandler(this.dpDataFrom_ValueChanged);
            // 
            // label_from
            // 
            this.label_from.Location = new System.Drawing.Point(12, 10);
            this.label_from.Name = "label_from";
            this.label_from.Size = new System.Drawing.Size(85, 20);
            this.label_from.TabIndex = 14;
            this.label_from.Text = "From:";
            this.label_from.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // dpDataTo
            // 
            this.dpDataTo.CustomFormat = "yyyy-MM-dd   HH-mm-ss";
            this.dpDataTo.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dpDataTo.Location = new System.Drawing.Point(103, 36);
            this.dpDataTo.Name = "dpDataTo";
            this.dpDataTo.Size = new System.Drawing.Size(159, 21);
            this.dpDataTo.TabIndex = 15;
            this.dpDataTo.ValueChanged += new System.EventHandler(this.dpDataTo_ValueChanged);
            // 
            // label_to
            // 
            this.label_to.Location = new System.Drawing.Point(12, 36);
            this.label_to.Name = "label_to";
            this.label_to.Size = new System.Drawing.Size(85, 20);
            this.label_to.TabIndex = 16;
            this.label_to.Text = "To:";
            this.label_to.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lbText
            // 
            this.lbText.Location = new System.Drawing.Point(9, 79);
            this.lbText.Name = "lbText";
            this.lbText.Size = new System.Drawing.Size(88, 21);
            this.lbText.TabIndex = 17;
            this.lbText.Text = "Select count:";
            this.lbText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // NPeriodPicker
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lbText);
            this.Controls.Add(this.dpDataFrom);
            this.Controls.Add(this.label_from);
            this.Controls.Add(this.dpDataTo);
            this.Controls.Add(this.label_to);
            this.Name = "NPeriodPicker";
            this.Size = new System.Drawing.Size(303, 150);
            this.ResumeLayout(false);

        }
    }
}
