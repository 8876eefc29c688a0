/*
 * Video setup contract that adds codec, colour adjustment, framerate, quality and a pixel Size
 * resolution to the ISetup reload call.
 */
using System.Drawing;
using Quasaren.Common.Base;
using Quasaren.Devices;

namespace Quasaren.Common.Interfaces.Devices
{
    public interface ISetupVideo : ISetup
    {
        VideoCodec Codec { get; set; }
        ColorAdjust ColorAdjust { get; set; }
        int Framerate { get; set; }
        VideoQuality Quality { get; set; }
        Size Resolution { get; set; }
    }
}
