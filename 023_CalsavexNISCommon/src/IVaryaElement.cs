using Obvaria.Interfaces;

namespace Varya.Interfaces
{
    /// <summary>
    /// Marks the elements of a Varya system. They share the Obvaria element contract but are
    /// told apart from Obvaria's own elements (their configuration is read by
    /// VaryaConfigurationUpdater).
    /// </summary>
    public interface IVaryaElement : IObvariaElement
    {
    }
}
