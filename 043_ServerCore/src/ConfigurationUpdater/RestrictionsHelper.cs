/*
 * Turns per-element settings on panels into restrictions attached to permission groups.
 * AddRestrictions walks each visual element of each panel. For every group that is an admin group
 * or lists that panel, it asks RestrictionsDictionaries which restriction types apply and runs the
 * mapped handler for each. Each handler reads one setting from the element and passes it to a
 * typed Add helper, which appends a restriction keyed by the element id only when the value is not
 * the default.
 */
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using DorsaTor.Essential;

namespace Server.Core.ConfigurationUpdater
{
    internal class RestrictionsHelper
    {
        private List<Panel> lPanels;
        private List<GroupWithUsers> permissionsGroups;
        /// <summary>
        /// Maps each handled restriction type to the method that reads its setting.
        /// </summary>
        Dictionary<RestrictionType, Action<VisualElement, GroupWithUsers>> restrictionTypeToAction;
        internal RestrictionsHelper(List<GroupWithUsers> permissionsGroupList, Calsavex.NIS.Common.Panels panels)
        {
            permissionsGroups = permissionsGroupList;
            // A null panels argument fails here, because its list is read at once.
            lPanels = panels.LPanels;
            InitDictionary();
        }

        private void InitDictionary()
        {
            restrictionTypeToAction = new Dictionary<RestrictionType, Action<VisualElement, GroupWithUsers>>();
            restrictionTypeToAction.Add(RestrictionType.IS_PASSWORD_REQUIRED, AddIsPasswordRequiredRestriction);
            restrictionTypeToAction.Add(RestrictionType.ORDERS_KINDS, AddOrderKindsRestriction);
            restrictionTypeToAction.Add(RestrictionType.IS_SLIDER_DISABLED, AddIsSliderDisabledRestriction);
            restrictionTypeToAction.Add(RestrictionType.IS_SWITCH_DISABLED, AddIsSwitchDisabledRestriction);
            restrictionTypeToAction.Add(RestrictionType.READERS, AddReadersRestriction);
            restrictionTypeToAction.Add(RestrictionType.STREAMS_SELECTION_FILTER, AddStreamsSelectionFilterRestriction);
            restrictionTypeToAction.Add(RestrictionType.ALLOW_PTZ, AddAllowPTZRestriction);
            restrictionTypeToAction.Add(RestrictionType.IS_DISPLAY_SELECTION_ENABLED, AddIsDisplaySelectionEnabledRestriction);
            restrictionTypeToAction.Add(RestrictionType.ENABLE_ORDERS, AddEnableOrdersRestriction);
            restrictionTypeToAction.Add(RestrictionType.APP_OBJECTS_FILTER, AddAppObjectsFilterRestriction);
            restrictionTypeToAction.Add(RestrictionType.LOGS_FILTER_TEMPLATE, AddLogsFilterTemplateRestriction);
            restrictionTypeToAction.Add(RestrictionType.IS_ALARM_ONLY, AddIsAlarmOnlyRestriction);
            restrictionTypeToAction.Add(RestrictionType.CAN_EDIT_TIME_TRIGGER, AddCanEditTimeTriggerRestriction);
            restrictionTypeToAction.Add(RestrictionType.MEASURE_ELEMENTS_FILTER, AddMeasureElementsFilterRestriction);
        }

        internal void AddRestrictions()
        {
            // Every element of every panel is visited once, and each visit adds restrictions to
            // all groups that see that panel, so one element can yield restrictions in several
            // groups.
            foreach (Panel panel in lPanels)
                foreach (VisualElement ve in panel.LVisulaElements)
                    AddRestrictionsForElement(panel.Id, ve);
        }

