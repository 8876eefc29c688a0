/*
 * WPF control for the change-element-layer command: each constructor creates a
 * ChangeElementLayerCommandControlViewModel, hands it the embedded command-reaction control, takes
 * the titles for the panel list, element list and layer-number box from the view model's labels,
 * and then binds the control to it. NewCommandReaction only forwards to the view model.
 */
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
   /// <summary>
   /// Interaction logic for ChangeElementLayerCommandControl.xaml
   /// </summary>
   public partial class ChangeElementLayerCommandControl : UserControl, INewCommandReaction
   {
      public ChangeElementLayerCommandControl()
      {
         InitializeComponent();

         ViewModel = new ChangeElementLayerCommandControlViewModel();
         // Here the inner control is assigned after construction, while the other constructor
         // passes it in together with the supplied reaction.
         ViewModel.CommandReactionControl = controlCommandReaction;
         nComboBoxPanels.Title = ViewModel.GetPanelLabel;
         nComboBoxVisualElement.Title = ViewModel.GetElementLabel;
         nNumTextBoxLayerNumber.Title = ViewModel.SetLayerNumberLabel;

         // Bindings resolve against the view model only after this point.
         DataContext = ViewModel;
      }

      public ChangeElementLayerCommandControl(Common.CommandReaction cr)
      {
         InitializeComponent();

         ViewModel = new ChangeElementLayerCommandControlViewModel(cr, controlCommandReaction);

         nComboBoxPanels.Title = ViewModel.GetPanelLabel;
         nComboBoxVisualElement.Title = ViewModel.GetElementLabel;
         nNumTextBoxLayerNumber.Title = ViewModel.SetLayerNumberLabel;

         DataContext = ViewModel;
      }

      /// <summary>
      /// Reads and writes whatever ViewModel currently holds, so replacing that public field
      /// redirects this property.
      /// </summary>
      public Common.CommandReaction NewCommandReaction { get => ViewModel.NewCommandReaction; set => ViewModel.NewCommandReaction = value; }

      public ChangeElementLayerCommandControlViewModel ViewModel;

   }
}
