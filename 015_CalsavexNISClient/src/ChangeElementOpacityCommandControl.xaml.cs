using System.Windows.Controls;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client;

/// <summary>
/// Represents a custom UserControl that allows users to change the opacity of a visual element.
/// </summary>
public partial class ChangeElementOpacityCommandControl : UserControl, INewCommandReaction
{
    /// <summary>
    /// Gets or sets the ViewModel for the ChangeElementOpacityCommandControl.
    /// </summary>
    /// <remarks>
    /// This ViewModel is used to display and control the behavior of the ChangeElementOpacityCommandControl.
    /// </remarks>
    public ChangeElementOpacityCommandControlViewModel ViewModel;

    /// <summary>
    /// Initializes a new instance of the <see cref="ChangeElementOpacityCommandControl"/> class.
    /// </summary>
    public ChangeElementOpacityCommandControl()
    {
        // Must run first. It assigns the fields named in the XAML, and the lines below read
        // controlCommandReaction and the three input controls, which are null until then.
        InitializeComponent();

        ViewModel = new();
        ViewModel.CommandReactionControl = controlCommandReaction;
        nComboBoxPanels.Title = ViewModel.GetPanelLabel;
        nComboBoxVisualElement.Title = ViewModel.GetElementLabel;
        nSliderOpacity.Title = ViewModel.SetOpacityLabel;
        // Set last, so bindings first resolve against a view model that already holds its reaction
        // control.
        DataContext = ViewModel;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ChangeElementOpacityCommandControl"/> class for an existing command reaction.
    /// </summary>
    public ChangeElementOpacityCommandControl(CommandReaction cr)
    {
        InitializeComponent();

        // Both constructors give ViewModel this same controlCommandReaction instance. Here it is
        // passed at construction together with the existing reaction.
        ViewModel = new(cr, controlCommandReaction);

        nComboBoxPanels.Title = ViewModel.GetPanelLabel;
        nComboBoxVisualElement.Title = ViewModel.GetElementLabel;
        nSliderOpacity.Title = ViewModel.SetOpacityLabel;
        DataContext = ViewModel;
    }

    /// <summary>
    /// Gets or sets the CommandReaction object associated with this ChangeElementOpacityCommandControl.
    /// </summary>
    public CommandReaction NewCommandReaction { get => ViewModel.NewCommandReaction; set => ViewModel.NewCommandReaction = value; }
}