        private void AddRestrictionsForElement(long panelId, VisualElement vE)
        {
            foreach (GroupWithUsers pGroup in permissionsGroups)
            {
                // Admin groups receive restrictions for elements on every panel; other groups only
                // for panels whose ids they list.
                if (!(pGroup.Type == UserType.Admin || pGroup.PanelsIds.Exists(p => p == panelId)))
                    continue;

                foreach (RestrictionType rType in RestrictionsDictionaries.GetRestrictionTypesFor(vE))
                {
                    // Restriction types that the element supports but this map does not hold
                    // produce nothing.
                    if (restrictionTypeToAction.ContainsKey(rType))
                    {
                        restrictionTypeToAction[rType](vE, pGroup);
                    }
                }
            }
        }
        private void AddCanEditTimeTriggerRestriction(VisualElement vE, GroupWithUsers pGroup)
        {
            // The element must implement IEditTimeTrigger; the as-cast gives null for any other
            // type, and reading the property then throws.
            bool value = (vE as IEditTimeTrigger).EditTriggerTime;
            AddRestrictionWithBool(RestrictionType.CAN_EDIT_TIME_TRIGGER, vE, pGroup, value);
        }

        private void AddIsPasswordRequiredRestriction(VisualElement vE, GroupWithUsers pGroup)
        {
            // Requires an IPassword element, by the same cast rule.
            bool value = (vE as IPassword).PasswordRequired;
            AddRestrictionWithBool(RestrictionType.IS_PASSWORD_REQUIRED, vE, pGroup, value);
        }

        private void AddOrderKindsRestriction(VisualElement vE, GroupWithUsers pGroup)
        {
            // Stores the kinds of the element's orders; an element with no order list gets no
            // restriction.
            List<Calsavex.NIS.Common.Order> value = (vE as DeviceElement).LOrders;
            if (value != null)
                AddRestrictionWithList(RestrictionType.ORDERS_KINDS, vE, pGroup, value.Select(x => x.Kind).ToList());
        }

        private void AddIsSliderDisabledRestriction(VisualElement vE, GroupWithUsers pGroup)
        {
            // Both the slider and the switch handlers require a PWMOutputElement.
            bool value = (vE as PWMOutputElement).DisableSlider;
            AddRestrictionWithBool(RestrictionType.IS_SLIDER_DISABLED, vE, pGroup, value);
        }

        private void AddIsSwitchDisabledRestriction(VisualElement vE, GroupWithUsers pGroup)
        {
            bool value = (vE as PWMOutputElement).DisableSwitch;
            AddRestrictionWithBool(RestrictionType.IS_SWITCH_DISABLED, vE, pGroup, value);
        }

        private void AddReadersRestriction(VisualElement vE, GroupWithUsers pGroup)
        {
            List<Door> value = (vE as IReaders).LReaders;
            if (value != null)
                AddRestrictionWithList(RestrictionType.READERS, vE, pGroup, value.Select(x => (x as AppObject).Id).ToList());
        }

        private void AddStreamsSelectionFilterRestriction(VisualElement vE, GroupWithUsers pGroup)
        {
            DisplayElement value = vE as DisplayElement;
            // A streams filter is added only while stream selection is enabled on the display.
            if(value._EnableStreamsSelection)
                AddRestrictionWithFilter(RestrictionType.STREAMS_SELECTION_FILTER, vE, pGroup, new ObjectsFilter(value._streamsIds));
        }

        private void AddAllowPTZRestriction(VisualElement vE, GroupWithUsers pGroup)
        {
            // Requires a DisplayElement, like the streams handler.
            bool value = (vE as DisplayElement).AllowOnDisplayPTZ;
            AddRestrictionWithBool(RestrictionType.ALLOW_PTZ, vE, pGroup, value);
        }

        private void AddIsDisplaySelectionEnabledRestriction(VisualElement vE, GroupWithUsers pGroup)
        {
            // Requires a PTZControlElement.
            bool value = (vE as PTZControlElement).EnableDisplayElementSelection;
            AddRestrictionWithBool(RestrictionType.IS_DISPLAY_SELECTION_ENABLED, vE, pGroup, value);
        }

        private void AddEnableOrdersRestriction(VisualElement vE, GroupWithUsers pGroup)
        {
            // Requires a SynopticTableElement.
            bool value = (vE as SynopticTableElement).IsOrderVisible;
            AddRestrictionWithBool(RestrictionType.ENABLE_ORDERS, vE, pGroup, value);
        }

