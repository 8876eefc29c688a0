/*
 * Hosts either a device tree or a property editor in the `main` container and swaps between them
 * as the mediator's selection changes. Init must run first: it stores the mediator, copies its
 * command bindings, builds a fresh Devices tree through Show and pushes element counts into that
 * tree. Prop events, the buttons and the filter controls all forward to the mediator, which owns
 * the visual elements, saving, exit and filtering. A view-type combo rebuilds the tree with or
 * without an AppObjectByLogicalParentsProvider when Polon 6000 zones or lines are present. Expand
 * and collapse are driven by storyboards from resources and tracked in `expanded`.
 */
namespace Calsavex.NIS.Client
{
    #region Using Directives

    using Calsavex.NIS.Client.Controls;
    using Calsavex.NIS.Common;
    using Calsavex.NIS.Common.Helpers;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Diagnostics;

    #endregion Using Directives

    /// <summary>
    /// Окно "Инструменты", вмещающее в себя дерево объектов и свойства выбранного элемента.
    /// </summary>
    public partial class ToolWindow : ToolWindowBase, IToolWindow
    {
        #region Private Fields

        /// <summary>
        /// Set only by Init; the prop event lambdas and the filter handlers dereference it, so they
        /// throw if they run before Init.
        /// </summary>
        private IEditedPanelMediator editedPanelMediator;
        /// <summary>
        /// Starts false, so on the first Show the SelectedIndex changes made by AddViewType do not
        /// rebuild the tree; Show sets it true afterwards, and nothing here sets it back to false.
        /// </summary>
        private bool CanSetPolonViewType;
        /// <summary>
        /// Replaced by a new instance on every Show call, which also puts it back into `main`.
        /// </summary>
        private Controls.Devices devices;

        #endregion Private Fields

        #region Public Methods

