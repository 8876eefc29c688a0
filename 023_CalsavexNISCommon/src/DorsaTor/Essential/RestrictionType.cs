namespace DorsaTor.Essential
{
    /// <summary>
    /// The values are implicit and in order, so new restrictions go at the end to keep stored
    /// values valid.
    /// </summary>
    public enum RestrictionType
    {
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
        MeasureElementsFilter
    }
}
