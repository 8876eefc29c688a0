/*
 * Names the kinds of restriction, first as PascalCase members numbered 0 to 19 in order, then as
 * uppercase aliases that repeat those numbers. The aliases carry XmlIgnore, so XML serialization
 * works with the PascalCase names.
 */
namespace DorsaTor.Essential
{
    public enum RestrictionType
    {
        /// <summary>
        /// Values are implicit, so inserting or reordering a member here renumbers every later
        /// member and every alias bound to it.
        /// </summary>
        IsHidden,
        IsPasswordRequired,
        OrderKinds,
        IsSliderDisabled,
        IsSwitchDisabled,
        Readers,
        StreamsSelectionFilter,
        IsPTZAllowed,
        IsDisplaySelectionEnabled,
        IsOrdersEnabled,
        AppObjectsFilter,
        LogsFilterTemplate,
        IsAlarmsOnly,
        IsNLogControlDevicesTreeVisible,
        IsNLogControlOtherVisible,
        IsShowEventsHidden,
        IsVolumeAllowed,
        IsMicrophoneAllowed,
        EditTimeTrigger,
        MeasureElementsFilter,
        /// <summary>
        /// Each alias equals its PascalCase member, e.g. ALLOW_PTZ is IsPTZAllowed, 7. Because two
        /// names share each such value, Enum.ToString may return either name.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore] ALLOW_PTZ = IsPTZAllowed,
        [System.Xml.Serialization.XmlIgnore] APP_OBJECTS_FILTER = AppObjectsFilter,
        [System.Xml.Serialization.XmlIgnore] CAN_EDIT_TIME_TRIGGER = EditTimeTrigger,
        [System.Xml.Serialization.XmlIgnore] ENABLE_ORDERS = IsOrdersEnabled,
        [System.Xml.Serialization.XmlIgnore] IS_ALARM_ONLY = IsAlarmsOnly,
        [System.Xml.Serialization.XmlIgnore] IS_DISPLAY_SELECTION_ENABLED = IsDisplaySelectionEnabled,
        [System.Xml.Serialization.XmlIgnore] IS_PASSWORD_REQUIRED = IsPasswordRequired,
        [System.Xml.Serialization.XmlIgnore] IS_SLIDER_DISABLED = IsSliderDisabled,
        [System.Xml.Serialization.XmlIgnore] IS_SWITCH_DISABLED = IsSwitchDisabled,
        [System.Xml.Serialization.XmlIgnore] LOGS_FILTER_TEMPLATE = LogsFilterTemplate,
        [System.Xml.Serialization.XmlIgnore] MEASURE_ELEMENTS_FILTER = MeasureElementsFilter,
        [System.Xml.Serialization.XmlIgnore] ORDERS_KINDS = OrderKinds,
        [System.Xml.Serialization.XmlIgnore] READERS = Readers,
        [System.Xml.Serialization.XmlIgnore] STREAMS_SELECTION_FILTER = StreamsSelectionFilter
    }
}
