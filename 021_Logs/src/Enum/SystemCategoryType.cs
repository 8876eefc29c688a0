namespace Logs.Enum
{
    /// <summary>
    /// Values count from zero in declaration order, so alarms is 0 and the default; add new
    /// categories at the end to keep existing values stable.
    /// </summary>
    public enum SystemCategoryType
    {
        alarms,
        violations,
        sabotages,
        damages,
        operations,
        errors,
        operators,
        virtualZones,
        application,
        devices,
        service,
        video,
        usersAndCards,
        zones,
        other,
    }
}
