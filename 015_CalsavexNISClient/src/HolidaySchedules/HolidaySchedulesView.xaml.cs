using Client.Core;
using Calsavex.NIS.Client.Controls;
using System.Windows;


namespace Calsavex.NIS.Client.HolidaySchedules
{
    /// <summary>
    /// Interaction logic for HolidaySchedulesView.xaml
    /// </summary>
    /// <seealso cref="CfgControl" />
    public partial class HolidaySchedulesView : CfgControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HolidaySchedulesView"/> class.
        /// </summary>
        public HolidaySchedulesView()
        {
            InitializeComponent();
            // Each view builds its own view model and client; DataContext is set afterwards so
            // bindings resolve against this instance.
            ViewModel = new HolidaySchedulesViewModel(new TorlarenClient());
            DataContext = ViewModel;
        }

        /// <summary>
        /// Gets the name of the window.
        /// </summary>
        /// <value>
        /// The name of the window.
        /// </value>
        public override string WindowName => Translation.dictionary.Instance["Holidays"];
        /// <summary>
        /// Gets the size of the window.
        /// </summary>
        /// <value>
        /// The size of the window.
        /// </value>
        public override Size WindowSize => new Size(1000, 700);
        /// <summary>
        /// Gets the window buttons.
        /// </summary>
        /// <value>
        /// The window buttons.
        /// </value>
        public override EnumButtons WindowButtons => EnumButtons.Cancel | EnumButtons.Ok;

        /// <summary>
        /// Gets the view model.
        /// </summary>
        /// <value>
        /// The view model.
        /// </value>
        internal HolidaySchedulesViewModel ViewModel { get; private set; }

        /// <summary>
        /// Called when [save].
        /// </summary>
        internal override void OnSave()
        {
            // OK saves only when the command allows it; otherwise nothing is saved and no error is
            // raised.
            if (ViewModel.SaveCommand.CanExecute(null))
            {
                ViewModel.SaveCommand.Execute(null);
            }
        }

        /// <summary>
        /// Handles the Loaded event of the SpecialDaysView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private async void specialDaysView_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control re-enters the visual tree, so the list
            // reloads each time. Awaiting keeps the UI thread free while loading.
            await ViewModel.LoadAsync();
        }
    }
}
