using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Calsavex.NIS.Common;

namespace DorsaTor.Essential
{
    /// <summary>
    /// Which restrictions a visual element offers, and which VERestrictions property holds each
    /// restriction (the property marked with the restriction's attribute).
    /// </summary>
    public static class RestrictionsDictionaries
    {
        private static readonly Dictionary<RestrictionType, Type> s_attributes = new Dictionary<RestrictionType, Type>
        {
            { RestrictionType.IsHidden, typeof(AttributeIsHidden) },
            { RestrictionType.IsPasswordRequired, typeof(AttributeIsPasswordRequired) },
            { RestrictionType.OrderKinds, typeof(AttributeOrderKinds) },
            { RestrictionType.IsSliderDisabled, typeof(AttributeIsSliderDisabled) },
            { RestrictionType.IsSwitchDisabled, typeof(AttributeIsSwitchDisabled) },
            { RestrictionType.Readers, typeof(AttributeReaders) },
            { RestrictionType.StreamsSelectionFilter, typeof(AttributeStreamsSelectionFilter) },
            { RestrictionType.IsPTZAllowed, typeof(AttributeIsPTZAllowed) },
            { RestrictionType.IsDisplaySelectionEnabled, typeof(AttributeIsDisplaySelectionEnabled) },
            { RestrictionType.IsOrdersEnabled, typeof(AttributeIsOrdersEnabled) },
            { RestrictionType.AppObjectsFilter, typeof(AttributeAppObjectsFilter) },
            { RestrictionType.LogsFilterTemplate, typeof(AttributeLogsFilterTemplate) },
            { RestrictionType.IsAlarmsOnly, typeof(AttributeIsAlarmsOnly) },
            { RestrictionType.IsNLogControlDevicesTreeVisible, typeof(AttributeIsNLogControlDevicesVisible) },
            { RestrictionType.IsNLogControlOtherVisible, typeof(AttributeIsNLogControlOtherVisible) },
            { RestrictionType.IsShowEventsHidden, typeof(AttributeIsShowEventsHidden) },
            { RestrictionType.IsVolumeAllowed, typeof(AttributeIsVolumeAllowed) },
            { RestrictionType.IsMicrophoneAllowed, typeof(AttributeIsMicrophoneAllowed) },
            { RestrictionType.EditTimeTrigger, typeof(AttributeEditTriggerTime) },
            { RestrictionType.MeasureElementsFilter, typeof(AttributeMeasureElementsFilter) },
        };

        public static PropertyDescriptor GetPropertyDescriptorFor(RestrictionType type)
        {
            var attribute = s_attributes[type];
            return TypeDescriptor.GetProperties(typeof(VERestrictions)).Cast<PropertyDescriptor>()
                .First(p => p.Attributes[attribute] != null);
        }

        /// <summary>
        /// Every element can be hidden; the others follow the element's kind.
        /// </summary>
        public static List<RestrictionType> GetRestrictionTypesFor(VisualElement element)
        {
            var types = new List<RestrictionType> { RestrictionType.IsHidden };
            if (element is IPassword)
                types.Add(RestrictionType.IsPasswordRequired);
            if (element is DeviceElement)
                types.Add(RestrictionType.OrderKinds);
            if (element is PWMOutputElement)
                types.AddRange(new[] { RestrictionType.IsSliderDisabled, RestrictionType.IsSwitchDisabled });
            if (element is IReaders)
                types.Add(RestrictionType.Readers);
            if (element is DisplayElement)
                types.AddRange(new[] { RestrictionType.StreamsSelectionFilter, RestrictionType.IsPTZAllowed, RestrictionType.IsVolumeAllowed, RestrictionType.IsMicrophoneAllowed });
            if (element is PTZControlElement)
                types.Add(RestrictionType.IsDisplaySelectionEnabled);
            if (element is SynopticTableElement)
                types.AddRange(new[] { RestrictionType.IsOrdersEnabled, RestrictionType.AppObjectsFilter });
            if (element is MeasureElement)
                types.Add(RestrictionType.MeasureElementsFilter);
            if (element is NLogControlElement)
                types.AddRange(new[] { RestrictionType.LogsFilterTemplate, RestrictionType.IsAlarmsOnly, RestrictionType.IsNLogControlDevicesTreeVisible, RestrictionType.IsNLogControlOtherVisible, RestrictionType.IsShowEventsHidden });
            if (element is IEditTimeTrigger)
                types.Add(RestrictionType.EditTimeTrigger);
            return types;
        }
    }
}
