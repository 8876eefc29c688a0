/*
 * Declares MonitoringUnit, an empty subclass inheriting only ObvariaElementBase's events.
 */
namespace Obvaria.Elements
{
    public class MonitoringUnit : ObvariaElementBase
    {
    }
}
