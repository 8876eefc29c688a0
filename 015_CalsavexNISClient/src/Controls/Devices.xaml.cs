/*
 * Offers two tabs as sources for new visual elements: a device tree filled with the client's
 * current app objects, and a tree of other element types. Tab index 0 decides which tree's
 * selection is used. DoDrop reports whether that tree has a selection, NewVisualElements turns the
 * selection into fresh elements, and DragedOver clears both trees afterwards.
 */
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client.Controls
{
    /// <summary>
    /// Interaction logic for Devices.xaml
    /// </summary>
    public partial class Devices : UserControl
    {
        #region Constructor

        /// <summary>
        /// Captured once in the constructor. GetAppObjects hands back this same list reference, not
        /// a snapshot taken at call time.
        /// </summary>
        List< AppObject> appObjects = null;

        /// <summary>
        /// InitializeComponent must run first because the tab items and trees it creates are used
        /// right after. Both trees get the same selection method, and VisibilityOtherTab only shows
        /// or hides the second tab.
        /// </summary>
        public Devices( bool showCheckBox, SelectionMethod selectionMethod, Visibility VisibilityOtherTab)
        {
            InitializeComponent();

            tabItemOther.Header = Translation.dictionary.Instance["Other"];
            tabItemDev.Header = Translation.dictionary.Instance["Devices"];
            appObjects = ClientSide.Instance.CurrentAppObjects;
            nAppObjectsTree.Init(appObjects, showCheckBox, false, null);
            nAppObjectsTree.SelectionMethod = selectionMethod;
            nOtherTree.treeView.SelectionMethod = selectionMethod;

            tabItemOther.Visibility = VisibilityOtherTab;
        }

        /// <summary>
        /// Passes the elements straight through to the device tree.
        /// </summary>
        internal void SetNumbers(IEnumerable< VisualElement> visualElements)
        {
            nAppObjectsTree.SetNumbers( visualElements);
        }

        public List< AppObject> GetAppObjects()
        {
            return appObjects;
        }
        #endregion


        #region Properties
        /// <summary>
        /// Only checks for a non-null selection, so an empty selected list still yields true. Index
        /// 0 means the device tab; any other index means the other-types tab.
        /// </summary>
        public bool DoDrop
        {
            get
            {
                if (tabControl.SelectedIndex == 0)
                    return nAppObjectsTree.SelectedAppObjects != null;
                else
                    return nOtherTree.SelectedTypes != null;
            }
        }

        /// <summary>
        /// Builds new element instances on every read, so two reads give two separate lists. It
        /// returns null when the active tree's selection is null or empty.
        /// </summary>
        public List< VisualElement> NewVisualElements
        {
            get
            {
                List< VisualElement> visualElements = null;
                if (tabControl.SelectedIndex == 0)
                {
                    visualElements = CreateDeviceElements(nAppObjectsTree.SelectedAppObjects);
                }
                else
                {
                    visualElements = CreateOtherElements(nOtherTree.SelectedTypes);
                }

                return visualElements;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Setting SelectedAppObjects to null makes DoDrop false on the device tab until something
        /// new is selected.
        /// </summary>
        public void DragedOver()
        {
            nAppObjectsTree.SelectedAppObjects = null;
            nAppObjectsTree.treeView.UnselectAll();
            nOtherTree.UnselectAll();
        }

        /// <summary>
        /// Matches the exact type with ==, so a subclass of a listed type is not recognised. An
        /// unlisted type gives null.
        /// </summary>
        private VisualElement NewOtherElement(Type type)
        {
            if (type == typeof(PictureElement))
                return new PictureElement();
            if (type == typeof(PhotoElement))
                return new PhotoElement();
            if (type == typeof(TextElement))
                return new TextElement();
            if (type == typeof(AlarmButtonElement))
                return new AlarmButtonElement(true);
            if (type == typeof(AlarmStackElement))
                return new AlarmStackElement();
            if (type == typeof(CurrentEventLogElement))
                return new CurrentEventLogElement();
            if (type == typeof(DisplayElement))
                return new DisplayElement(true);
            if (type == typeof(LabelElement))
                return new LabelElement();
            if (type == typeof(ReactionButtonElement))
                return new ReactionButtonElement();

            if (type == typeof(PTZControlElement))
                return new PTZControlElement();
            if (type == typeof(PlayElement))
                return new PlayElement();
            if (type == typeof(NavigationPointElement))
                return new NavigationPointElement(true);
            if (type == typeof(VirtualZone))
                return new VirtualZone(true);
            if (type == typeof(ClockElement))
                return new ClockElement();
            if (type == typeof(VariableElement))
                return new VariableElement();
            if (type == typeof(SynopticTableElement))
                return new SynopticTableElement();
            if (type == typeof(NLogControlElement))
                return new NLogControlElement(true);
            if (type == typeof(UsersElement))
                return new UsersElement(true);
            if (type == typeof(StentofonCallRequestsElement))
                return new StentofonCallRequestsElement();
            if (type == typeof(MultiVideoDisplay))
                return new MultiVideoDisplay();
            if (type == typeof(TriggerButtonElement))
                return new TriggerButtonElement();
            if (type == typeof(MeasureElement))
                return new MeasureElement();

            return null;
        }

        /// <summary>
        /// Entries that are ElementGroup are skipped, so the result can be shorter than the input.
        /// For example, three objects of which one is a group give two elements, and a list holding
        /// only groups gives an empty, non-null list.
        /// </summary>
        private List< VisualElement> CreateDeviceElements(List< AppObject> appObjects)
        {
            if (appObjects == null || appObjects.Count == 0)
                return null;

            List< VisualElement> visualElements = new List<VisualElement>(appObjects.Count);

            foreach (AppObject appObject in appObjects)
            {
                if (!(appObject is ElementGroup))
                    visualElements.Add( (VisualElement)VisualElementTools.NewDeviceElement(appObject));
            }
            
            return visualElements;
        }

        /// <summary>
        /// Adds one entry per type, including nulls for types NewOtherElement does not know. The
        /// result therefore always has the same count as the input, e.g. two types of which one is
        /// unknown give a list of two with one null.
        /// </summary>
        private List< VisualElement> CreateOtherElements(List< Type> types)
        {
            if (types == null || types.Count == 0)
                return null;

            List< VisualElement> visualElements = new List<VisualElement>(types.Count);

            foreach (Type type in types)
            {
                visualElements.Add(NewOtherElement(type));
            }

            return visualElements;
        }
        #endregion
        #region Methods
        private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void tabControl_Loaded(object sender, RoutedEventArgs e)
        {
            
        }
        #endregion
    }
}
