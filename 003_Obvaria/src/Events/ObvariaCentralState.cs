/*
 * Names nine central-unit conditions, numbered 0 to 8 implicitly, so the default value is
 * Connected.
 */
namespace Obvaria.Events
{
    public enum ObvariaCentralState
    {
        Connected,
        Alarm,
        Damage,
        FLEError,
        FLMError,
        Sabotage,
        Undervoltage,
        Voltage,
        WrongSN
    }
}
