/*
 * Shows card formats in a 1000 by 700 configuration window with Ok and Cancel buttons: the
 * constructor creates the view model with a new TorlarenClient and binds it, the Loaded event
 * starts its asynchronous load, and OnSave runs its save command.
 */
using System.Windows;
using System.Windows.Controls;
using Client.Core;
using Calsavex.NIS.Client.Controls;
namespace Calsavex.NIS.Client.CardFormats
{
    /// <summary>
    /// Interaction logic for CardFormatsView.xaml
    /// </summary>
    public partial class CardFormatsView : CfgControl
    {
        public CardFormatsView()
        {
            InitializeComponent();
            // The view model is created before DataContext is assigned, so the bindings get the
            // finished object.
            ViewModel = new CardFormatsViewModel(new TorlarenClient());
            DataContext = ViewModel;
        }

        private async void cardFormatsView_Loaded(object sender, RoutedEventArgs e)
        {

            await ViewModel.LoadAsync();
        }

        public override string WindowName => Translation.dictionary.Instance["Card formats"];

        public override Size WindowSize => new Size(1000, 700);

        public override EnumButtons WindowButtons => EnumButtons.Ok | EnumButtons.Cancel;

        internal CardFormatsViewModel ViewModel { get; private set; }
        internal override void OnSave()
        {

            // When CanExecute returns false, OnSave returns without saving or reporting anything.
            if (ViewModel.SaveCommand.CanExecute(null))
            {
                ViewModel.SaveCommand.Execute(null);
            }
        }
    }
}