        /// <summary>
        /// Инициализация медиатора.
        /// </summary>
        /// <param name="editPanelMediator">Медиатор.</param>
        public void Init(IEditedPanelMediator editPanelMediator)
        {
            this.editedPanelMediator = editPanelMediator;
            // AddRange appends, so each Init call adds the mediator's bindings again.
            this.CommandBindings.AddRange(editedPanelMediator.CommandBindings);
            // Show must come before RefreshItemsCount because Show creates `devices`, which
            // RefreshItemsCount uses.
            Show();
            RefreshItemsCount();
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Looked up on every read, so RefreshTitle gets the current translation; the dependency
        /// property default below captures it once, when the type is initialized.
        /// </summary>
        private static string DefaultTitle
        {
            get { return Translation.dictionary.Instance["Tools window"]; }
        }

        #endregion Private Methods

        #region Construction

        public static readonly DependencyProperty TitleContentProperty =
            DependencyProperty.Register("TitleContent", typeof(string), typeof(ToolWindow), new PropertyMetadata(DefaultTitle));

        public string TitleContent
        {
            get { return (string)GetValue(TitleContentProperty); }
            set { SetValue(TitleContentProperty, value); }
        }

        /// <summary>
        /// Starts true, which matches the arrow's initial 0-degree rotation set up in
        /// ExpanOrCollapse.
        /// </summary>
        bool expanded = true;
        Prop prop = new Prop();

        public ToolWindow()
        {
            InitializeComponent();
            buttonSave.Content = Translation.dictionary.Instance["Save"];
            buttonExit.Content = Translation.dictionary.Instance["Exit"];
            FilterByNameLabel.Content = Translation.dictionary.Instance["Filter by name"];
            FilterByNameButton.Content = Translation.dictionary.Instance["FilterFiltruj"];

            // The lambdas read editedPanelMediator when the events fire, not at construction, so
            // they work once Init has assigned it.
            prop.PropertyIsChanging += (s, e) => this.editedPanelMediator.PropertyIsChangingAction();
            prop.ChangeTypeOccured += (s, e) => this.editedPanelMediator.ChangeTypeOccuredAction(e.NewVisualElements);

            nComboBoxViewType.Title = Translation.dictionary.Instance["Select view type"];
            nComboBoxViewType.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Picks the view-type items from whether the objects include a Polon6000Zone, a
        /// Polon6000Line, both or neither. Items are only ever appended here, so repeated calls
        /// keep older entries and the existence checks prevent duplicates.
        /// </summary>
        private void AddViewType(List<AppObject> appObjects)
        {
            bool containsZone = appObjects.Any(x => x is Polon6000Zone);
            bool containsLine = appObjects.Any(x => x is Polon6000Line);

            // Zone-only case: the combo is shown and index 0 is selected only when "Zone view" is
            // newly added; if it is already present, visibility is left as it is.
            if (containsZone && !containsLine)
            {
                if (!nComboBoxViewType.Items.Contains(Translation.dictionary.Instance["Zone view"]))
                {
                    nComboBoxViewType.Items.Add(Translation.dictionary.Instance["Zone view"]);
                    this.nComboBoxViewType.SelectedIndex = 0;
                    this.nComboBoxViewType.Visibility = Visibility.Visible;
                }
            }
            else if (containsLine && !containsZone)
            {
                if (!nComboBoxViewType.Items.Contains(Translation.dictionary.Instance["Line view"]))
                {
                    nComboBoxViewType.Items.Add(Translation.dictionary.Instance["Line view"]);
                    this.nComboBoxViewType.SelectedIndex = 0;
                }

                this.nComboBoxViewType.Visibility = Visibility.Visible;
            }
            else if (containsLine && containsZone)
            {
                if (!nComboBoxViewType.Items.Contains(Translation.dictionary.Instance["Zone view"]))
                {
                    nComboBoxViewType.Items.Add(Translation.dictionary.Instance["Zone view"]);
                }

                if (!nComboBoxViewType.Items.Contains(Translation.dictionary.Instance["Line view"]))
                {
                    nComboBoxViewType.Items.Add(Translation.dictionary.Instance["Line view"]);
                }

                // The selection is set only on the first reveal. For an empty combo, Zone then
                // Line are added, so index 1 is "Line view". An already visible combo keeps its
                // current choice.
                if (nComboBoxViewType.Visibility == Visibility.Collapsed)
                {
                    this.nComboBoxViewType.Visibility = Visibility.Visible;
                    this.nComboBoxViewType.SelectedIndex = 1;
                }
            }
            else
            {
                // Neither type is present, so the combo is hidden, but its items are kept.
                this.nComboBoxViewType.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Replays the Extend storyboard on every resize while expanded; a collapsed window ignores
        /// resizes and stays collapsed.
        /// </summary>
        private void main_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.expanded)
            {
                this.expand();
            }
        }

        public bool Expanded
        {
            get { return this.expanded; }
        }

        private void buttonExpander_Click(object sender, RoutedEventArgs e)
        {
            ExpanOrCollapse();
        }

        private void expand()
        {
            var animation = (System.Windows.Media.Animation.Storyboard)this.FindResource("Extend");
            // Compose blends this storyboard with any animation already running on `border`
            // instead of replacing it; `true` makes the storyboard controllable.
            border.BeginStoryboard(animation, System.Windows.Media.Animation.HandoffBehavior.Compose, true);
        }

        /// <summary>
        /// The storyboard is chosen from the state before the flag flips, so an expanded window
        /// runs Collapse. After the flip, the arrow is rotated 180 degrees when collapsed and 0
        /// when expanded.
        /// </summary>
        public void ExpanOrCollapse()
        {
            System.Windows.Media.Animation.Storyboard animation = null;
            if (expanded)
            {
                animation = (System.Windows.Media.Animation.Storyboard)this.FindResource("Collapse");
            }
            else
            {
                animation = (System.Windows.Media.Animation.Storyboard)this.FindResource("Extend");
            }
            buttonExpander.BeginStoryboard(animation);
            expanded = !expanded;
            if (expanded)
            {
                this.arrowImage.LayoutTransform = new RotateTransform(0);
            }
            else
            {
                this.arrowImage.LayoutTransform = new RotateTransform(180);
            }
        }

        /// <summary>
        /// `new` hides the base Show, so a call made through a ToolWindowBase reference skips this
        /// setup. Each call builds a new tree, hooks its selection, places it in `main`, fills the
        /// view types from its app objects, enables the view-type handler and then shows the
        /// window.
        /// </summary>
        public new void Show()
        {
            this.devices = new Controls.Devices(false, SelectionMethod.Multiple, Visibility.Visible);
            if (this.devices != null)
            {
                this.devices.nAppObjectsTree.SelectedItemChanged += this.NAppObjectsTree_SelectedItemChanged;
            }

            this.main.Child = this.devices;

            if (this.devices != null)
            {
                List<AppObject> appObjects = this.devices.GetAppObjects();

                var w = new Stopwatch();
                w.Start();
                this.AddViewType(appObjects);
                Console.WriteLine("ToolWindow show addviewtype " + w.ElapsedMilliseconds);
            }
            else
            {
                this.nComboBoxViewType.SelectedIndex = 0;
            }

            this.CanSetPolonViewType = true;

            base.Show();
        }

        /// <summary>
        /// Shows the view-type combo only while the selected node is a Polon 6000 element; a null
        /// selection leaves visibility unchanged.
        /// </summary>
        private void NAppObjectsTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (this.devices.nAppObjectsTree.SelectedNode != null)
            {
                if (GlobalMethods.IsPolon6000Element(this.devices.nAppObjectsTree.SelectedNode.AppObject))
                {
                    this.nComboBoxViewType.Visibility = Visibility.Visible;
                    this.CanSetPolonViewType = true;
                }
                else
                {
                    this.nComboBoxViewType.Visibility = Visibility.Collapsed;
                }
            }
        }

        public void RefreshItemsCount()
        {
            // Passes every visual element of the mediator, selected or not, to the tree's
            // SetNumbers.
            this.devices.SetNumbers(editedPanelMediator.VisualElements);
        }

        /// <summary>
        /// Updates the title first, then shows the property editor for one or more selected
        /// elements, or the device tree when none are selected.
        /// </summary>
        public void RefreshSelectedItems()
        {
            var selectedVElements = editedPanelMediator.VisualElements.Where(x => x.Selected).ToList();
            RefreshTitle(selectedVElements);
            if (selectedVElements.Count > 0)
            {
                prop.SelectedList = selectedVElements;
                main.Child = prop;
            }
            else
            {
                this.main.Child = this.devices;
            }
        }

        /// <summary>
        /// Joins at most the first five elements with ", " using their ToString and cuts the result
        /// to 40 characters. "..." is added only when the text was cut and more than one element is
        /// selected. For example, three names joining to 45 characters give the first 40 plus
        /// "...", one 50-character name gives 40 characters with no dots, and six short names give
        /// only the first five.
        /// </summary>
        private void RefreshTitle(List<VisualElement> selectedVElements)
        {
            if (selectedVElements.Count == 0)
            {
                this.TitleContent = DefaultTitle;
                return;
            }

            string selection = string.Join(", ", selectedVElements.Take(5));
            string text = selection;
            string ellipse = string.Empty;
            if (selection.Length > 40) { text = selection.Substring(0, 40); if (selectedVElements.Count > 1) { ellipse = "..."; } }

            this.TitleContent = string.Format("{0}{1}", text, ellipse);
        }

        public bool DoDrop { get { return devices.DoDrop; } }

        private List<VisualElement> NewVisualElements { get { return devices.NewVisualElements; } }

        public void DragedOver()
        {
            devices.DragedOver();
        }

        private void buttonSave_Click(object sender, RoutedEventArgs e)
        {
            this.editedPanelMediator.SaveAction();
        }

        private void buttonExit_Click(object sender, RoutedEventArgs e)
        {
            if (this.devices != null)
            {
                // Detaches the tree's selection handler before asking the mediator to exit.
                this.devices.nAppObjectsTree.SelectedItemChanged -= this.NAppObjectsTree_SelectedItemChanged;
            }

            this.editedPanelMediator.ExitAction();
        }

        public void SetDragAndDrop()
        {
            // Null means the tree has nothing to drag. WPF's DoDragDrop blocks until the drag ends
            // and offers only the Copy effect.
            var newVisualElements = NewVisualElements;
            if (newVisualElements != null)
                DragDrop.DoDragDrop(this, newVisualElements, DragDropEffects.Copy);
        }

        public void SetVisibility(bool isVisible)
        {
            // Showing always rebuilds the device tree through Show.
            if (isVisible)
            {
                Show();
            }
            else
            {
                Hide();
            }
        }

        #endregion Construction

        /// <summary>
        /// Rebuilds the type list on each mouse-down from the elements that are not hidden.
        /// DeviceElements that are neither MeasureElement nor DisplayElement get one entry for each
        /// type of their _AppObject; every other visible element gets one entry for each of its own
        /// types. Each entry is the first element of its group and is later passed to
        /// FilterElements as the type sample. For example, two such DeviceElements whose _AppObject
        /// share one type yield a single entry.
        /// </summary>
        private void comboboxFilterTypes_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var filteredByVisibility = this.editedPanelMediator.VisualElements.Where(x => x.IsHidden == false);
            var displayElements = filteredByVisibility.OfType<DeviceElement>();
            displayElements = displayElements.Except(displayElements.OfType<MeasureElement>());
            displayElements = displayElements.Except(displayElements.OfType<DisplayElement>());
            var newvisibleElements = filteredByVisibility.Except(displayElements);
            var newDisplayElements = displayElements.GroupBy(x => (x._AppObject).GetType()).Select(x => x.First());
            var visualElements = newvisibleElements.GroupBy(x => (x).GetType()).Select(x => x.First());
            var result = newDisplayElements.Concat(visualElements);
            this.comboboxFilterTypes.ItemsSource = result;
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With no layer selected, 0 is passed; otherwise SelectedItem is unboxed to sbyte,
            // matching the sbyte list built in comboboxFilterLayers_PreviewMouseDown.
            sbyte layer = comboboxFilterLayers.SelectedItem is null ? (sbyte)0 : (sbyte)comboboxFilterLayers.SelectedItem;
            editedPanelMediator.FilterElements(comboboxFilterTypes.SelectedItem as VisualElement, FilterByNameTextBox.Text, layer);
        }

