/*
 * Displays a Polon 6000 conventional line's properties as read-only, translated text boxes. The
 * main constructor binds each box one-way to a text property of the line. The zone box is bound
 * and shown only when ZoneNb is above zero. The pre-reset time box is bound and shown only when
 * IsPrereset is true. Every box except Name is disabled, and NewDevices always throws, so the
 * control only displays the line.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Client.Controls;
using System.Windows.Data;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Логика взаимодействия для Polon6000ConventionalLinePropControl.xaml
    /// </summary>
    public partial class Polon6000ConventionalLinePropControl : UserControl, INewDevice
    {
        private Polon6000ConventionalLine polonLine;
        private List<AppObject> appObjects;

        public Polon6000ConventionalLinePropControl()
        {
            InitializeComponent();

            nTextBoxActive.Title = Translation.dictionary.Instance["IsConventionalLineActive"];
            nTextBoxActive.IsEnabled = false;

            nTextBoxLineNumber.Title = Translation.dictionary.Instance["Loop number"];
            nTextBoxLineNumber.IsEnabled = false;

            nTextBoxName.Title = Translation.dictionary.Instance["Name"];

            nTextBoxPreresetTime.Title = Translation.dictionary.Instance["ConventionalLinePreresetTime"];
            nTextBoxPreresetTime.IsEnabled = false;

            nTextBoxPreresetActive.Title = Translation.dictionary.Instance["ConventionalLinePrereset"];
            nTextBoxPreresetActive.IsEnabled = false;

            nTextBoxZone.Title = Translation.dictionary.Instance["Zone number"];
            nTextBoxZone.IsEnabled = false;
        }

        /// <summary>
        /// One-way binding with polonLine as explicit Source; it must be called after polonLine is
        /// assigned, which the constructor does first.
        /// </summary>
        public void SetBindingProperty(UserControl control, string property, DependencyProperty dp)
        {
            var b = new Binding();
            b.Path = new PropertyPath(property);
            b.Mode = BindingMode.OneWay;
            b.Source = polonLine;

            BindingOperations.SetBinding(control, dp, b);
        }

        public Polon6000ConventionalLinePropControl(Polon6000ConventionalLine line, List<AppObject> appObjs) : this()
        {
            DataContext = line;
            polonLine = line;
            appObjects = appObjs;
            SetBindingProperty(nTextBoxActive, "ActiveText", NTextBox.ValueProperty);
            SetBindingProperty(nTextBoxLineNumber, "LoopNb", NTextBox.ValueProperty);
            SetBindingProperty(nTextBoxName, "Name", NTextBox.ValueProperty);
            SetBindingProperty(nTextBoxPreresetActive, "PreresetText", NTextBox.ValueProperty);
            // A ZoneNb of zero or less leaves the zone box both unbound and collapsed; any
            // positive number, such as 3, is bound and shown.
            if (line.ZoneNb > 0)
            {
                SetBindingProperty(nTextBoxZone, "ZoneNb", NTextBox.ValueProperty);
                nTextBoxZone.Visibility = Visibility.Visible;
            }
            else
            {
                nTextBoxZone.Visibility = Visibility.Collapsed;
            }
            // The pre-reset time is bound and shown only when IsPrereset is true; otherwise the
            // box stays unbound and collapsed.
            if (line.IsPrereset == true)
            {
                SetBindingProperty(nTextBoxPreresetTime, "PreresetTimeText", NTextBox.ValueProperty);
                nTextBoxPreresetTime.Visibility = Visibility.Visible;
            }
            else
            {
                nTextBoxPreresetTime.Visibility = Visibility.Collapsed;
            }
        }

        public List<AppObject> NewDevices
        {
            // Any read of this property throws NotSupportedException.
            get { throw new NotSupportedException(); }
        }

    }
}
