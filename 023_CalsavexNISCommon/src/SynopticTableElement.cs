/*
 * Shows app objects as a paged grid of device elements inside a SynopticTableControl. Init creates
 * the control and an empty dictionary, reads the app-objects filter restriction and passes the
 * column visibility to the control. It then builds one device element per object on a background
 * STA thread and hands them to the control, ordered as in the source list, along with the current
 * rows, page and columns. Once the control exists, the row, column, page and visibility setters
 * redraw through it, and the control's page-change event writes back into ActualPage. The id-keyed
 * dictionary is filled by the building thread and read by Find.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using Calsavex.NIS.Common.ClientSide;
using DorsaTor.Essential;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class SynopticTableElement : VisualElement, IAngleHidden, IPassword
    {
        /// <summary>
        /// Defaults give a grid of 10 rows by 1 column, opened on page 1.
        /// </summary>
        private int numberRow = 10;
        private int numberColumn = 1;
        private int actualPage = 1;
        /// <summary>
        /// Keyed by AppObject id and created in Init, so Find and CreateDeviceElements need Init to
        /// have run first; each rebuild clears and refills it from a background thread.
        /// </summary>
        private ConcurrentDictionary<long, DeviceElement> dict;
        /// <summary>
        /// Written only by SetVisibleColums, so it keeps the enum's default value until
        /// IsNameVisible or IsStateVisible is assigned.
        /// </summary>
        private ColumnVisible VisibleTable;
        private bool isNameVisible = true;
        private bool isStateVisible = true;
        /// <summary>
        /// Taken from the first AppObjectsFilter restriction, or a new ObjectsFilter when there is
        /// none; IsFilterEnabled and FilteredAppObjectsIds both read it.
        /// </summary>
        private ObjectsFilter appObjectsFilter;

        /// <summary>
        /// Returns null for an unknown id, and also for any id while a rebuild has just cleared the
        /// dictionary and not yet refilled it.
        /// </summary>
        internal DeviceElement Find(long appObjectId)
        {
            DeviceElement result = null;
            dict.TryGetValue(appObjectId, out result);
            return result;
        }

        public SynopticTableElement()
        {}

        public SynopticTableElement(bool generateId) : base(generateId)
        {}

        [XmlIgnore]
        [IgnoreDataMember]
        public SynopticTableControl MySynopticTable
        {
            get
            {
                return WPFElement as SynopticTableControl;
            }
        }

        public override void Init(VisualElementInitParameters initParameters)
        {
            // The control and dictionary are created before base.Init; the visibility is pushed to
            // the control before the elements are generated, and the page event is wired last.
            WPFElement = new SynopticTableControl();
            dict = new ConcurrentDictionary<long, DeviceElement>();

            base.Init(initParameters);

            SetAppObjectsFilter();

            MySynopticTable.ColumnVisibleTable = VisibleTable;

            GenerateVisualElements();
            MySynopticTable.ChangedActualPage += MySynopticTable_ChangedActualPage;
        }

        private void SetAppObjectsFilter()
        {
            // Only the first restriction of this type counts; any later ones are ignored.
            Restriction restriction = this.ObtainRestrictions().FirstOrDefault(x => x.Type == RestrictionType.AppObjectsFilter);
            if (restriction != null)
            {
                appObjectsFilter = restriction.Value as ObjectsFilter;
            }
            else
            {
                appObjectsFilter = new ObjectsFilter();
            }
        }

        internal void GenerateVisualElements()
        {
            // With the filter on, the order follows CurrentAppObjects, not the id list. For
            // example, objects [5,2,8] with filter ids [8,5] yield 5 then 8.
            List<AppObject> appObjects = ClientSide.ClientSide.Instance.CurrentAppObjects;
            if (IsFilterEnabled)
            {
                var selectedAppObjects = appObjects.Where(x => FilteredAppObjectsIds.Contains(x.Id));
                MakeVisualElement(selectedAppObjects);
            }
            else
            {
                MakeVisualElement(appObjects);
            }
        }

        private void MakeVisualElement(IEnumerable<AppObject> appObjects)
        {
            if (MySynopticTable != null)
            {
                // Each call starts a new thread. WPF needs an STA thread to create UI objects, and
                // IsBackground keeps the thread from holding the process open.
                Thread thread = new Thread(new ThreadStart(() =>
                {
                    CreateDeviceElements(appObjects);
                    // When the filter is on, appObjects is a deferred Where query, so it is
                    // evaluated again here after CreateDeviceElements enumerated it.
                    var sortedIds = appObjects.Select(x => x.Id).ToList();
                    // Restores the source order, since dictionary order is not defined. For
                    // example, ids [7,3,9] map to indexes 0,1,2, so the output is 7,3,9. IndexOf
                    // is linear, so this costs quadratic time in the number of objects.
                    List<DeviceElement> output = dict.Values.OrderBy(x => sortedIds.IndexOf(x._AppObject.Id)).ToList();
                    // Only this overload passes freshly built elements; the setters below call the
                    // overload that re-renders what the control already holds.
                    MySynopticTable.ShowVisualElements(output, NumberRow, ActualPage, NumberColumn);
                }));
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();
            }
        }

        private void CreateDeviceElements(IEnumerable<AppObject> appObjects)
        {
            // Clearing first stops objects that have left the source from lingering; TryAdd keeps
            // the first element for a duplicate id.
            dict.Clear();
            // The three restriction lookups are done once here, so every element in this pass gets
            // the same board mode.
            bool passwordRequired = IsPasswordRequired;
            bool ordersEnabled = IsOrdersEnabled;
            bool showEventsHidden = IsShowEventsHidden;
            foreach (AppObject obj in appObjects)
            {
                obj.UpdateStringStates();
                DeviceElement visualElement = VisualElementTools.NewDeviceElement(obj);
                visualElement.SetShownPanel(ParentShownPanel);
                visualElement.SetEditedShownPanel(editedShownPanel);
                visualElement.SetSynopticBoardMode(passwordRequired, ordersEnabled, showEventsHidden);
                dict.TryAdd(obj.Id, visualElement);
            }
        }

        protected override void SetDefaultScale()
        {
            // These fixed constants set the default size; only the height scale is derived, from a
            // 665 height over the visualization's default height.
            originalScaleY = 665d / Visualization.DEFAULT_HEIGHT;
            relativeWidthToHeight = 0.5293233082706766;
        }

        [UserPropertyNumeric("Number of rows", 1, 100, 1)]
        public int NumberRow
        {
            get
            {
                return numberRow;
            }
            set
            {
                // An equal value does nothing. Otherwise SetMaxPageAndSelectItem runs with the new
                // grid size before the redraw, so the page list matches the new layout.
                if (numberRow != value)
                {
                    numberRow = value;
                    if (MySynopticTable != null)
                    {
                        MySynopticTable.SetMaxPageAndSelectItem(numberRow, actualPage, NumberColumn);
                        MySynopticTable.ShowVisualElements(numberRow, actualPage, NumberColumn);
                    }
                }
            }
        }

        [UserPropertyNumeric("Number of columns", 1, 100, 1)]
        public int NumberColumn
        {
            get
            {
                return numberColumn;
            }
            set
            {
                if (numberColumn != value)
                {
                    numberColumn = value;
                    if (MySynopticTable != null)
                    {
                        MySynopticTable.SetMaxPageAndSelectItem(numberRow, actualPage, numberColumn);
                        MySynopticTable.ShowVisualElements(numberRow, actualPage, numberColumn);
                    }
                }
            }
        }

        [UserPropertyBoolean("Show names")]
        public bool IsNameVisible
        {
            get
            {
                return isNameVisible;
            }
            set
            {
                // Unlike the numeric setters, there is no equality check here, so every assignment
                // recomputes the column visibility and redraws.
                isNameVisible = value;
                SetVisibleColums();
            }
        }

        [UserPropertyBoolean("Show states")]
        public bool IsStateVisible
        {
            get
            {
                return isStateVisible;
            }
            set
            {
                isStateVisible = value;
                SetVisibleColums();
            }
        }

        private void SetVisibleColums()
        {
            // All four name/state combinations are covered; for example, names hidden with states
            // shown selects hideName.
            if (IsNameVisible && IsStateVisible)
            {
                VisibleTable = ColumnVisible.all;
            }
            else if (!IsNameVisible && IsStateVisible)
            {
                VisibleTable = ColumnVisible.hideName;
            }
            else if (IsNameVisible && !IsStateVisible)
            {
                VisibleTable = ColumnVisible.hideStates;
            }
            else if (!IsNameVisible && !IsStateVisible)
            {
                VisibleTable = ColumnVisible.hideNameAndStates;
            }
            // Before Init the control is null, so only VisibleTable is stored; Init later copies
            // it to the control.
            if (MySynopticTable != null)
            {
                MySynopticTable.ColumnVisibleTable = VisibleTable;
                MySynopticTable.ShowVisualElements(numberRow, actualPage, NumberColumn);
            }
        }

        public bool IsOrderVisible { get; set; }

        public SelectedAppObjectDescription SelectedObjectDescripion { get; set; }

        public int ActualPage
        {
            get
            {
                return actualPage;
            }
            set
            {
                // Unlike NumberRow and NumberColumn, this only redraws and does not recompute the
                // page list.
                if (actualPage != value)
                {
                    actualPage = value;
                    if (MySynopticTable != null)
                    {
                        MySynopticTable.ShowVisualElements(numberRow, actualPage, NumberColumn);
                    }
                }
            }
        }

        private void MySynopticTable_ChangedActualPage(object sender, EventArgs e)
        {
            // Reacts only when the sender is a ChangePageControl with a selected page. The item is
            // unboxed as int, and the assignment goes through ActualPage so an unchanged page is
            // not redrawn.
            if (sender is ChangePageControl)
            {
                var myChPageControl = sender as ChangePageControl;
                if (myChPageControl.listBoxPage != null && myChPageControl.listBoxPage.SelectedItem != null)
                {
                    ActualPage = (int)myChPageControl.listBoxPage.SelectedItem;
                }
            }
        }

        private bool IsOrdersEnabled
        {
            get
            {
                // True when any restriction of this type exists; its value is not read.
                return ObtainRestrictions().Exists(x => x.Type == RestrictionType.IsOrdersEnabled);
            }
        }

        private bool IsShowEventsHidden
        {
            get
            {
                return ObtainRestrictions().Exists(x => x.Type == RestrictionType.IsShowEventsHidden);
            }
        }
        
        private bool IsFilterEnabled
        {
            get
            {
                return appObjectsFilter.UseFilter;
            }
        }

        private List<long> FilteredAppObjectsIds
        {
            get
            {
                return appObjectsFilter.ObjectsIds;
            }
        }

        public bool PasswordRequired { get; set; }
    }
}