        private void clearFilter_Click(object sender, RoutedEventArgs e)
        {
            // Clears the name and type but leaves comboboxFilterLayers selected while passing
            // layer 0.
            FilterByNameTextBox.Text = null;
            comboboxFilterTypes.SelectedItem = null;
            editedPanelMediator.FilterElements(null, null, 0);
        }

        private void nComboBoxViewType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The flag blocks rebuilds during the first Show, and the null check blocks rebuilds
            // before any Show.
            if (this.CanSetPolonViewType && this.devices != null)
            {
                object selectedItem = (sender as ComboBox).SelectedItem;
                if (selectedItem != null)
                {
                    // Compares against the same translated strings that AddViewType inserted, so
                    // both must come from the same dictionary keys.
                    if ((string)selectedItem == Translation.dictionary.Instance["Zone view"])
                    {
                        // "Zone view" rebuilds the tree with an AppObjectByLogicalParentsProvider;
                        // "Line view" rebuilds it with a null provider.
                        this.devices.nAppObjectsTree.Update(this.devices.GetAppObjects(), new AppObjectByLogicalParentsProvider());
                    }
                    else if ((string)selectedItem == Translation.dictionary.Instance["Line view"])
                    {
                        this.devices.nAppObjectsTree.Update(this.devices.GetAppObjects(), null);
                    }
                }
            }
        }

