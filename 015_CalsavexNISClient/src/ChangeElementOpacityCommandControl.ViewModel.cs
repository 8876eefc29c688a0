/*
 * Backs the editor for a change-element-opacity reaction, where the user picks a panel, then one
 * of its visual elements, then an opacity value, and the choices become a
 * ChangeElementOpacityReaction. Panels are fetched through MessagesSender on construction.
 * Choosing a panel fills Elements with that panel's elements, leaving out those for which
 * HasInterface(typeof(IOpacityHidden)) is true. Choosing an element reveals the opacity field, and
 * each of these steps resets opacity to 0. Reading NewCommandReaction writes the selection into
 * the reaction, and assigning it restores the selection using the same filter, while the delay
 * comes from the shared INewCommandReaction control.
 */
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Utilities.StaticClasses;

namespace Calsavex.NIS.Client
{
    public class ChangeElementOpacityCommandControlViewModel : Common.ViewModelBase
    {
        /// <summary>
        /// Companion control sharing the reaction; the cast to CommandReactionControl below
        /// requires that concrete type.
        /// </summary>
        public INewCommandReaction CommandReactionControl { get; set; }
        /// <summary>
        /// LoadPanels fills this; it stays the initial empty collection if fetching fails.
        /// </summary>
        public ObservableCollection<Panel> Panels => panels;
        /// <summary>
        /// Returns the field directly, so replacing the field needs the explicit change
        /// notification raised in SelectedPanel.
        /// </summary>
        public ObservableCollection<VisualElement> Elements => elements;
        #region Prywatne zmienne
        private ObservableCollection<Panel> panels = new ObservableCollection<Panel>();
        private ObservableCollection<VisualElement> elements = new ObservableCollection<VisualElement>();
        /// <summary>
        /// Edited reaction, created lazily by the getter or replaced by the setter; it is null
        /// after assigning a reaction of another type.
        /// </summary>
        private ChangeElementOpacityReaction commandReaction;
        private Panel selectedPanel;
        private VisualElement selectedElement;
        /// <summary>
        /// Held as a double and copied unchanged into the reaction; it is reset to 0 whenever a new
        /// panel or element is chosen.
        /// </summary>
        private double opacity = 0;
        private Visibility elementsVisibility = Visibility.Collapsed;
        private Visibility opacityVisibility = Visibility.Collapsed;
        #endregion
        #region Konstruktory
        /// <summary>
        /// Editor for a new reaction: nothing is preselected, and both the element picker and the
        /// opacity field start hidden.
        /// </summary>
        public ChangeElementOpacityCommandControlViewModel()
        {
            this.ElementsVisibility = System.Windows.Visibility.Collapsed;
            this.OpacityVisibility = System.Windows.Visibility.Collapsed;
            this.LoadPanels();
        }
        /// <summary>
        /// Editor for an existing reaction cr, which is handed to the companion control and then
        /// read back from it, so the setter restores the stored selection.
        /// </summary>
        public ChangeElementOpacityCommandControlViewModel(CommandReaction cr, INewCommandReaction commandControlReaction)
        {
            //Zdeklaruj podstawowe lsity
            this.ElementsVisibility = System.Windows.Visibility.Collapsed;
            this.OpacityVisibility = System.Windows.Visibility.Collapsed;
            this.LoadPanels();
            this.CommandReactionControl = commandControlReaction;
            // Only the assignment just below is inside the null check. The cast, the SetControls
            // call and the later read all use CommandReactionControl directly, so this constructor
            // needs a non-null control of type CommandReactionControl.
            if (this.CommandReactionControl != null)
                this.CommandReactionControl.NewCommandReaction = cr;
            ((CommandReactionControl)this.CommandReactionControl).SetControls();
            // Assigning through the property runs its setter, which searches Panels, so LoadPanels
            // has to run first.
            this.NewCommandReaction = this.CommandReactionControl.NewCommandReaction;
        }
        #endregion
        #region Metody
        public void LoadPanels()
        {
            // A failed fetch is logged and swallowed, and panels keeps its previous collection.
            try
            {
                var pnl = MessagesSender.Instance.GetPanels().EnsureList();
                this.panels = new ObservableCollection<Panel>(pnl);
            }
            catch (System.Exception ex)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Init error: ", ex);
            }
        }
        /// <summary>
        /// True while no panel is chosen; the NewCommandReaction getter reads the panel's Id, so
        /// validation checks this first.
        /// </summary>
        public bool IsPanelEmpty()
        {
            bool isEmpty = true;
            if (this.selectedPanel != null)
                isEmpty = false;
            return isEmpty;
        }
        /// <summary>
        /// True while no element is chosen, which guards the element Id read in the getter.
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
        public string SetOpacityLabel
        {
            get
            {
                return Translation.dictionary.Instance["Opacity"];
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
                // The follow-up runs only when SetProperty returns true; assigning null stores
                // null without touching Elements or the visibilities.
                if (this.SetProperty(ref this.selectedPanel, value))
                {
                    if (this.selectedPanel != null)
                    {
                        // Elements that report IOpacityHidden through HasInterface are left out,
                        // so they cannot be chosen here. A null element list makes ?. return null,
                        // and the next line substitutes an empty list.
                        var eleme = this.selectedPanel.LVisulaElements?.Where(x => !x.HasInterface(typeof(IOpacityHidden)));
                        if (eleme == null)
                            eleme = new List<VisualElement>();
                        this.elements = new ObservableCollection<VisualElement>(eleme);
                        // Elements returns the replaced field, so the view only sees the new list
                        // after this notification.
                        this.OnPropertyChanged(nameof(this.Elements));
                        this.ElementsVisibility = Visibility.Visible;
                        this.OpacityVisibility = Visibility.Collapsed;
                        // The opacity resets here, so a stored opacity has to be written after the
                        // panel is selected.
                        this.Opacity = 0;
                    }
                }
            }
        }
        public double Opacity
        {
            get
            {
                return this.opacity;
            }
            set
            {
                this.SetProperty(ref this.opacity, value);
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
                // entered opacity.
                if (this.SetProperty(ref this.selectedElement, value))
                {
                    if (this.selectedElement != null)
                    {
                        this.OpacityVisibility = Visibility.Visible;
                        // Each newly chosen element starts at opacity 0.
                        this.Opacity = 0;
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
        public Visibility OpacityVisibility
        {
            get
            {
                return this.opacityVisibility;
            }
            set
            {
                this.SetProperty(ref this.opacityVisibility, value);
            }
        }
        public CommandReaction NewCommandReaction
        {
            get
            {
                // The object is created once and then updated in place, so every read returns the
                // same instance with the latest selection.
                if (this.commandReaction == null)
                    this.commandReaction = new ChangeElementOpacityReaction();
                // Both selections are dereferenced here, so a panel and an element must be chosen
                // before this getter is read.
                this.commandReaction.ElementId = this.selectedElement.Id;
                // The double is copied as it is, with no clamping to a range.
                this.commandReaction.Opacity = this.Opacity;
                this.commandReaction.PanelId = this.selectedPanel.Id;
                if (this.CommandReactionControl != null)
                {
                    // The delay comes from the reaction held by the companion control and is not
                    // edited here.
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
                // Any reaction of another type becomes null through the as cast; the control still
                // receives that null, and nothing is restored.
                this.commandReaction = value as ChangeElementOpacityReaction;
                if (this.CommandReactionControl != null)
                {
                    this.CommandReactionControl.NewCommandReaction = this.commandReaction;
                    ((CommandReactionControl)this.CommandReactionControl).SetControls();
                }
                if (this.commandReaction != null)
                {
                    if (this.Panels != null)
                    {
                        // The first panel with the stored PanelId is used.
                        var pnl = this.Panels.Where(x => x.Id == this.commandReaction.PanelId).FirstOrDefault();
                        if (pnl != null)
                        {
                            this.ElementsVisibility = Visibility.Visible;
                            // This runs the SelectedPanel setter, which rebuilds the filtered
                            // Elements and resets the opacity to 0.
                            this.SelectedPanel = pnl;
                            if (pnl.LVisulaElements != null)
                            {
                                // The IOpacityHidden filter is repeated so that only an element
                                // present in the filtered Elements list is restored. A stored id
                                // that points at a hidden element leaves the opacity field
                                // collapsed.
                                var el = pnl.LVisulaElements.Where(x => x.Id == this.commandReaction.ElementId && !x.HasInterface(typeof(IOpacityHidden))).FirstOrDefault();
                                if (el != null)
                                {
                                    this.SelectedElement = el;
                                    this.OpacityVisibility = Visibility.Visible;
                                    // The stored opacity is written last because both selection
                                    // setters above reset it. For example, a stored value of 0.5
                                    // survives instead of ending as 0.
                                    this.Opacity = this.commandReaction.Opacity;
                                }
                                else
                                    this.OpacityVisibility = Visibility.Collapsed;
                            }
                            else
                                this.OpacityVisibility = Visibility.Collapsed;
                        }
                        else
                        {
                            // The stored panel is not among the loaded panels, so the element
                            // picker and the opacity field are hidden; the earlier selections
                            // stay.
                            this.ElementsVisibility = Visibility.Collapsed;
                            this.OpacityVisibility = Visibility.Collapsed;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
