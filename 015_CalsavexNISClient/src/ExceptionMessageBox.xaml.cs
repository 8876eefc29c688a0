/*
 * Window that shows an exception's full ToString text, which holds type, message and stack trace,
 * in textBox1.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for ExceptionMessageBox.xaml
    /// </summary>
    public partial class ExceptionMessageBox : Window
    {
        public ExceptionMessageBox(Exception ex)
        {
            InitializeComponent();
            textBox1.Text = ex.ToString();
        }
    }
}
