/// <summary>
/// Global-namespace enum with three log types: standard, detailed, service.
/// </summary>
public enum GalaxyLogType
{
    standard,
    detailed,
    service
}
