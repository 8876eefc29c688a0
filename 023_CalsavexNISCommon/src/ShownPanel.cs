/*
 * Shows one panel on a WPF canvas that has a scroll viewer and a minimap. It loads the panel's
 * background and visual elements, sizes the canvas to fit the viewport, and zooms to a chosen
 * element through an animation mediator. Edit-mode work is handed to EditedShownPanel. Load has to
 * run before the background, minimap and reload methods, because they read the stored panel.
 * Element animation calls are forwarded to a private ElementAnimator.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Input;
using Calsavex.NIS.Common.ClientSide;
using System.Windows.Media;
using System.Linq;
using Calsavex.NIS.Common.Controls;

namespace Calsavex.NIS.Common
{
    public class ShownPanel : IElementAnimator
    {
        /// <summary>
        /// Receives the StartElementAnimation and StopElementAnimation calls that this class
        /// forwards.
        /// </summary>
        ElementAnimator _elementAnimator;
        #region props
        internal ImageSource BackgroundImageSource
        {
            // Returns the brush set by ChangeBackground; before Load has run, background is null.
            get { return background.ImageSource; }
        }
        internal EditedShownPanel EditedShownPanel { get; private set; }
        ScrollViewer MainScrollViewer;
        MinimapControl Minimap;
        internal int MonitorNb { get; private set; }
        internal Canvas MainCanvas { get; private set; }
        internal List<VisualElement> LVisualElements { get; private set; }
        internal double ZoomValue { get; private set; }
        public long PanelId { get; private set; }
        public string Name { get; private set; }
        public bool InEditMode => this.EditedShownPanel.InEditMode;
        internal bool ElementsRefreshingNotNeeded { get; set; }
        /// <summary>
        /// The loaded panel's pixel size; ChangeBackground sets it and GetUniformedSize reads it.
        /// </summary>
        System.Windows.Size panelSize;
        ShownPanelAnimationMediator animationMediator;
        private ImageBrush background;
        Panel panel;
        public List<CommandBinding> ApplicationCommandBindings => this.EditedShownPanel.ApplicationCommandsBindings;

        #endregion

        #region constructors

        /// <summary>
        /// Registers this panel with the shared ShownPanels instance; Remove undoes that
        /// registration.
        /// </summary>
        public ShownPanel(Calsavex.NIS.Common.Controls.PanelWithMinimapControl panelWithMinimap, int monitorNumber)
        {
            this.Name = string.Empty;
            this.MainCanvas = panelWithMinimap.MainCanvas;
            this.MainScrollViewer = panelWithMinimap.MainScrollViewer;
            this.Minimap = panelWithMinimap.MainMinimap;
            this.LVisualElements = new List<VisualElement>();
            this.ZoomValue = 1;
            this.MonitorNb = monitorNumber;
            ShownPanels.Instance.Add(this);
            this.animationMediator = new ShownPanelAnimationMediator(panelWithMinimap, this);
            this.EditedShownPanel = new EditedShownPanel(this, this.MainCanvas);
            this._elementAnimator = new ElementAnimator();
        }

        /// <summary>
        /// Sets only the canvas, the element list and the editor; the scroll viewer, minimap,
        /// animator and mediator are left unset by this constructor.
        /// </summary>
        public ShownPanel(Canvas canvas, params VisualElement[] visualElements)
        {
            this.MainCanvas = canvas;
            this.LVisualElements = new List<VisualElement>(visualElements);
            this.EditedShownPanel = new EditedShownPanel(this);
        }
        #endregion

        #region public functions
        public void SetViewLocation(long pointId, double zoomValue)
        {
            System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();
            watch.Start();
            this.Minimap.Visibility = Visibility.Visible;
            System.Windows.Point viewLocation = this.GetCenterPoint;
            // An id of -1 means there is no target, and the view centres on the canvas instead.
            if (pointId != -1)
            {
                bool find = false;

                foreach (VisualElement vE in LVisualElements)
                {
                    if (vE.Id == pointId)
                    {
                        find = true;
                    }
                    else if (vE is DeviceElement)
                    {
                        DeviceElement dE = vE as DeviceElement;
                        if (dE._AppObject != null)
                        {
                            // A device also matches when its application object has the requested
                            // id, so pointId may be either a visual or an object id.
                            if (dE._AppObject.Id == pointId)
                            {
                                find = true;
                            }
                        }
                    }
                    if (find)
                    {
                        // Centres on the first match: an element at Left 100 with Width 40 gives
                        // an x of 120.
                        viewLocation = new System.Windows.Point(vE.Left + vE.Width / 2, vE.Top + vE.Height / 2);
                        break;
                    }
                }
            }
            animationMediator.DoZoom(zoomValue, viewLocation);

            // The elapsed time is only written to the console.
            Console.WriteLine("set view loc " + watch.ElapsedMilliseconds);
            watch.Stop();
        }

        public bool HasVisualElementOfType<T>()
        {
            return this.LVisualElements.Exists(x => x is T);
        }

        public void RefreshThePanelVisualElements(List<VisualElement> vElements)
        {
            // The editor is updated before the canvas is rebuilt from the same list.
            this.EditedShownPanel.RefreshTheVisualElements(vElements);
            this.ReloadCanvasAndElements(vElements);
        }

        public void ExitEditMode()
        {
            try
            {
                // With unsaved changes the user is asked: yes saves unless the server is
                // read-only, in which case a message is shown; no reverts to the last saved
                // elements.
                if (this.EditedShownPanel.ChangesHasBeenMade)
                {
                    if (this.WantSaveChanges)
                    {
                        if (!ClientMethods.CheckServerReadOnlyMode())
                            this.EditedShownPanel.SaveChanges();
                        else
                        {
                            ClientMethods.ShowMessageWindow(Translation.Texts.ReadOnlyMode);
                        }
                    }
                    else
                    {
                        this.RevertChanges();
                    }
                }
                // The background refresh runs whether or not changes were saved, after a layout
                // pass so that sizes are current.
                if (this.EditedShownPanel.BackgroundWithElementsNeedsRefresh)
                {
                    this.MainCanvas.UpdateLayout();
                    this.EditedShownPanel.RefreshBackgroundWithElements();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so the caller always continues.
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("EditedShownPanel ExitEditMode: ", ex);
            }
        }

        public void RevertChanges()
        {
            RefreshThePanelVisualElements(this.EditedShownPanel.LastSavedLVisualElements);
        }

        public void Load(Panel panelToLoad)
        {
            System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();


            watch.Start();
            // The panel is stored before ChangeBackground and RefreshMinimap run, because both
            // read this.panel.
            this.PanelId = panelToLoad.Id;
            this.Name = panelToLoad.Name;
            this.panel = panelToLoad;
            this.animationMediator.LoadPanel(this.panel);
            this.ChangeBackground();

            RefreshMinimap();
            this.ReloadCanvasAndElements(panel.LVisulaElements);
            this.MainScrollViewer.Focus();
            this.EditedShownPanel.Load(panel);
        }

        public void StartEditMode(Action onExitEditMode)
        {
            this.EditedShownPanel.StartEditMode(onExitEditMode);
        }

        public void CloseEditMode()
        {
            this.EditedShownPanel.CloseEditMode();
            // Puts the loaded background brush back on the canvas after edit mode ends.
            this.MainCanvas.Background = this.background;
        }

        public void Remove()
        {
            lock (this)
            {
                this.MainCanvas.Children.Clear();
                ShownPanels.Instance.Remove(this);
            }
        }

        public void ReloadBackground()
        {
            ChangeBackground();
            ReloadCanvasAndElements();
            RefreshMinimap();
        }

        public void ReloadCanvasAndElements(List<VisualElement> visualElements)
        {
            // Runs on the UI dispatcher. The canvas is cleared and resized, the old elements are
            // unloaded, and a binary deep copy of the given list becomes LVisualElements and is
            // initialised, so the caller's objects are never placed on the canvas themselves.
            Tools.DispatcherInvoke(() =>
            {

                System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();
                watch.Start();
                MainCanvas.Children.Clear();
                Console.WriteLine("after clear " + watch.ElapsedMilliseconds);
                watch.Restart();

                RefreshCanvasSize();
                Console.WriteLine("after refresh " + watch.ElapsedMilliseconds);
                watch.Restart();

                UnloadElements();

                Console.WriteLine("after unload " + watch.ElapsedMilliseconds);
                watch.Restart();

                LVisualElements = Cloner.CloneBinary(visualElements);
                Console.WriteLine("after clone " + watch.ElapsedMilliseconds);
                watch.Restart();

                ShowElements(this.LVisualElements);

                Console.WriteLine("after show " + watch.ElapsedMilliseconds);
                watch.Restart();

            }, System.Windows.Threading.DispatcherPriority.Normal);
        }

        public void ReloadCanvasAndElements()
        {
            // Reuses the current list: it is unloaded, cloned into a new list, and the clone is
            // initialised again.
            ReloadCanvasAndElements(LVisualElements);
        }

        public List<T> GetElementsOfType<T>()
        {
            return this.LVisualElements.OfType<T>().ToList();
        }

        public void StartElementAnimation(IAnimatableElement element)
        {
            this._elementAnimator.StartElementAnimation(element);
        }

        public void StopElementAnimation(IAnimatableElement element)
        {
            this._elementAnimator.StopElementAnimation(element);
        }

        public void SetToolWindowVisibility(bool isVisible)
        {
            this.EditedShownPanel.SetToolWindowVisibility(isVisible);
        }
        #endregion

        #region private functions
        internal VisualElement FindElementById(long id)
        {
            return this.LVisualElements.FirstOrDefault(v => v.Id == id);
        }
        private void ShowElements(List<VisualElement> visualElements)
        {
            // Every element is initialised as stored, with a zero offset value.
            var veInitParameters = new VisualElementInitParameters(this, VisualElementInitMode.LoadAsItIs, 0.0);
            visualElements.ForEach(vE => { vE.Init(veInitParameters); });
        }

        private void UnloadElements()
        {
            this.LVisualElements.ForEach((vE) => { vE.Unload(); });
        }

        private void ChangeBackground()
        {
            var pixelCoordinates = panel.PixelSize;
            this.panelSize = new System.Windows.Size(pixelCoordinates.Width, pixelCoordinates.Height);
            var canvasSize = this.GetUniformedSize();

            var rf = ClientSide.ClientSide.Instance.RenderFactor;
            // The background is rendered at canvas size times the render factor: a 1000x500 canvas
            // with factor 2 gives 2000x1000.
            this.background = this.panel.ObtainBackground(rf * canvasSize.Width, rf * canvasSize.Height);
            this.MainCanvas.Background = background;
        }

        internal void RefreshMinimap()
        {
            ImageBrush imageBrush = null;
            // Element backgrounds take precedence over the minimap background; when neither is
            // set, null is passed to the minimap.
            if (this.panel.IsBackgroundElements)
            {
                imageBrush = this.panel.BackgroundElements;
            }
            else if (this.panel.IsBackgroundMinimap)
            {
                imageBrush = this.panel.ObtainBackground(this.Minimap.Width, this.Minimap.Height);
            }
            this.Minimap.Refresh(imageBrush);
        }

        private void RefreshCanvasSize()
        {
            // The canvas is resized only when the viewport is wider than 500 units; otherwise it
            // keeps its previous size.
            if (this.MainScrollViewer.ActualWidth > 500)
            {
                var size = this.GetUniformedSize();
                this.MainCanvas.Width = size.Width;
                this.MainCanvas.Height = size.Height;
            }
        }

        /// <summary>
        /// Fits the panel into the viewport while keeping its aspect ratio. A 2000x1000 panel
        /// (ratio 2.0) in an 800x600 viewport (ratio 1.33) is limited by width, with factor 0.4,
        /// giving 800x400.
        /// </summary>
        private System.Windows.Size GetUniformedSize()
        {
            var panelProportion = this.panelSize.Width / this.panelSize.Height;
            var viewPortProportion = this.MainScrollViewer.ActualWidth / this.MainScrollViewer.ActualHeight;
            double factor;

            if (panelProportion > viewPortProportion)
            {
                factor = this.MainScrollViewer.ActualWidth / this.panelSize.Width;
                return new System.Windows.Size(this.MainScrollViewer.ActualWidth, this.panelSize.Height * factor);
            }

            // Height-limited case: a 1000x1000 panel in an 800x600 viewport gets factor 0.6,
            // giving 600x600.
            factor = this.MainScrollViewer.ActualHeight / this.panelSize.Height;

            return new System.Windows.Size(this.panelSize.Width * factor, this.MainScrollViewer.ActualHeight);
        }

        System.Windows.Point GetCenterPoint
        {
            get
            {
                return new System.Windows.Point(this.MainCanvas.Width / 2,
                                                this.MainCanvas.Height / 2);
            }
        }

        /// <summary>
        /// Each read opens a modal dialog, so ExitEditMode reads it only once.
        /// </summary>
        bool WantSaveChanges
        {
            get
            {
                return ClientMethods.ShowMessageWindowWithResult(Translation.dictionary.Instance["Do you want to save changes?"], Translation.dictionary.Instance["TORLAREN"])
                    == System.Windows.MessageBoxResult.Yes;
            }
        }

        internal void OnZoomChanged(double newZoom)
        {
            this.ZoomValue = newZoom;
            // Only selected virtual zones are told about the new zoom.
            foreach (VirtualZone virtualZone in this.GetElementsOfType<VirtualZone>().Where(x => x.Selected))
            {
                virtualZone.OnZoomChanged();
            }
        }
        #endregion
    }
}
