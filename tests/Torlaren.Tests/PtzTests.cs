using System.Linq;
using Quasaren.Common.Enums;
using Quasaren.Common.Enums.PTZ;
using Quasaren.PTZcontrol;
using QUASARENCommon.PTZ;
using Xunit;

namespace Torlaren.Tests
{
    public class PtzTests
    {
        // As CameraChannel.PTZsendCommand calls it: the camera's protocol, its PTZ id, the move and
        // the enum values cast to bytes.
        private static byte[] Packet(PTZprotocolType protocol, byte camId, int x, int y, int z,
            PTZcameraFunction function, PTZfunctionMain main = PTZfunctionMain.CameraControl, params int[] param)
        {
            return new PTZ().Packet((byte)protocol, camId, x, y, z, (byte)main, (byte)function, param);
        }

        private static byte Sum(byte[] bytes, int from, int to)
        {
            int sum = 0;
            for (int i = from; i <= to; i++)
                sum += bytes[i];
            return (byte)sum;
        }

        [Fact]
        public void PanTiltZoomPacketsCarryTheMoveAndTheirChecksum()
        {
            // NOVUS c: left 20, up 10, zoom -20 (20/8 = 2 above the slow zoom base 144).
            byte[] c = Packet(PTZprotocolType.NOVUSc, 1, -20, 10, -20, PTZcameraFunction.Direction);
            Assert.Equal(new byte[] { 0xFA, 0x50, 1, 146, 148, 138 }, c.Take(6));
            Assert.Equal(Sum(c, 0, 5), c[6]);

            // NOVUS c1: pan speed 8-20/8 = 6 and tilt 8+64/8 capped to 15 in one byte, fast zoom wide.
            byte[] c1 = Packet(PTZprotocolType.NOVUSc1, 2, -20, 64, -40, PTZcameraFunction.Direction);
            Assert.Equal(new byte[] { 0xA5, 2, 0x10, 0x0F, 0x6F, 0x55 }, c1.Take(6));
            Assert.Equal(Sum(c1, 0, 5), c1[6]);

            // NOVUS c2: ASCII frame, camera 0x2A as "2A", pan right, checksum as two hex digits.
            byte[] c2 = Packet(PTZprotocolType.NOVUSc2, 0x2A, 30, 0, 0, PTZcameraFunction.Direction);
            Assert.Equal("*2A7505", System.Text.Encoding.ASCII.GetString(c2, 0, 7));
            Assert.Equal(Sum(c2, 0, 8).ToString("X2"), System.Text.Encoding.ASCII.GetString(c2, 9, 2));

            // Pelco-D: left + up + zoom in in one command byte, speeds as given, checksum without the sync byte.
            byte[] d = Packet(PTZprotocolType.PELCOd, 1, -20, 30, 5, PTZcameraFunction.Direction);
            Assert.Equal(new byte[] { 0xFF, 1, 0x00, 0x4C, 20, 30 }, d.Take(6));
            Assert.Equal(Sum(d, 1, 5), d[6]);
        }

        [Fact]
        public void PresetsStopAndNothingToSend()
        {
            Assert.Equal(new byte[] { 0xFF, 1, 0x00, 0x07, 0x00, 5, 0x0D }, Packet(PTZprotocolType.PELCOd, 1, 0, 0, 0, PTZcameraFunction.Preset_shot, param: 5));
            Assert.Equal(new byte[] { 0xFF, 1, 0x00, 0x03, 0x00, 5, 0x09 }, Packet(PTZprotocolType.PELCOd, 1, 0, 0, 0, PTZcameraFunction.Preset_set, param: 5));
            Assert.Equal(new byte[] { 0xFA, 0x50, 1, 128, 0, 0, 203 }, Packet(PTZprotocolType.NOVUSc, 1, 0, 0, 0, PTZcameraFunction.Stop));

            Assert.Null(Packet(PTZprotocolType.PELCOd, 1, 0, 0, 0, PTZcameraFunction.Preset_shot, param: 241));
            Assert.Null(Packet(PTZprotocolType.Unknown, 1, 10, 0, 0, PTZcameraFunction.Direction));
            Assert.Null(Packet(PTZprotocolType.PELCOd, 1, 10, 0, 0, PTZcameraFunction.Direction, PTZfunctionMain.Supplementary));
            Assert.Null(Packet(PTZprotocolType.PELCOd, 1, 0, 0, 0, PTZcameraFunction.Home));
        }

