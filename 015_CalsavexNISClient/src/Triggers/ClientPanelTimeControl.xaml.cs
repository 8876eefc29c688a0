using System.Collections.Generic;
using System.Windows;
using Calsavex.NIS.Common.ClientSide;
using Trigger = DorsaTor.Essential.Trigger;
using Translation;

namespace Calsavex.NIS.Client.Triggers
{
    /// <summary>
    /// Opened from a panel's trigger button: changes the start of the button's time trigger and
    /// saves that trigger on the server.
    /// </summary>
    public partial class ClientPanelTimeControl : ToolWindowBase
    {
        private readonly Trigger trigger;

        public ClientPanelTimeControl(Trigger trigger)
        {
            InitializeComponent();
            this.trigger = trigger;
            Title = trigger.Name;
            datePicker.SelectedDate = trigger.StartDate.Date;
            timePicker.Time = trigger.StartDate;
            buttonOk.Content = dictionary.Instance["OK"];
            buttonCancel.Content = dictionary.Instance["Cancel"];
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            if (ClientMethods.CheckServerReadOnlyMode())
            {
                MessageWindow.Show(Texts.ReadOnlyMode, "", 0);
                return;
            }

            var previousStart = trigger.StartDate;
            trigger.StartDate = (datePicker.SelectedDate ?? previousStart.Date).Add(timePicker.GetTime);
            if (MessagesSender.Instance.SaveTriggersButton(new List<Trigger> { trigger }))
            {
                DialogResult = true;
            }
            else
            {
                trigger.StartDate = previousStart;
                MessageWindow.Show(dictionary.Instance["Error"], MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
