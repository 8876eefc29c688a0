/*
 * Backs the editor for a change-element-layer reaction, where the user picks a panel, then one of
 * its visual elements, then a layer number, and the choices become a ChangeElementLayerReaction.
 * Panels are fetched through MessagesSender when the view model is built. Choosing a panel
 * rebuilds Elements and reveals the element picker, choosing an element reveals the layer field,
 * and each of these steps resets the layer to "0". Reading NewCommandReaction copies the current
 * selection into the reaction, and assigning it works backwards by selecting the stored panel,
 * element and layer. The reaction is shared with the optional INewCommandReaction control, which
 * supplies the delay.
 */
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Utilities;
using Utilities.StaticClasses;

namespace Calsavex.NIS.Client
{
    public class ChangeElementLayerCommandControlViewModel : Common.ViewModelBase
    {
        /// <summary>
        /// Optional companion control that holds the shared reaction. When it is set, the
        /// constructor and the NewCommandReaction setter cast it to CommandReactionControl to call
        /// SetControls, so it must be of that concrete type.
        /// </summary>
        public INewCommandReaction CommandReactionControl { get; set; }
        /// <summary>
        /// Filled by LoadPanels; it stays the initial empty collection if fetching panels fails.
        /// </summary>
        public ObservableCollection<Panel> Panels => panels;
        /// <summary>
        /// Returns the field itself, so whenever SelectedPanel replaces the field it has to raise a
        /// change notification for the view to see the new list.
        /// </summary>
        public ObservableCollection<VisualElement> Elements => elements;
        #region Prywatne zmienne
        private ObservableCollection<Panel> panels = new ObservableCollection<Panel>();
        private ObservableCollection<VisualElement> elements = new ObservableCollection<VisualElement>();
        /// <summary>
        /// Reaction being edited. The getter creates it lazily, the setter replaces it, and it
        /// becomes null when a reaction of another type is assigned.
        /// </summary>
        private ChangeElementLayerReaction commandReaction;
        private Panel selectedPanel;
        private VisualElement selectedElement;
        /// <summary>
        /// Kept as text for binding; it is converted to sbyte only when NewCommandReaction is read.
        /// </summary>
        private string layerNumber = "0";
        private Visibility elementsVisibility = Visibility.Collapsed;
        private Visibility layerVisibility = Visibility.Collapsed;
        #endregion
        #region Konstruktory
        /// <summary>
        /// Editor for a new reaction, so nothing is preselected and both the element picker and the
        /// layer field start hidden.
        /// </summary>
        public ChangeElementLayerCommandControlViewModel()
        {
            this.ElementsVisibility = System.Windows.Visibility.Collapsed;
            this.LayerVisibility = System.Windows.Visibility.Collapsed;
            this.LoadPanels();
        }
        /// <summary>
        /// Editor for an existing reaction cr. The reaction is first handed to the companion
        /// control, if there is one, and SetControls refreshes that control. It is then assigned to
        /// NewCommandReaction so the setter preselects the stored panel, element and layer.
        /// LoadPanels must run before that assignment because the setter searches Panels.
        /// </summary>
        public ChangeElementLayerCommandControlViewModel(CommandReaction cr, INewCommandReaction commandControlReaction)
        {
            //Zdeklaruj podstawowe lsity
            this.ElementsVisibility = System.Windows.Visibility.Collapsed;
            this.LayerVisibility = System.Windows.Visibility.Collapsed;
            this.LoadPanels();
            this.CommandReactionControl = commandControlReaction;
            if (this.CommandReactionControl != null)
            {
                this.CommandReactionControl.NewCommandReaction = cr;
                ((CommandReactionControl)this.CommandReactionControl).SetControls();
            }
            // With a control, the reaction is read back from it, so the restored value is whatever
            // the control holds after SetControls; without a control, cr is used directly.
            this.NewCommandReaction = this.CommandReactionControl != null ? this.CommandReactionControl.NewCommandReaction : cr;
        }
        #endregion
        #region Metody
        public void LoadPanels()
        {
            // Any exception from fetching panels is logged and swallowed, and panels keeps its
            // previous collection.
            try
            {
                var pnl = MessagesSender.Instance.GetPanels().EnsureList();
                this.panels = new ObservableCollection<Panel>(pnl);
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("Init error: ", ex);
            }
        }
        /// <summary>
        /// True while no panel is chosen. The validation code checks this before the reaction is
        /// built, because the NewCommandReaction getter reads the selected panel's Id.
        /// </summary>
        public bool IsPanelEmpty()
        {
            bool isEmpty = true;
            if (this.selectedPanel != null)
                isEmpty = false;
            return isEmpty;
        }
        /// <summary>
        /// True while no element is chosen; this guards the element Id read in the
        /// NewCommandReaction getter.
        /// </summary>
        public bool IsElementEmpty()
        {
            bool isEmpty = true;
            if (this.selectedElement != null)
                isEmpty = false;
            return isEmpty;
        }
        #endregion
        #region Bindings
        public string GetPanelLabel
        {
            get
            {
                // Caption text is looked up by key in the translation dictionary.
                return Translation.dictionary.Instance["Panel"];
            }
        }
        public string GetElementLabel
        {
            get
            {
                return Translation.dictionary.Instance["Element"];
            }
        }
        public string SetLayerNumberLabel
        {
            get
            {
                return Translation.dictionary.Instance["LayerNb"];
            }
        }
        public Panel SelectedPanel
        {
            get
            {
                return this.selectedPanel;
            }
            set
            {
                // The follow-up runs only when SetProperty returns true, so choosing the same
                // panel again keeps the current element list and layer text. Assigning null stores
                // null but leaves Elements and both visibilities as they were.
                if (this.SetProperty(ref this.selectedPanel, value))
                {
                    if (this.selectedPanel != null)
                    {
                        // A panel without an element list gives an empty picker instead of a null
                        // collection.
                        this.elements = new ObservableCollection<VisualElement>(this.selectedPanel.LVisulaElements ?? Enumerable.Empty<VisualElement>());
                        this.OnPropertyChanged(nameof(this.Elements));
                        this.ElementsVisibility = Visibility.Visible;
                        this.LayerVisibility = Visibility.Collapsed;
                        // Because the layer resets here, any stored layer value has to be written
                        // after the panel is selected.
                        this.LayerNumber = "0";
                    }
                }
            }
        }
        public string LayerNumber
        {
            get
            {
                return this.layerNumber;
            }
            set
            {
                this.SetProperty(ref this.layerNumber, value);
            }
        }
        public VisualElement SelectedElement
        {
            get
            {
                return this.selectedElement;
            }
            set
            {
                // Choosing the same element again returns false from SetProperty and keeps the
                // typed layer.
                if (this.SetProperty(ref this.selectedElement, value))
                {
                    if (this.selectedElement != null)
                    {
                        this.LayerVisibility = Visibility.Visible;
                        // Each newly chosen element starts at layer "0", so a stored layer must be
                        // restored after this assignment.
                        this.LayerNumber = "0";
                    }
                }
            }
        }
        public Visibility ElementsVisibility
        {
            get
            {
                return this.elementsVisibility;
            }
            set
            {
                this.SetProperty(ref this.elementsVisibility, value);
            }
        }
        public Visibility LayerVisibility
        {
            get
            {
                return this.layerVisibility;
            }
            set
            {
                this.SetProperty(ref this.layerVisibility, value);
            }
        }
        public CommandReaction NewCommandReaction
        {
            get
            {
                // The object is created once and then updated in place on every read, so repeated
                // reads return the same instance carrying the latest selection.
                if (this.commandReaction == null)
                    this.commandReaction = new ChangeElementLayerReaction();
                // Both selectedElement and selectedPanel are dereferenced, so both must be chosen
                // before this getter is read.
                this.commandReaction.ElementId = this.selectedElement.Id;
                // Convert.ToSByte parses the text as a signed byte. For example, "5" gives 5 and
                // "-3" gives -3, while "200" throws OverflowException and non-numeric text throws
                // FormatException.
                this.commandReaction.LayerNb = Convert.ToSByte(this.LayerNumber);
                this.commandReaction.PanelId = this.selectedPanel.Id;
                if (this.CommandReactionControl != null)
                {
                    // The delay is not edited in this view model; it is taken from the reaction
                    // the companion control holds.
                    if (this.CommandReactionControl.NewCommandReaction != null)
                        this.commandReaction.Delay = this.CommandReactionControl.NewCommandReaction.Delay;
                    // W przypadku, gdy wartość z lewej jest nullem - wartość ustawiona w tym kontrolerze
                    // nie wpłynie na zmienne wyżej. Stąd powyższa linie.
                    else
                        this.CommandReactionControl.NewCommandReaction = this.commandReaction;
                }
                return this.commandReaction;
            }
            set
            {
                // A reaction of any other type becomes null through the as cast. The control still
                // receives that null, and no selection is restored.
                this.commandReaction = value as ChangeElementLayerReaction;
                if (this.CommandReactionControl != null)
                {
                    this.CommandReactionControl.NewCommandReaction = this.commandReaction;
                    ((CommandReactionControl)this.CommandReactionControl).SetControls();
                }
                if (this.commandReaction != null)
                {
                    if (this.Panels != null)
                    {
                        // The panel is matched by Id; if several panels share an Id, the first one
                        // is used.
                        var pnl = this.Panels.Where(x => x.Id == this.commandReaction.PanelId).FirstOrDefault();
                        if (pnl != null)
                        {
                            this.ElementsVisibility = Visibility.Visible;
                            // This runs the SelectedPanel setter, which rebuilds Elements and
                            // resets the layer to "0".
                            this.SelectedPanel = pnl;
                            if (pnl.LVisulaElements != null)
                            {
                                var el = pnl.LVisulaElements.Where(x => x.Id == this.commandReaction.ElementId).FirstOrDefault();
                                if (el != null)
                                {
                                    this.SelectedElement = el;
                                    this.LayerVisibility = Visibility.Visible;
                                    // The stored layer is written last because both selection
                                    // setters above reset LayerNumber. For example, a reaction
                                    // with LayerNb 4 ends with LayerNumber "4" instead of "0".
                                    this.LayerNumber = this.commandReaction.LayerNb.ToString();
                                }
                                else
                                    this.LayerVisibility = Visibility.Collapsed;
                            }
                            else
                                this.LayerVisibility = Visibility.Collapsed;
                        }
                        else
                        {
                            // The stored panel is not among the loaded panels, so the element
                            // picker and the layer field are hidden; the earlier selections are
                            // not cleared.
                            this.ElementsVisibility = Visibility.Collapsed;
                            this.LayerVisibility = Visibility.Collapsed;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