        private void FilterByNameButton_Click(object sender, RoutedEventArgs e)
        {
            sbyte layer = comboboxFilterLayers.SelectedItem is null ? (sbyte)0 : (sbyte)comboboxFilterLayers.SelectedItem;
            editedPanelMediator.FilterElements(comboboxFilterTypes.SelectedItem as VisualElement, FilterByNameTextBox.Text, layer);
        }

        private void comboboxFilterLayers_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Collects the distinct nonzero layer numbers of visible elements, sorted in ascending
            // order. Layers 3, 0, 1, 3 give 1, 3. Zero is left out because the handlers use 0 when
            // no layer is selected.
            IEnumerable<sbyte> filteredByVisibility = editedPanelMediator.VisualElements.Where(x => x.IsHidden == false).Select(x => x.LayerNb);
            var d = new List<sbyte>();
            foreach (var item in filteredByVisibility)
            {
                if (!d.Contains(item) && item != 0)
                {
                    d.Add(item);
                }
            }

            comboboxFilterLayers.ItemsSource = d.OrderBy(x => x);
        }

        private void comboboxFilterLayers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            sbyte layer = comboboxFilterLayers.SelectedItem is null ? (sbyte)0 : (sbyte)comboboxFilterLayers.SelectedItem;
            editedPanelMediator.FilterElements(comboboxFilterTypes.SelectedItem as VisualElement, FilterByNameTextBox.Text, layer);
        }

        private void buttonClearLayer_Click(object sender, RoutedEventArgs e)
        {
            FilterByNameTextBox.Text = null;
            comboboxFilterLayers.SelectedItem = null;
            // Keeps the current type selection while clearing the name and the layer.
            editedPanelMediator.FilterElements(comboboxFilterTypes.SelectedItem as VisualElement, null, 0);
        }
    }
}
