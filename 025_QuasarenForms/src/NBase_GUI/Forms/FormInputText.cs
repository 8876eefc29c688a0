/*
 * Shows a modal single-line text prompt under a caption and returns an InputTextResult holding OK
 * with the typed text, or Cancel with an empty string. Instance lazily builds one shared window.
 * ShowForm fills the box and caption, blocks in ShowDialog, and returns the same result object on
 * every call, so a later call overwrites what an earlier caller received.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Quasaren.Forms.NBase_GUI.Forms
{
    public partial class FormInputText : Form
    {
        private static FormInputText singleton;
        /// <summary>
        /// Returned by ShowForm; Result is OK only when the Ok button closed the dialog.
        /// </summary>
        public class InputTextResult
        { 
            public string Text { get; set; }
            public DialogResult Result { get; set; }
        }
        private InputTextResult result = new InputTextResult();

        private FormInputText()
        {
            InitializeComponent();

            nButtonOk.BackColor = CalsavexPalette.BasePalette.DimGray;
            nButtonCancel.BackColor = CalsavexPalette.BasePalette.DimGray;
            BackColor = CalsavexPalette.BasePalette.Graphite;
            ForeColor = CalsavexPalette.BasePalette.Gainsboro;
        }

        private IContainer components = null;

        public static FormInputText Instance
        {
            get { if (singleton == null) singleton = new FormInputText(); return singleton; }
        }

        /// <summary>
        /// Builds a separate window, not the shared Instance; ShowForm overwrites both values set
        /// here.
        /// </summary>
        public FormInputText(string description, string text) : this()
        {
            nGroupBox1.Text = description;
            textBox1.Text = text;
        }

        private void nButtonOk_Click(object sender, EventArgs e)
        {
            result.Result = DialogResult.OK;
            result.Text = textBox1.Text;
            Close();
        }

        /// <summary>
        /// Runs on every showing and presets Cancel with empty text, so closing the window any way
        /// other than Ok yields Cancel and "", replacing the sourceText that ShowForm stored.
        /// </summary>
        private void FormEmailAddressInput_Shown(object sender, EventArgs e)
        {
            result.Result = DialogResult.Cancel;
            result.Text = "";
        }

        private void nButtonCancel_Click(object sender, EventArgs e)
        {
            result.Result = DialogResult.Cancel;
            result.Text = "";
            Close();
        }

        /// <summary>
        /// Shows FormInputText with specified inputText text in input box.
        /// </summary>
        /// <param name="sourceText">input text</param>
        /// <param name="title">form title</param>
        /// <returns>InputTextResult: Result - user action cancel or ok, Text - input text of result</returns>
        public InputTextResult ShowForm(string sourceText, string title)
        {
            result.Text = sourceText;
            textBox1.Text = sourceText;
            nGroupBox1.Text = title;
            ShowDialog();
            return result;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
