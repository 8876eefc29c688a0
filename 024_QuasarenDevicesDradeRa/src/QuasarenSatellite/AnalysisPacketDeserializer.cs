using DorteZa.Command;
using Newtonsoft.Json.Linq;
using Quasaren.Common.Net;
using Quasaren.Common.VssCommon.VideoEvents.Enums;

namespace Quasaren.Device.DeviceIP.DradeRa.QuasarenSatellite
{
    /// <summary>
    /// Reads the analytics packet a remote server sends: as the object itself (binary) or as
    /// its JSON form, where the detection is a simple one when it carries a DetectionEventType.
    /// </summary>
    public static class AnalysisPacketDeserializer
    {
        public static AnalysisPacket ConvertComandToAnalysisPackage(Command cmd)
        {
            if (cmd?.ParameterValue is AnalysisPacket packet)
                return packet;

            if (cmd?.ParameterValue is JObject json)
            {
                JObject frame = json["Frame"] as JObject;
                AnalysisDetection detection = null;
                if (frame != null)
                    detection = frame["DetectionEventType"] != null ? frame.ToObject<SimpleAnalysisDetection>() : frame.ToObject<AnalysisDetection>();
                return new AnalysisPacket(detection, (int?)json["StreamId"] ?? 0);
            }

            return null;
        }
    }
}