        [Fact]
        public void PelcoDDeletesAPresetAndClosesTheIrisWithTheirOwnOpcodes()
        {
            // Pelco-D command 2 0x05 is clear preset; command 1 0x04 is iris close, 0x02 iris open.
            Assert.Equal(new byte[] { 0xFF, 1, 0x00, 0x05, 0x00, 5, 0x0B }, Packet(PTZprotocolType.PELCOd, 1, 0, 0, 0, (PTZcameraFunction)0x33, param: 5));
            Assert.Equal(new byte[] { 0xFF, 1, 0x04, 0x00, 0x00, 0, 0x05 }, Packet(PTZprotocolType.PELCOd, 1, 0, 0, 0, PTZcameraFunction.IrisClose));
            Assert.Equal(new byte[] { 0xFF, 1, 0x02, 0x00, 0x00, 0, 0x03 }, Packet(PTZprotocolType.PELCOd, 1, 0, 0, 0, PTZcameraFunction.IrisOpen));
        }

        [Fact]
        public void CynixRequestNamesTheChannelAndTheMove()
        {
            DeviceType dt = default(DeviceType);
            Assert.Equal("127.0.0.1/httpapi/SendPTZ?action=sendptz&PTZ_CHANNEL=1&PTZ_MOVE=right,10&PTZ_TIMEOUT=400",
                PTZCynixHttpAPI.GetPTZUrl(1, "127.0.0.1", 64, 0, 0, PTZfunctionMain.CameraControl, PTZcameraFunction.Direction, null, dt, 100));
            Assert.Equal("127.0.0.1/httpapi/SendPTZ?action=sendptz&PTZ_CHANNEL=2&PTZ_MOVE=leftup,2,1&PTZ_TIMEOUT=400",
                PTZCynixHttpAPI.GetPTZUrl(2, "127.0.0.1", -7, 1, 0, PTZfunctionMain.CameraControl, PTZcameraFunction.Direction, null, dt, 100));
            Assert.Equal("127.0.0.1/httpapi/SendPTZ?action=sendptz&PTZ_CHANNEL=1&PTZ_MOVE=zoomin&PTZ_TIMEOUT=350",
                PTZCynixHttpAPI.GetPTZUrl(1, "127.0.0.1", 5, 5, -3, PTZfunctionMain.CameraControl, PTZcameraFunction.Direction, null, dt, 100));
            Assert.Equal("127.0.0.1/httpapi/SendPTZ?action=sendptz&PTZ_CHANNEL=1&PTZ_PRESETGOTO=132",
                PTZCynixHttpAPI.GetPTZUrl(1, "127.0.0.1", 0, 0, 0, PTZfunctionMain.CameraControl, PTZcameraFunction.Preset_shot_FullScreen_Rect, new[] { 2 }, dt, 100));
            Assert.Equal("", PTZCynixHttpAPI.GetPTZUrl(1, "127.0.0.1", 0, 0, 0, PTZfunctionMain.CameraControl, PTZcameraFunction.Preset_shot, new[] { -1 }, dt, 100));
            Assert.Equal("", PTZCynixHttpAPI.GetPTZUrl(1, "127.0.0.1", 0, 0, 0, PTZfunctionMain.Supplementary, PTZcameraFunction.Home, null, dt, 100));
        }

        [Fact]
        public void ClickOnTheVideoWidgetGivesTheAxisValue()
        {
            Assert.Equal(0.5, GeometricCalculator.CalculatePTZAxis(480, 640));
            Assert.Equal(-0.25, GeometricCalculator.CalculatePTZAxis(240, 640));
            Assert.Equal(1, GeometricCalculator.CalculatePTZAxis(700, 640));
            Assert.Equal(-1, GeometricCalculator.CalculatePTZAxis(-10, 640));
            Assert.Equal(0, GeometricCalculator.CalculatePTZAxis(330, 640, 0.1));
            Assert.Equal(0.125, GeometricCalculator.CalculatePTZAxis(360, 640, 0.1));
        }
    }
}
