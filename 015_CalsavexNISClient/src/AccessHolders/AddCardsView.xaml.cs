/*
 * Hosts a card-adding form in a dialog with Cancel and OK buttons, sized 400 by 500, bound to the
 * AddCardsViewModel given to the internal constructor. The dialog's OnCancel and OnSave hooks
 * forward to the view model's Cancel and Save commands, and each command runs only when its
 * CanExecute returns true for a null parameter.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client.AccessHolders
{
    /// <summary>
    /// Logika interakcji dla klasy AddCardsView.xaml
    /// </summary>
    public partial class AddCardsView : CfgControl
    {
        public AddCardsView()
        {
            InitializeComponent();            
        }

        /// <summary>
        /// Chains to the parameterless constructor so InitializeComponent runs before the
        /// DataContext is set.
        /// </summary>
        internal AddCardsView(AddCardsViewModel viewModel) : this()
        {
            ViewModel = viewModel;
            DataContext = ViewModel;
        }

        public override string WindowName => Translation.Texts.Card;

        public override Size WindowSize => new Size(400, 500);

        public override EnumButtons WindowButtons => EnumButtons.Cancel | EnumButtons.Ok;
        internal AddCardsViewModel ViewModel { get; set; }

        internal override void OnCancel()
        {
            if (ViewModel.CancelCommand.CanExecute(null))
            {
                ViewModel.CancelCommand.Execute(null);
            }
        }

        internal override void OnSave()
        {
            if (ViewModel.SaveCommand.CanExecute(null))
            {
                ViewModel.SaveCommand.Execute(null);
            }
        }
    }
}
