/*
 * Exposes an object's trouble cache through the troubleCahe property.
 */
namespace Calsavex.NIS.Common.DeviceTrouble
{
    public interface IDeviceTrouble
    {
        BaseTroubleCache troubleCahe { get; }
    }
}
