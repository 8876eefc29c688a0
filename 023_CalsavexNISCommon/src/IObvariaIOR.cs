namespace Obvaria.Interfaces
{
    /// <summary>
    /// An input, output or relay of an Obvaria or Varya unit: an element reached over SNMP like
    /// the others, told apart from the units, areas and sectors.
    /// </summary>
    public interface IObvariaIOR : IObvariaElement
    {
    }
}
