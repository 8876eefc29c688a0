/*
 * Runs the edit mode of a shown panel on a WPF canvas: mouse handlers select, move, resize and
 * rubber-band-select the panel's visual elements, and routed command bindings give copy, cut,
 * paste, delete, undo, redo, select-all and save. Each edit first pushes a cloned snapshot of the
 * whole element list onto an undo stack, and undo or redo rebuild the list from such a snapshot.
 * Edit mode starts with StartEditMode, which records a saved baseline, draws a dotted grid
 * background, attaches the context menu and creates a tool window wired to this class through a
 * private mediator of delegates. Saving writes a fresh snapshot into the loaded panel and sends it
 * through the message sender. A later call renders the canvas to a PNG background and uploads it.
 * Load must have supplied the panel before copy, paste or save run, since they all read it.
 */
using Seldelor.Utilities;
using Quasaren.Net.PlaybackServer.PlaybackCamera;
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using Utilities;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Most handlers and commands do nothing until InEditMode is true, so a canvas can host this
    /// object outside edit mode without reacting to mouse input.
    /// </summary>
    public class EditedShownPanel
    {
        #region Private Fields’

        /// <summary>
        /// Owner of the live element list; VisualElements and all snapshots are read through it.
        /// </summary>
        private ShownPanel ShownPanel;
        private Canvas MainCanvas;
        /// <summary>
        /// Set by Load and used by copy, paste, save and background upload for its id, proportions
        /// and bitmap ids.
        /// </summary>
        private Panel panel;

        /// <summary>
        /// Anchor point recorded on each left mouse press; moves, resizes and the selection
        /// rectangle all measure from it.
        /// </summary>
        private System.Windows.Point oneCorner;
        /// <summary>
        /// Set on mouse press when something is selected and cleared by the first drag step, so a
        /// whole drag records one undo snapshot.
        /// </summary>
        private bool itemClicked;
        /// <summary>
        /// Remembers that a drag collapsed the tool window, so SetToolWindow can expand it again
        /// once.
        /// </summary>
        private bool shouldExpan;

        /// <summary>
        /// Rubber-band selection rectangle; it is added to the canvas while dragging and removed
        /// when the mouse operation ends.
        /// </summary>
        private Border border;
        /// <summary>
        /// Holds cloned element lists; the constructor passes 2000 to UndoRedo.
        /// </summary>
        private UndoRedo<List<VisualElement>> undoRedoInstance;

        /// <summary>
        /// Set by CanAddElement when a DisplayElement is refused, and read after paste or drop
        /// loops to show one message.
        /// </summary>
        bool exceededMaxDisplayElementsPerPanel;
        /// <summary>
        /// Paste counter: copy resets it to 0 and each paste raises it, giving pasted elements an
        /// offset of 0.01 per step.
        /// </summary>
        private int offsetIndex;
        /// <summary>
        /// Bindings for the six commands shown on the canvas context menu; they are also included
        /// in ApplicationCommandsBindings.
        /// </summary>
        private List<CommandBinding> contextMenuCommandsBindings;

        /// <summary>
        /// Grid spacing in pixels, used both for the dotted background and for stepping moves.
        /// </summary>
        const int NETSTEP = 10;
        private DrawingBrush brushNet;

        /// <summary>
        /// Mouse mode flags. MouseMove tests them in the order Move, Resize, DragNode,
        /// ZoneOperation; EndMouseOperations clears all five.
        /// </summary>
        internal bool DoMove { get; set; }
        internal bool DoResize { get; set; }
        internal bool DoDragNode { get; set; }
        internal bool DoZoneOperation { get; set; }
        internal bool DoSelect { get; set; }

        internal IToolWindow ToolWindow { get; private set; }

        internal bool InEditMode { get; private set; }

        /// <summary>
        /// Baseline snapshot of the last saved or loaded element state; ChangesHasBeenMade compares
        /// the live list against it.
        /// </summary>
        internal List<VisualElement> LastSavedLVisualElements { get; private set; }

        internal bool ChangesHasBeenMade { get { return !VisualElements.AreTheSame(LastSavedLVisualElements); } }

        /// <summary>
        /// Full binding set handed to the tool window: SelectAll and Save plus every context menu
        /// binding.
        /// </summary>
        internal List<CommandBinding> ApplicationCommandsBindings { get; private set; }

        /// <summary>
        /// Limit checked in CanAddElement: a 17th DisplayElement is refused on paste or drop.
        /// </summary>
        const int maxDisplayElementsPerPanel = 16;

        #endregion Private Fields

        /// <summary>
        /// Taken from the canvas in the constructor and attached to the canvas only while edit mode
        /// is on.
        /// </summary>
        private ContextMenu contextMenu;

        #region Properties

        private bool SelectedExist { get { return SelectedElementsList.Count > 0; } }

        private bool HighlightedExist { get { return HighlightedElementsList.Count > 0; } }

        /// <summary>
        /// True only while the rectangle is a canvas child and visible, so a plain click without
        /// dragging selects nothing by border.
        /// </summary>
        private bool BorderIsVisible { get { return MainCanvas.Children.Contains(border) && border.Visibility == Visibility.Visible; } }

        /// <summary>
        /// Builds a deep snapshot used for undo, redo, the save baseline and the saved panel state.
        /// </summary>
        private List<VisualElement> CurrentCopyOfLVisualElements
        {
            get
            {
                List<VisualElement> lister = new List<VisualElement>();

                Stopwatch stopWatch = new Stopwatch();
                stopWatch.Start();

                // Relative positions and sizes are refreshed first so the clones carry values that
                // match the current canvas layout.
                VisualElements.RefreshRelativePositionAndSizeParameters();
                // Elapsed times of the refresh and clone steps are printed to the console.
                Console.WriteLine("refresh relative " + stopWatch.ElapsedMilliseconds);
                stopWatch.Restart();

                foreach (VisualElement el in VisualElements)
                {
                    // Each copy stores the element's current Selected flag as WereSelected, so
                    // SelectIfWereSelected can restore the selection after undo or redo.
                    VisualElement visualElementCopy = GetVisualElementCopy(el, el.Selected);
                    lister.Add(visualElementCopy);
                }
                Console.WriteLine("clone " + stopWatch.ElapsedMilliseconds);
                stopWatch.Stop();
               

                return lister;
            }
        }

        private List<VisualElement> VisualElements { get { return ShownPanel.LVisualElements; } }

        /// <summary>
        /// Each access filters the live list into a new List, so callers may change selection while
        /// iterating the result.
        /// </summary>
        internal List<VisualElement> SelectedElementsList { get { return VisualElements.Where(vE => vE.Selected).ToList(); } }

        internal List<VisualElement> HighlightedElementsList { get { return VisualElements.Where(vE => vE.Highlighted).ToList(); } }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Light constructor: only the shown panel is stored, with no canvas, handlers, bindings or
        /// undo stack.
        /// </summary>
        public EditedShownPanel(ShownPanel shownPanel)
        {
            this.ShownPanel = shownPanel;
        }

        /// <summary>
        /// Editing constructor: wires mouse handlers and commands, then detaches the canvas's
        /// context menu so it shows only in edit mode. The canvas must already have a ContextMenu,
        /// since its bindings are added right away.
        /// </summary>
        public EditedShownPanel(ShownPanel shownPanel, Canvas mainCanvas) : this(shownPanel)
        {
            this.MainCanvas = mainCanvas;
            MainCanvasHandlersAttaching();
            InitCommandBindings();
            contextMenu = MainCanvas.ContextMenu;
            contextMenu.CommandBindings.AddRange(contextMenuCommandsBindings);
            MainCanvas.ContextMenu = null;
            border = new Border();
            undoRedoInstance = new UndoRedo<List<VisualElement>>(2000);
        }

        internal void StartEditMode(Action onExitEditMode)
        {
            // The baseline is taken before anything changes, so ChangesHasBeenMade starts false
            // and both undo and redo stacks start empty.
            LastSavedLVisualElements = CurrentCopyOfLVisualElements;
            undoRedoInstance.ClearStatesToRedo();
            undoRedoInstance.ClearStatesToUndo();

            brushNet = CreateBackgroundTileUsingGeometry(NETSTEP);

            MainCanvas.Background = brushNet;
            MainCanvas.ContextMenu = contextMenu;
            SetBorder();

            // Only elements that pass the current filter are switched into edit mode.
            foreach (VisualElement vE in VisualElements.OnlyFiltered())
            {
                vE.SetEditMode();
            }

            // The tool window is created before InEditMode is set, since mouse handlers and
            // SetToolWindow use ToolWindow once the flag is true.
            InitToolWindow(onExitEditMode);

            InEditMode = true;
        }

        /// <summary>
        /// Replaces the panel used by copy, paste and saving and leaves edit mode without touching
        /// the canvas or elements.
        /// </summary>
        internal void Load(Panel panelToLoad)
        {
            this.panel = panelToLoad;
            brushNet = null;
            InEditMode = false;
        }

        /// <summary>
        /// Needs a prior StartEditMode, since it hides the ToolWindow created there.
        /// FilterElements(null, null, 0) clears every filter so all elements not marked IsHidden
        /// become visible again.
        /// </summary>
        internal void CloseEditMode()
        {
            InEditMode = false;
            brushNet = null;
            MainCanvas.ContextMenu = null;
            VisualElements.ForEach(vE => vE.DetachEdit());
            VisualElements.UnselectAll();
            FilterElements(null, null, 0);
            ToolWindow.SetVisibility(false);
        }

        /// <summary>
        /// Outside edit mode the call is ignored, since ToolWindow may not exist yet.
        /// </summary>
        internal void SetToolWindowVisibility(bool isVisible)
        {
            if (InEditMode)
            {
                ToolWindow.SetVisibility(isVisible);
            }
        }

        /// <summary>
        /// Any new edit clears the redo stack before pushing the current state, so redo only ever
        /// replays states undone since the last edit.
        /// </summary>
        internal void SaveStateOfVisualElements()
        {
            undoRedoInstance.ClearStatesToRedo();
            undoRedoInstance.AddStateForUndo(CurrentCopyOfLVisualElements);
        }

        /// <summary>
        /// Outside edit mode the baseline is left as it is.
        /// </summary>
        internal void RefreshTheVisualElements(List<VisualElement> vElements)
        {
            if (InEditMode)
            {
                LastSavedLVisualElements = vElements;
            }
        }

        internal bool BackgroundWithElementsNeedsRefresh { get; private set; }

        /// <summary>
        /// The two flags are set at once, while the save itself is queued on the dispatcher.
        /// BackgroundWithElementsNeedsRefresh tells the caller that RefreshBackgroundWithElements
        /// should run.
        /// </summary>
        internal void SaveChanges()
        {
            BackgroundWithElementsNeedsRefresh = true;
            ShownPanel.ElementsRefreshingNotNeeded = true;

            Tools.DispatcherBeginInvoke(() =>
            {
                // Ids are assigned before the snapshot is taken, so the saved clones carry them.
                VisualElements.SetIds();

                List<VisualElement> updatedPanelElements = CurrentCopyOfLVisualElements;

                panel.SetStateOfVisualElementsDirectly(updatedPanelElements);
                // The baseline moves only when the server save reports success; on failure
                // ChangesHasBeenMade stays true and a later save retries.
                if (MessagesSender.Instance.SavePanel(panel))
                {
                    LastSavedLVisualElements = updatedPanelElements;
                } 
                              
            });
        }

        /// <summary>
        /// Re-renders the panel background image with its elements, uploads it and refreshes the
        /// minimap, then clears the refresh flag.
        /// </summary>
        internal void RefreshBackgroundWithElements()
        {
            #region for save whole background and teraz panels with elements

            // For PanelId 7 this gives "Panels\back7.png".
            string filename = string.Format(@"Panels\back{0}.png", ShownPanel.PanelId);

            ClientMethods.RemoveFile(filename);

            SaveBackgroundWithElements(filename);

            ShownPanel.RefreshMinimap();

            BackgroundWithElementsNeedsRefresh = false;

            #endregion
        }

        #endregion Public Methods

        #region Private Methods

        #region Commands

        /// <summary>
        /// Builds both binding lists. Every CanExecute handler sets CanExecute only in edit mode
        /// and marks the event handled, so outside edit mode each command stays disabled.
        /// </summary>
        private void InitCommandBindings()
        {
            contextMenuCommandsBindings = new List<CommandBinding>();
            contextMenuCommandsBindings.Add(new CommandBinding(ApplicationCommands.Copy,
                (sender, args) => ExecuteCopy()
                , (sender, args) => CanCopyCutExecute(sender, args)));

            contextMenuCommandsBindings.Add(new CommandBinding(ApplicationCommands.Cut,
               (sender, args) => ExecuteCut()
               , (sender, args) => CanCopyCutExecute(sender, args)));

            contextMenuCommandsBindings.Add(new CommandBinding(ApplicationCommands.Paste,
               (sender, args) => ExecutePaste()
               , (sender, args) => CanPasteExecute(sender, args)));

            contextMenuCommandsBindings.Add(new CommandBinding(ApplicationCommands.Delete,
               (sender, args) => ExecuteDelete()
               , (sender, args) => CanDeleteExecute(sender, args)));

            contextMenuCommandsBindings.Add(new CommandBinding(ApplicationCommands.Undo,
               (sender, args) => ExecuteUndo()
               , (sender, args) => CanUndoExecute(sender, args)));

            contextMenuCommandsBindings.Add(new CommandBinding(ApplicationCommands.Redo,
               (sender, args) => ExecuteRedo()
               , (sender, args) => CanRedoExecute(sender, args)));

            ApplicationCommandsBindings = new List<CommandBinding>();
            ApplicationCommandsBindings.Add(new CommandBinding(ApplicationCommands.SelectAll,
               (sender, args) => ExecuteSelectAll()
               , (sender, args) => CanSelectAllExecute(sender, args)));

            ApplicationCommandsBindings.Add(new CommandBinding(ApplicationCommands.Save,
             (sender, args) => ExecuteSave()
             , (sender, args) => CanSaveExecute(sender, args)));

            // The context menu bindings are appended last, so ApplicationCommandsBindings holds
            // eight bindings in total.
            ApplicationCommandsBindings.AddRange(contextMenuCommandsBindings);
        }

        /// <summary>
        /// Serializes the selected elements, or the highlighted ones when nothing is selected,
        /// together with the source panel id and background proportions, as XML on the clipboard.
        /// </summary>
        private void ExecuteCopy()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(CopyPasteContainer));
            StringWriter textWriter = new StringWriter();
            List<VisualElement> copiedList = new List<VisualElement>();
            // With neither selection nor highlight, an empty list is still serialized and placed
            // on the clipboard.
            if (SelectedExist)
            {
                copiedList = SelectedElementsList;
            }
            else if (HighlightedExist)
            {
                copiedList = HighlightedElementsList;
            }

            // Relative values are refreshed so a paste into a canvas of another size can place the
            // elements proportionally.
            copiedList.RefreshRelativePositionAndSizeParameters();

            CopyPasteContainer copyPaste = new CopyPasteContainer(ShownPanel.PanelId, copiedList,panel.ProportionsOfBackground);

            serializer.Serialize(textWriter, copyPaste);

            Clipboard.SetData(DataFormats.Xaml, textWriter.ToString());
            // A fresh copy restarts the paste offset series.
            offsetIndex = 0;
        }

        /// <summary>
        /// Delete records its own undo snapshot, so a cut can be undone in one step.
        /// </summary>
        private void ExecuteCut()
        {
            ExecuteCopy();
            ExecuteDelete();
        }

        /// <summary>
        /// Pastes clipboard elements as new selected elements with new ids, shifting repeated
        /// pastes by a growing offset.
        /// </summary>
        private void ExecutePaste()
        {          
            // The undo snapshot is taken before the clipboard is read, so it holds the state from
            // before any pasted element.
            SaveStateOfVisualElements();

            string text = Clipboard.GetData(DataFormats.Xaml) as string;
            if (text != null)
            {
                StringReader textReader = new StringReader(text);
                XmlSerializer deserializer = new XmlSerializer(typeof(CopyPasteContainer));
                CopyPasteContainer copyPasteContainer = deserializer.Deserialize(textReader) as CopyPasteContainer;

                // Pasting continues only when the proportions check on the source and target
                // background proportions returns true.
                bool proportionsOfBackgroundIsTheSame =ClientMethods.ProportionsCheckingAsk(copyPasteContainer.SourceBackgroundProportions, panel.ProportionsOfBackground);
                if (proportionsOfBackgroundIsTheSame)
                {
                    // Example: the first paste from another panel right after copy has offsetIndex
                    // 0, so it pastes at offset 0 and raises the index afterwards. A paste into
                    // the same panel raises it first, so its first paste uses 0.01.
                    bool shouldChangePosition = (copyPasteContainer.SourcePanelId != this.ShownPanel.PanelId && offsetIndex == 0);
                    if (!shouldChangePosition)
                    {
                        offsetIndex++; // if not the same panel it should start moving from first from same panel first time
                    }

                    // Old selection and highlight are cleared so that only the pasted elements end
                    // up selected.
                    VisualElements.UnselectAll();
                    VisualElements.UnhighlightAll();

                    exceededMaxDisplayElementsPerPanel = false;
                    foreach (VisualElement el in copyPasteContainer.VisualElements)
                    {
                        if (CanAddElement(el))
                        {
                            // Every pasted element gets a new id, so pasting twice never gives two
                            // elements the same id.
                            el.Id = Kernel.GetNewId();
                            // offset change position can be change by xml
                            var offset = (0.01 * offsetIndex);
                            VisualElementInitParameters initParameters = new VisualElementInitParameters(ShownPanel, VisualElementInitMode.IsCopyPasted, offset);
                            this.Add(el, initParameters);
                            el.Select();
                        }
                    }
                    if (shouldChangePosition)
                    {
                        offsetIndex++;
                    }

                    // On-screen texts of all DisplayElements are refreshed after the element list
                    // changed.
                    RefreshOsdTexts();
                    if (exceededMaxDisplayElementsPerPanel)
                    {
                        ClientMethods.ShowMessageWindow(Translation.dictionary.Instance["ExceedMaximumNumberOfDisplayElementsPerPanel"]);
                    }
                }

            }
        }

        /// <summary>
        /// The current state goes onto the redo stack before Undo returns the previous one, and the
        /// canvas is then rebuilt from that snapshot.
        /// </summary>
        private void ExecuteUndo()
        {
            undoRedoInstance.AddStateForRedo(CurrentCopyOfLVisualElements);
            var panelState = undoRedoInstance.Undo();
            SetStateOfVisualElements(panelState);
            RefreshOsdTexts();
            SetToolWindow();
        }

        /// <summary>
        /// Mirror of ExecuteUndo: the current state is pushed for undo, then the redo state is
        /// restored.
        /// </summary>
        private void ExecuteRedo()
        {
            undoRedoInstance.AddStateForUndo(CurrentCopyOfLVisualElements);
            var panelState = undoRedoInstance.Redo();
            SetStateOfVisualElements(panelState);
            RefreshOsdTexts();
            SetToolWindow();
        }

        private void ExecuteSelectAll()
        {
            VisualElements.SelectAll();
            SetToolWindow();
        }

        /// <summary>
        /// Deletes selected elements, or highlighted ones when nothing is selected. With neither,
        /// it returns before taking a snapshot, so no empty undo step is recorded.
        /// </summary>
        private void ExecuteDelete()
        {
            if (SelectedExist)
            {
                SaveStateOfVisualElements();
                DeleteSelected();
            }
            else if (HighlightedExist)
            {
                SaveStateOfVisualElements();
                DeleteHighlighted();
            }
            else
            {
                return;
            }
            RefreshOsdTexts();
            SetToolWindow();
        }

        /// <summary>
        /// Saves only when the server is not in read-only mode and the live list differs from the
        /// baseline. Any exception is written to the error log and not rethrown.
        /// </summary>
        private void ExecuteSave()
        {
            try
            {
                if (ClientMethods.CheckServerReadOnlyMode())
                {
                    ClientMethods.ShowMessageWindow(Translation.Texts.ReadOnlyMode);
                    return;
                }

                if (ChangesHasBeenMade)
                {
                    SaveChanges();
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("EditedShowPanel ExecuteSave: ", ex);
            }
        }

        private void CanCopyCutExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (InEditMode)
            {
                e.CanExecute = SelectedExist || HighlightedExist;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Paste is enabled only if the clipboard's Xaml text contains "CopyPasteContainer" at an
        /// index above 0; a match at position 0 does not count.
        /// </summary>
        private void CanPasteExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (InEditMode)
            {
                string text = Clipboard.GetData(DataFormats.Xaml) as string;
                if (text != null)
                {
                    e.CanExecute = text.IndexOf("CopyPasteContainer") > 0;
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// The null checks cover the light constructor, which creates no undo stack.
        /// </summary>
        private void CanUndoExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (InEditMode)
                if (undoRedoInstance != null)
                {
                    e.CanExecute = undoRedoInstance.CanUndo;
                }
            e.Handled = true;
        }

        private void CanRedoExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (InEditMode)
                if (undoRedoInstance != null)
                {
                    e.CanExecute = undoRedoInstance.CanRedo;
                }
            e.Handled = true;
        }

        private void CanSelectAllExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (InEditMode)
            {
                e.CanExecute = true;
            }
            e.Handled = true;
        }

        private void CanDeleteExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (InEditMode)
            {
                e.CanExecute = SelectedExist || HighlightedExist;
            }
            e.Handled = true;
        }

        private void CanSaveExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (InEditMode)
            {
                e.CanExecute = true;
            }
            e.Handled = true;
        }

        #endregion Commands

        #region Attaching and handling events

        /// <summary>
        /// Only the light constructor skips these handlers; the editing constructor attaches them
        /// once.
        /// </summary>
        private void MainCanvasHandlersAttaching()
        {
            this.MainCanvas.MouseLeftButtonDown += new MouseButtonEventHandler(MainCanvas_MouseLeftButtonDown);
            this.MainCanvas.MouseLeftButtonUp += new MouseButtonEventHandler(MainCanvas_MouseLeftButtonUp);
            this.MainCanvas.MouseMove += new MouseEventHandler(MainCanvas_MouseMove);
            this.MainCanvas.MouseLeave += new MouseEventHandler(MainCanvas_MouseLeave);
            this.MainCanvas.Drop += new DragEventHandler(MainCanvas_Drop);
        }

        /// <summary>
        /// Each press records the anchor, prepares selected elements for moving and resizing and,
        /// on a bare-canvas click without left Ctrl, clears the selection.
        /// </summary>
        private void MainCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (InEditMode)
            {
                this.oneCorner = e.GetPosition(MainCanvas);

                SetForMoving();
                SetForResizing();

                if (e.Source == MainCanvas && !Keyboard.IsKeyDown(Key.LeftCtrl))
                {
                    VisualElements.UnselectAll();
                }

                // Passing true sets itemClicked when something is selected, so the first drag step
                // records an undo snapshot.
                SetToolWindow(true);
            }
        }

        /// <summary>
        /// Acts only while the left button is down in edit mode; a pending tool window drag wins,
        /// then the first set mouse mode flag, and with none set the move draws the selection
        /// rectangle.
        /// </summary>
        private void MainCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && InEditMode)
            {
                System.Windows.Point newPosition = e.GetPosition(MainCanvas);

                if (ToolWindow.DoDrop)
                {
                    ToolWindow.SetDragAndDrop();
                    return;
                }

                if (DoMove)
                {
                    // The desired offset is clamped so the selection stays on the canvas; a zero
                    // vector means no move and no undo snapshot.
                    Vector desiredMoveOffset = GetMoveOffset(newPosition);
                    Vector possibleMoveOffset = GetPossibleMoveOffset(desiredMoveOffset);
                    if (possibleMoveOffset != default(Vector))
                    {
                        SaveStateIfNeeded();
                        Move(possibleMoveOffset);
                        if (!SelectedElementsList.Exists(x => x is ZoneElement)) // not for SSZone - problem with simulate of click and duble click
                        {
                            SetToolWindow();

                        }
                    }
                }
                else if (DoResize)
                {
                    SaveStateIfNeeded();
                    Resize(newPosition);
                    SetToolWindow();
                }
                else if (DoDragNode)
                {
                    // Node drags are applied only while the pointer is inside the canvas's Width
                    // and Height.
                    if (PointIsWithinCanvas(newPosition))
                    {
                        SaveStateIfNeeded();
                        DragNodeSelected(newPosition);
                    }
                }
                else if (DoZoneOperation)
                {
                    // Zone operations only record the undo snapshot here; the change itself is not
                    // made in this handler.
                    SaveStateIfNeeded();
                }
                else if (e.MouseDevice.LeftButton == MouseButtonState.Pressed) // because sometimes e.leftButton shows another state
                {
                    DoSelect = true;
                    DrawSelectionBorder(oneCorner, newPosition);
                }
            }
        }

        /// <summary>
        /// Button release and leaving the canvas end mouse operations the same way.
        /// </summary>
        private void MainCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            EndMouseOperations();
        }

        private void MainCanvas_MouseLeave(object sender, MouseEventArgs e)
        {
            EndMouseOperations();
        }

        /// <summary>
        /// Finishes any drag: zone points are updated, elements under the rectangle are selected,
        /// the rectangle is removed and all mode flags and direct-selection marks are reset.
        /// </summary>
        private void EndMouseOperations()
        {
            if (InEditMode)
            {
                updateZonePoints();

                SelectByBorder();
                RemoveBorder();
                DoMove = false;
                DoResize = false;
                DoDragNode = false;
                DoZoneOperation = false;
                DoSelect = false;
                SetIsDirectlySelectedToFalse();
                SetToolWindow();
            }
        }

        /// <summary>
        /// The undo snapshot is taken before the edit mode check, so a drop outside edit mode still
        /// pushes a state.
        /// </summary>
        private void MainCanvas_Drop(object sender, DragEventArgs e)
        {
            SaveStateOfVisualElements();

            if (InEditMode)
            {
                System.Windows.Point currentPoint = e.GetPosition(MainCanvas);

                // Only a List<VisualElement> payload is used; any other payload becomes null and
                // DrawNewVisualElements then does nothing.
                List<VisualElement> listVisualElementToDraw = e.Data.GetDataPresent(typeof(List<VisualElement>))
                ? e.Data.GetData(typeof(List<VisualElement>)) as List<VisualElement>
                : null;

                DrawNewVisualElements(listVisualElementToDraw, currentPoint);
            }
        }

        #endregion Attaching and handling events

        private void SetForMoving()
        {
            SelectedElementsList.ForEach(vE => vE.SetForMoving());
        }

        private void SetForResizing()
        {
            SelectedElementsList.ForEach(vE => vE.SetForResizing());
        }

        /// <summary>
        /// Refreshes the tool window's selection view and item count and re-expands it if a
        /// rubber-band drag collapsed it.
        /// </summary>
        private void SetToolWindow(bool clicked = false)
        {
            if (InEditMode)
            {
                if (SelectedExist)
                {
                    // With a selection, itemClicked takes the clicked argument, so calls without
                    // it clear any pending snapshot request.
                    itemClicked = clicked ? true : false;
                }
                ToolWindow.RefreshSelectedItems();

                ToolWindow.RefreshItemsCount();

                if (shouldExpan)
                {
                    ToolWindow.ExpanOrCollapse();
                    shouldExpan = false;
                }
            }
        }

        /// <summary>
        /// Selected zones of both types have their points updated when a mouse operation ends.
        /// </summary>
        private void updateZonePoints()
        {
            foreach (var item in SelectedElementsList)
            {
                if (item is VirtualZone)
                {
                    (item as VirtualZone).updatePoints();
                }
                else if (item is ZoneElement)
                {
                    (item as ZoneElement).updatePoints();
                }
            }
        }

        /// <summary>
        /// Selects filtered elements against the rectangle grown by 10 on each side. Example:
        /// margin (100, 50) and size 200 x 80 test the corners (90, 40) and (310, 140).
        /// </summary>
        private void SelectByBorder()
        {
            if (BorderIsVisible)
            {
                var left = border.Margin.Left;
                var top = border.Margin.Top;
                var width = border.Width;
                var height = border.Height;

                // Without left Ctrl the border replaces the selection; with it, the new hits are
                // added.
                if (!Keyboard.IsKeyDown(Key.LeftCtrl))
                {
                    VisualElements.UnselectAll();
                }

                foreach (VisualElement vE in VisualElements.OnlyFiltered())
                    vE.TryToSelect(new System.Windows.Point(left - 10, top - 10), new System.Windows.Point(left + width + 10, top + height + 10));
            }
        }

        private void RemoveBorder()
        {
            MainCanvas.Children.Remove(border);
        }

        private void SetIsDirectlySelectedToFalse()
        {
            VisualElements.ForEach(vE => vE.IsDirectlySelected = false);
        }

        /// <summary>
        /// Takes at most one snapshot per mouse press, on the first drag step.
        /// </summary>
        private void SaveStateIfNeeded()
        {
            if (itemClicked)
            {
                SaveStateOfVisualElements();
                itemClicked = false;
            }
        }

        private void Move(Vector moveOffset)
        {
            SelectedElementsList.ForEach(vE => vE.MoveBy(moveOffset));
        }

        /// <summary>
        /// Passes the total distance from the anchor, not the step since the last event. Example:
        /// press at (100, 100), pointer now at (130, 90) gives Resize(30, -10).
        /// </summary>
        private void Resize(System.Windows.Point newPosition)
        {
            ResizeSelected(newPosition.X - oneCorner.X, newPosition.Y - oneCorner.Y);
        }

        private void ResizeSelected(double x, double y)
        {
            SelectedElementsList.ForEach(vE => vE.Resize(x, y));
        }

        /// <summary>
        /// Takes offset coordinates of first selected element move and returns steped offset.
        /// </summary>
        private Vector GetMoveOffset(System.Windows.Point newPosition)
        {
            // The offset is measured from the element the user grabbed, found by
            // IsDirectlySelected; with none, the zero vector is returned and MouseMove skips the
            // move.
            double offsetX = 0;
            double offsetY = 0;

            VisualElement firstSelectedElement = VisualElements.FirstOrDefault(e => e.IsDirectlySelected);

            if (firstSelectedElement != null)
            {
                var currentOffsetOfFirstSelectedX = firstSelectedElement.Left;
                var currentOffsetOfFirstSelectedY = firstSelectedElement.Top;
                // The drag distance from the anchor and NETSTEP go to GetNewPointToStep;
                // subtracting the element's current Left and Top turns the returned point into a
                // move relative to where it is now, so each MouseMove adds only the remaining
                // step.
                PointD stepedPoint = firstSelectedElement.GetNewPointToStep(newPosition.X - oneCorner.X, newPosition.Y - oneCorner.Y, NETSTEP);

                offsetX = stepedPoint.X - currentOffsetOfFirstSelectedX;
                offsetY = stepedPoint.Y - currentOffsetOfFirstSelectedY;
            }

            return new Vector(offsetX, offsetY);
        }

        /// <summary>
        /// Returns offset vector take only width and height and steped
        /// </summary>
        private Vector GetPossibleMoveOffset(Vector desiredOffset)
        {
            // Shrinks the offset on each axis so the combined bounds of the selection after the
            // move stay inside the canvas Width and Height.
            if (SelectedElementsList.Count > 0)
            {
                Rect currentTotalBounds = SelectedElementsList.GetBoundsAfterMoveOffset(desiredOffset);

                double moveOffsetX; 
                double moveOffsetY;

                #region check Y offset

                if (desiredOffset.Y < 0)
                {
                    // Example: desired Y is -15 and the moved top would be -5, so the offset
                    // becomes -15 - (-5) = -10 and the top lands at 0.
                    moveOffsetY = currentTotalBounds.Top >= 0 ? desiredOffset.Y : desiredOffset.Y - currentTotalBounds.Top;
                }
                else
                {
                    moveOffsetY = currentTotalBounds.Bottom <= MainCanvas.Height ? desiredOffset.Y : desiredOffset.Y - currentTotalBounds.Bottom + MainCanvas.Height;
                }

                #endregion check Y offset

                #region check X offset

                if (desiredOffset.X < 0)
                {
                    moveOffsetX = currentTotalBounds.Left >= 0 ? desiredOffset.X : desiredOffset.X - currentTotalBounds.Left;
                }
                else
                {
                    // Example: canvas Width 800, desired X 20, moved right edge 810 gives 20 - 810
                    // + 800 = 10, so the right edge lands at 800.
                    moveOffsetX = currentTotalBounds.Right <= MainCanvas.Width ? desiredOffset.X : desiredOffset.X - currentTotalBounds.Right + MainCanvas.Width;
                }

                #endregion check X offset

                return new Vector(moveOffsetX, moveOffsetY);
            }

            // With nothing selected the zero vector is returned, which MouseMove treats as no
            // move.
            return default(Vector);
        }

        /// <summary>
        /// Clones an element and stores the given selection flag as WereSelected on the copy.
        /// </summary>
        private VisualElement GetVisualElementCopy(VisualElement source, bool sourceSelected)
        {
            VisualElement copy = source.CloneObject();
            copy.WereSelected = sourceSelected;

            // CurrentEventLogElement copies also get their event log copied from the source after
            // cloning.
            if (source is CurrentEventLogElement)
            {
                (copy as CurrentEventLogElement).CopyEventLogFrom(source as CurrentEventLogElement);
            }

            return copy;
        }

        /// <summary>
        /// Only selected zone elements of either zone type receive the node drag.
        /// </summary>
        private void DragNodeSelected(System.Windows.Point newPosition)
        {
            foreach (VisualElement vE in VisualElements)
            {
                if (vE is ZoneElement || vE is VirtualZone)
                {
                    if (vE.Selected)
                    {
                        vE.DragNode(newPosition);
                    }
                }
            }
        }

        /// <summary>
        /// Normalizes the two corners into a top-left margin and positive size. Example: anchor
        /// (300, 200) and pointer (100, 50) give margin (100, 50) with width 200 and height 150.
        /// </summary>
        private void DrawSelectionBorder(System.Windows.Point oneCorner, System.Windows.Point secondCorner)
        {
            if (InEditMode)
            {
                double x = oneCorner.X;
                double y = oneCorner.Y;

                if (!MainCanvas.Children.Contains(border))
                {
                    MainCanvas.Children.Add(border);
                }

                if (oneCorner.X > secondCorner.X)
                {
                    x = secondCorner.X;
                }
                if (oneCorner.Y > secondCorner.Y)
                {
                    y = secondCorner.Y;
                }
                border.Margin = new Thickness(x, y, 0, 0);

                border.Width = Math.Abs(oneCorner.X - secondCorner.X);
                border.Height = Math.Abs(oneCorner.Y - secondCorner.Y);
                border.Visibility = Visibility.Visible;

                // Once either side exceeds 20 pixels, the tool window is collapsed so it does not
                // cover the rubber band.
                if (border.Height > 20 || border.Width > 20)
                {
                    HideToolWindow();
                }
            }
        }

        /// <summary>
        /// Collapses only an expanded window and sets shouldExpan, so SetToolWindow reopens it
        /// later.
        /// </summary>
        private void HideToolWindow()
        {
            if (InEditMode && ToolWindow.Expanded)
            {
                ToolWindow.ExpanOrCollapse();
                shouldExpan = true;
            }
        }

        /// <summary>
        /// Adds dropped or replaced elements. A default (0, 0) position means no position: elements
        /// keep their own Left and Top with offset 0, which also happens for a drop exactly at (0,
        /// 0).
        /// </summary>
        private void DrawNewVisualElements(List<VisualElement> listVisualElementsToDraw, System.Windows.Point currentPosition = default(System.Windows.Point))
        {
            if (listVisualElementsToDraw != null)
            {
                // This local counter hides the paste field and rises only for elements actually
                // added, giving offsets 0, 0.01, 0.02 and so on.
                int offsetIndex = 0;
                exceededMaxDisplayElementsPerPanel = false;
                foreach (VisualElement vE in listVisualElementsToDraw)
                {
                    double offset = 0;

                    if (currentPosition != default(System.Windows.Point))
                    {
                        // The drop point is clamped to the canvas's actual size, so an element
                        // never starts beyond the right or bottom edge.
                        vE.Left = Math.Min(currentPosition.X, MainCanvas.ActualWidth);
                        vE.Top = Math.Min(currentPosition.Y, MainCanvas.ActualHeight);
                        offset = offsetIndex * 0.01;
                    }

                    // Relative values follow from the absolute ones. Example: Left 400 on an
                    // 800-pixel-wide canvas gives RelativeLeft 0.5.
                    vE.RelativeLeft = vE.Left / MainCanvas.ActualWidth;
                    vE.RelativeTop = vE.Top / MainCanvas.ActualHeight;

                    if (CanAddElement(vE))
                    {
                        VisualElementInitParameters initParameters = new VisualElementInitParameters(ShownPanel, VisualElementInitMode.AddNew, offset);
                        Add(vE, initParameters);
                        offsetIndex++;
                    }
                }

                if (exceededMaxDisplayElementsPerPanel)
                {
                    ClientMethods.ShowMessageWindow(Translation.dictionary.Instance["ExceedMaximumNumberOfDisplayElementsPerPanel"]);
                }

                // The tool window is told the drag has finished, even when every element was
                // refused.
                ToolWindow.DragedOver();

            }
        }

        /// <summary>
        /// A PlayElement is allowed only when the panel has none; a DisplayElement only while fewer
        /// than 16 exist; any other type is allowed.
        /// </summary>
        private bool CanAddElement(VisualElement vE)
        {
            if (vE is PlayElement)
            {
                bool canAdd = VisualElements.OfType<PlayElement>().Count() == 0;
                return canAdd;
            }
            if (vE is DisplayElement)
            {
                bool canAdd = VisualElements.OfType<DisplayElement>().Count() < maxDisplayElementsPerPanel;
                // During paste or drop loops the count only grows, so once a DisplayElement is
                // refused every later one is refused too and the flag stays set.
                exceededMaxDisplayElementsPerPanel = !canAdd;
                return canAdd;
            }
            return true;
        }

        /// <summary>
        /// Add element to model and canvas
        /// </summary>
        private void Add(VisualElement vE, VisualElementInitParameters initParameters)
        {
            // A null element is ignored. The element is put into the list before Init runs with
            // the given init parameters.
            if (vE != null)
            {
                VisualElements.Add(vE);
                vE.Init(initParameters);
            }
        }

        #region undoRedo - Helpers

        /// <summary>
        /// Refreshes the on-screen text of every DisplayElement in the panel.
        /// </summary>
        private void RefreshOsdTexts()
        {
            foreach (DisplayElement e in VisualElements.OfType<DisplayElement>())
            {
                e.RefreshOsdText();
            }
        }

        /// <summary>
        /// Rebuilds the canvas from a snapshot: all current elements are deleted, the snapshot
        /// clones are added as they are, the stored type and name filters are reapplied with no
        /// layer filter, and the selection saved in WereSelected is restored.
        /// </summary>
        private void SetStateOfVisualElements(List<VisualElement> state)
        {
            VisualElements.SelectAll();
            DeleteSelected();
            AddElements(state);
            FilterElements(filteringElement, filteringString, 0);
            VisualElements.SelectIfWereSelected();
        }

        /// <summary>
        /// The list is taken before unselecting, since SelectedElementsList is computed from the
        /// Selected flags.
        /// </summary>
        private void DeleteSelected()
        {
            var elementsToDelete = SelectedElementsList;
            VisualElements.UnselectAll();
            foreach (VisualElement vE in elementsToDelete)
            {
                vE.Delete();
            }
        }

        private void AddElements(List<VisualElement> elementsToAdd)
        {
            foreach (VisualElement vE in elementsToAdd)
            {
                VisualElementInitParameters initParameters = new VisualElementInitParameters(ShownPanel, VisualElementInitMode.LoadAsItIs);
                this.Add(vE, initParameters);
            }
        }

        #endregion undoRedo - Helpers

        #region undoRedo

        /// <summary>
        /// Same pattern as DeleteSelected, driven by the Highlighted flag instead.
        /// </summary>
        private void DeleteHighlighted()
        {
            var elementsToDelete = HighlightedElementsList;
            VisualElements.UnhighlightAll();
            foreach (VisualElement vE in elementsToDelete)
            {
                vE.Delete();
            }
        }

        /// <summary>
        /// Renders the canvas to a PNG sized to its content bounds at 96 DPI, uploads it under the
        /// given name and, on success, points the panel's background bitmap id at its bitmap id.
        /// </summary>
        private void SaveBackgroundWithElements(string filename)
        {
            // Bounds of drawing visual = bounds of all items rendered
            Rect nextContentSize = VisualTreeHelper.GetContentBounds(MainCanvas);
            // Descendant bounds decide where the canvas drawing is placed inside the bitmap.
            Rect forMinXAndY = VisualTreeHelper.GetDescendantBounds(MainCanvas);

            RenderTargetBitmap target = new RenderTargetBitmap((int)nextContentSize.Width, (int)nextContentSize.Height, 96, 96, PixelFormats.Pbgra32);
            DrawingVisual drawingVisual = new DrawingVisual();
            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
            {
                // A VisualBrush of the canvas fills a rectangle spanning the bottom-left and
                // top-right corners of the descendant bounds, which is the same rectangle as those
                // bounds.
                drawingContext.DrawRectangle(new VisualBrush(MainCanvas), null, new Rect(forMinXAndY.BottomLeft, forMinXAndY.TopRight));
            }
            target.Render(drawingVisual);
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            BitmapFrame outputFrame = BitmapFrame.Create(target);
            encoder.Frames.Add(outputFrame);

            TransferedFile file = new TransferedFile();
            file.BufferFromImage(encoder);
          
            bool isBitmapSaved = false;

            // Images longer than 10,000,000 are not sent, and the panel's bitmap ids then stay
            // unchanged.
            if (file.FileLength <= 10000000) 
            {
                isBitmapSaved = MessagesSender.Instance.SaveBitmapImage(file, filename);
            }
                

            if (isBitmapSaved)
            {
                panel.BitmapBackgroundId = panel.BitmapId;
            }
        }

        /// <summary>
        /// Creates net from elements drawings and adds it to oppacity mask of background origin image.
        /// </summary>
        public DrawingBrush CreateBackgroundTileUsingGeometry(int netStep = NETSTEP)
        {
            // Builds the edit mode background: the panel image, with a red layer above it that
            // shows only through a tiled dot mask, gives a dotted grid every netStep pixels. The
            // panel must have a BackgroundImageSource, since its size is read.
            var originalImageSource = ShownPanel.BackgroundImageSource;
            DrawingBrush result = new DrawingBrush();

            // net of one point with one maze
            GeometryDrawing assertionNetOneSquareFilling =
                new GeometryDrawing(Brushes.Transparent, null, new RectangleGeometry(new Rect(0, 0, netStep, netStep)));
            // Each tile is a transparent netStep square plus a single opaque black pixel, and the
            // tiling repeats it every netStep pixels.
            GeometryDrawing assertionNetOnePointWithBlackColor =
                new GeometryDrawing(new SolidColorBrush(Colors.Black), null,
                                new RectangleGeometry(new Rect(netStep, netStep, 1, 1)));
            DrawingGroup assertionNetDrawingGroup = new DrawingGroup();
            assertionNetDrawingGroup.Children.Add(assertionNetOneSquareFilling);
            assertionNetDrawingGroup.Children.Add(assertionNetOnePointWithBlackColor);
            DrawingBrush assertionNetDrawingBrush = new DrawingBrush();
            assertionNetDrawingBrush.Drawing = assertionNetDrawingGroup;
            assertionNetDrawingBrush.TileMode = TileMode.Tile;
            assertionNetDrawingBrush.Viewport = new Rect(0, 0, netStep, netStep);
            assertionNetDrawingBrush.ViewportUnits = BrushMappingMode.Absolute;

            // background mask
            GeometryDrawing backgroundDrawingComponent =
                    new GeometryDrawing(Brushes.Red, null, new RectangleGeometry(new Rect(0, 0, originalImageSource.Width, originalImageSource.Height)));
            // The red rectangle covers the whole image but the opacity mask keeps it only where
            // the mask is opaque, so with step 10 one red dot shows per 10 x 10 cell.
            DrawingGroup drawingGroupBackgroundOppacityMask = new DrawingGroup();
            drawingGroupBackgroundOppacityMask.Children.Add(backgroundDrawingComponent);
            drawingGroupBackgroundOppacityMask.OpacityMask = assertionNetDrawingBrush;

            // adding background image and opacity mask
            DrawingGroup groupOfImageAndGroupMask = new DrawingGroup();
            // The image goes in first so the masked red layer is drawn above it.
            groupOfImageAndGroupMask.Children.Add(new ImageDrawing(originalImageSource, new Rect(0, 0, originalImageSource.Width, originalImageSource.Height)));
            groupOfImageAndGroupMask.Children.Add(drawingGroupBackgroundOppacityMask);

            result.Drawing = groupOfImageAndGroupMask;
            result.TileMode = TileMode.Tile;
            // The finished brush is tiled over the canvas's current actual size, which must be
            // laid out before edit mode starts.
            result.Viewport = new Rect(0, 0, MainCanvas.ActualWidth, MainCanvas.ActualHeight);
            result.ViewportUnits = BrushMappingMode.Absolute;
            return result;
        }

        /// <summary>
        /// Renders the background image scaled to the canvas with a 1-pixel black dot every netStep
        /// pixels from netStep onward. Example: width 35 with step 10 puts dots at x = 10, 20 and
        /// 30.
        /// </summary>
        private ImageBrush GetNet(int netStep)
        {
            DrawingVisual drawingVisual = new DrawingVisual();
            int width = (int)MainCanvas.ActualWidth;
            int height = (int)MainCanvas.ActualHeight;
            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
            {
                drawingContext.DrawImage(ShownPanel.BackgroundImageSource, new Rect(0, 0, width, height));
                for (int x = netStep; x < width; x = x + netStep)
                {
                    for (int y = netStep; y < height; y = y + netStep)
                    {
                        drawingContext.DrawRectangle(new SolidColorBrush(Colors.Black), new Pen(new SolidColorBrush(Colors.White), 0.1), new Rect(x, y, 1, 1));
                    }
                }
            }

            RenderTargetBitmap bmp = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bmp.Render(drawingVisual);

            return new ImageBrush(bmp);
        }

        #endregion undoRedo

        /// <summary>
        /// The selection rectangle gets a red outline and a red fill at 0.1 opacity, and starts
        /// hidden.
        /// </summary>
        private void SetBorder()
        {
            border.BorderBrush = new SolidColorBrush(Colors.Red);
            border.Background = new SolidColorBrush(Colors.Red);
            border.Background.Opacity = 0.1;
            border.BorderThickness = new Thickness(1);
            border.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Replaces the selected or highlighted elements with the given ones, with an undo
        /// snapshot, then adds the new ones at their own positions and selects them.
        /// </summary>
        private void ChangeVisualElements(List<VisualElement> newVisualElements)
        {
            ExecuteDelete();

            // Marking the new elements as WereSelected makes SelectIfWereSelected select them once
            // they are added.
            newVisualElements.ForEach(ve => ve.WereSelected = true);
            DrawNewVisualElements(newVisualElements);
            VisualElements.SelectIfWereSelected();
            SetToolWindow();
        }

        /// <summary>
        /// Each StartEditMode creates a new tool window and a new mediator for it.
        /// </summary>
        private void InitToolWindow(Action onExitEditMode)
        {
            ToolWindow = ClientMethods.GetNewToolWindow();
            EditedPanelMediator mediator = new EditedPanelMediator(this, onExitEditMode);
            ToolWindow.Init(mediator);
        }

        /// <summary>
        /// The last type and name filters are kept so SetStateOfVisualElements can reapply them
        /// after undo or redo.
        /// </summary>
        private VisualElement filteringElement;
        private string filteringString;

        /// <summary>
        /// Splits the non-hidden elements into shown and hidden by up to three filters applied one
        /// after another: type, name and layer. A null type, null name or layer 0 skips that
        /// filter, so all three unset show every non-hidden element.
        /// </summary>
        private void FilterElements(VisualElement elementToFilter, string elementName, sbyte layerNb)
        {
            // keep filtering
            filteringElement = elementToFilter;
            filteringString = elementName;

            List<VisualElement> elementsToFilter = VisualElements.Where(x => !x.IsHidden).ToList();
            List<VisualElement> wholeElementsToShow = elementsToFilter;
            List<VisualElement> elementsToHide = new List<VisualElement>();

            if (elementToFilter != null)
            {
                // Plain device elements, neither display nor measure elements, match other plain
                // device elements whose _AppObject has the same runtime type; any other element
                // matches only elements of exactly its own runtime type.
                if (elementToFilter is DeviceElement && !(elementToFilter is DisplayElement) && !(elementToFilter is MeasureElement))
                {
                    var allDeviceElementsList = elementsToFilter.OfType<DeviceElement>();
                    var listWithoutMeasureElements = allDeviceElementsList.Except(allDeviceElementsList.OfType<MeasureElement>());
                    wholeElementsToShow = listWithoutMeasureElements.Except(listWithoutMeasureElements.OfType<DisplayElement>()).Where(x => x._AppObject.GetType() == (elementToFilter as DeviceElement)._AppObject.GetType()).ToList<VisualElement>();
                }
                else
                {
                    wholeElementsToShow = elementsToFilter.Where(x => x.GetType() == elementToFilter.GetType()).ToList();
                }
                elementsToHide = elementsToFilter.Except(wholeElementsToShow).ToList();
            }

            if (elementName != null)
            {
                // The name filter is a case-insensitive substring test on TranslatedTypeName.
                // Example: "abc" matches "xABCy".
                wholeElementsToShow = wholeElementsToShow.Where(x => x.TranslatedTypeName.IndexOf(elementName, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
                // Each stage recomputes the hidden set from all candidates, so an element removed
                // by any earlier stage stays hidden.
                elementsToHide = elementsToFilter.Except(wholeElementsToShow).ToList();
            }

            if (layerNb != 0)
            {
                wholeElementsToShow = wholeElementsToShow.Where(x => x.LayerNb == layerNb).ToList();
                elementsToHide = elementsToFilter.Except(wholeElementsToShow).ToList();
            }

            wholeElementsToShow.ForEach(x => x.SetVisibilityFilter(true));
            elementsToHide.ForEach(x => x.SetVisibilityFilter(false));

            // The tool window is refreshed since hidden elements may change what it shows as
            // selected.
            ToolWindow.RefreshSelectedItems();
        }

        #endregion Private Methods

        /// <summary>
        /// Bounds are inclusive and use the canvas's Width and Height, not its actual rendered
        /// size.
        /// </summary>
        private bool PointIsWithinCanvas(System.Windows.Point p)
        {
            return p.X >= 0 && p.X <= MainCanvas.Width && p.Y >= 0 && p.Y <= MainCanvas.Height;
        }

        #region EditedPanelMediator

        /// <summary>
        /// Hands the tool window delegates into this editor: save, undo snapshot on property
        /// changes, type replacement, exit, filtering, the full command bindings and the live
        /// element list.
        /// </summary>
        private class EditedPanelMediator : IEditedPanelMediator
        {
            public Action PropertyIsChangingAction { get; private set; }

            public Action SaveAction { get; private set; }

            public Action<List<VisualElement>> ChangeTypeOccuredAction { get; private set; }

            public Action ExitAction { get; private set; }

            public List<CommandBinding> CommandBindings { get; private set; }

            public List<VisualElement> VisualElements { get; private set; }
            public Action<VisualElement, string, sbyte> FilterElements { get; private set; }

            internal EditedPanelMediator(EditedShownPanel editedShownPanel, Action onExitEditMode)
            {
                SaveAction = editedShownPanel.ExecuteSave;
                // The tool window calls this before it changes a property, so each property edit
                // becomes one undo step.
                PropertyIsChangingAction = editedShownPanel.SaveStateOfVisualElements;
                ChangeTypeOccuredAction = editedShownPanel.ChangeVisualElements;
                ExitAction = onExitEditMode;
                CommandBindings = editedShownPanel.ApplicationCommandsBindings;
                // The mediator stores the list object returned by ShownPanel.LVisualElements at
                // construction, not a snapshot.
                VisualElements = editedShownPanel.VisualElements;
                FilterElements = editedShownPanel.FilterElements;
            }
        }

        #endregion EditedPanelMediator
    }
}
