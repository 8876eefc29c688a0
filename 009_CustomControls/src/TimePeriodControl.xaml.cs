/*
 * Edits a time span through three child numeric controls for hours, minutes and seconds, whose
 * titles come from the translation dictionary at construction.
 */
using System.Windows;
using System.Windows.Controls;

namespace CustomControls
{
    /// <summary>
    /// Логика взаимодействия для TimePeriodControl.xaml
    /// </summary>
    public partial class TimePeriodControl : UserControl
    {
        /// <summary>
        /// Reading casts the child's double Value to int, truncating toward zero, so 2.9 reads as
        /// 2.
        /// </summary>
        public int Hours { get => (int)Hours_control.Value; set => Hours_control.Value = value; }
        public int Minute { get => (int)Minute_control.Value; set => Minute_control.Value = value; }
        public int Seconds { get => (int)Seconds_control.Value; set => Seconds_control.Value = value; }

        public TimePeriodControl()
        {
            InitializeComponent();

            Hours_control.textBlock_Title.Content = Translation.dictionary.Instance["HH"];
            Minute_control.textBlock_Title.Content = Translation.dictionary.Instance["MM"];
            Seconds_control.textBlock_Title.Content = Translation.dictionary.Instance["SS"];
        }
    }
}
