namespace Torlaren.Integrations.Polon.P6000
{
    /// <summary>
    /// Marks a device on a 6000 panel line (detector, input, linear element).
    /// </summary>
    public interface IPolon6000Device
    {
    }
}
