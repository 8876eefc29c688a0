namespace Logs.Enum
{
    /// <summary>
    /// Values count from zero in declaration order, so AlarmsCategory is 0 and the default; add new
    /// categories at the end to keep existing values stable.
    /// </summary>
    public enum SystemCategoryType
    {
        AlarmsCategory,
        ViolationsCategory,
        SabotagesCategory,
        DamagesCategory,
        OperationsCategory,
        ErrorsCategory,
        OperatorCategory,
        VirtualZonesCategory,
        ApplicationCategory,
        DevicesCategory,
        ServiceCategory,
        VideoCategory,
        AccessControllCategory,
        ZonesCategory,
        OtherCategory,
    }
}