        private void AddAppObjectsFilterRestriction(VisualElement vE, GroupWithUsers pGroup)
        {
            // Unlike the cast-only handlers, this one checks the type first, so other elements are
            // skipped without error.
            if (vE is SynopticTableElement)
            {
                SelectedAppObjectDescription value = (vE as SynopticTableElement).SelectedObjectDescripion;
                // A description must exist and be marked selected; the ids of its selected objects
                // form the filter.
                if(value != null && value.IsSelected)
                    AddRestrictionWithFilter(RestrictionType.APP_OBJECTS_FILTER, vE, pGroup, new ObjectsFilter(value.SelectedAppObjects.Select(x => x.Id).ToList()));
            }
        }

        private void AddMeasureElementsFilterRestriction(VisualElement vE, GroupWithUsers pGroup)
        {
            if (vE is MeasureElement)
            {
                MeasureElement value = vE as MeasureElement;
                // Measures are restricted only while measure selection is enabled.
                if (value.EnableMeasureSelection)
                    AddRestrictionWithFilter(RestrictionType.MEASURE_ELEMENTS_FILTER, vE, pGroup, new ObjectsFilter(value.MeasureIds));
            }
        }

        private void AddLogsFilterTemplateRestriction(VisualElement vE, GroupWithUsers pGroup)
        {
            // Stores the id of the element's filter template, not the filter itself; no filter
            // means no restriction.
            Filter value = (vE as NLogControlElement).MyFilter;
            if (value != null)
            {
                AddRestrictionWithLong(RestrictionType.LOGS_FILTER_TEMPLATE, vE, pGroup, value.Id);
            }
        }

        private void AddIsAlarmOnlyRestriction(VisualElement vE, GroupWithUsers pGroup)
        {
            // Requires an NLogControlElement, as the filter template handler does.
            bool value = (vE as NLogControlElement).IsAlarmOnly;
            AddRestrictionWithBool(RestrictionType.IS_ALARM_ONLY, vE, pGroup, value);
        }

        private void AddRestrictionWithBool(RestrictionType type, VisualElement vE, GroupWithUsers pGroup, bool value)
        {
            // IsNotDefault decides whether the value differs from this restriction kind's default.
            // Only then is a restriction, keyed by the element id, appended to the group.
            if (RestrictionWithBool.IsNotDefault(value))
            {
                RestrictionWithBool restriction = new RestrictionWithBool(type, value, vE.Id);
                pGroup.Restrictions.Add(restriction);
            }
        }

        private void AddRestrictionWithList<T>(RestrictionType type, VisualElement vE, GroupWithUsers pGroup, List<T> value)
        {
            // Same rule as for booleans, with the default judged by the list restriction type.
            if (RestrictionWithList<T>.IsNotDefault(value))
            {
                RestrictionWithList<T> restriction = new RestrictionWithList<T>(type, value, vE.Id);
                pGroup.Restrictions.Add(restriction);
            }
        }

        private void AddRestrictionWithFilter(RestrictionType type, VisualElement vE, GroupWithUsers pGroup, ObjectsFilter value)
        {
            // Same rule for object filters.
            if (DorsaTor.Essential.RestrictionWithFilter.IsNotDefault(value))
            {
                DorsaTor.Essential.RestrictionWithFilter restriction = new DorsaTor.Essential.RestrictionWithFilter(type, value, vE.Id);
                pGroup.Restrictions.Add(restriction);
            }
        }

        private void AddRestrictionWithLong(RestrictionType type, VisualElement vE, GroupWithUsers pGroup, long value)
        {
            // Same rule for long values such as filter template ids.
            if (RestrictionWithLong.IsNotDefault(value))
            {
                RestrictionWithLong restriction = new RestrictionWithLong(type, value, vE.Id);
                pGroup.Restrictions.Add(restriction);
            }
        }
    }
}
