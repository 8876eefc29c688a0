/*
 * Functions a controller axis can drive: pan, tilt, zoom or digital zoom.
 */
namespace Quasaren.Common.Controller.Enums
{
    public enum ControllerAxisFunction
    {
        pan,
        tilt,
        zoom,
        zoomDigital,
    };
}
