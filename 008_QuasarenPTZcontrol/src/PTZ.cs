/*
 * Turns a pan/tilt/zoom request into something a camera can receive, in two ways. PTZ owns one
 * builder for each serial protocol, and Packet picks one by a numeric code and returns the byte
 * frame it builds, or null. PTZCynixHttpAPI instead builds an HTTP query string. GetPTZUrl writes
 * the path and channel, then one parameter for the requested function. It hands direction moves to
 * GetDirection, which turns the X, Y and Z speeds into a move word, step values and a timeout.
 * Neither class keeps per-call state: PTZ's builders are created once with the instance and
 * reused.
 */
using System;
using System.Linq;

using Quasaren.PTZcontrol.Protocol;
using Quasaren.Common.Enums;
using Quasaren.Common.Enums.PTZ;

namespace Quasaren.PTZcontrol
{
    [Serializable]
    public class PTZ
    {
        /// <summary>
        /// Builders for protocol codes 0 to 3 in declaration order, matching the cases in Packet.
        /// </summary>
        private PTZprotocolNOVUSc NOVUSc = new PTZprotocolNOVUSc();
        private PTZprotocolNOVUSc1 NOVUSc1 = new PTZprotocolNOVUSc1();
        private PTZprotocolNOVUSc2 NOVUSc2 = new PTZprotocolNOVUSc2();
        private PTZprotocolPELCOd PELCOd = new PTZprotocolPELCOd();

        /// <summary>
        /// Returns a frame only when functionMain is 0; any other value gives null without touching
        /// the builders. Protocol codes 0 to 3 select a builder and anything else gives null. The
        /// chosen builder can also return null for a function code or parameter it rejects, so a
        /// null result can come from either level.
        /// </summary>
        public byte[] Packet(byte protocol, byte CamID, int X, int Y, int Z, byte functionMain, byte function, params int[] param)
        {
            if (functionMain == 0)
            {
                switch (protocol)
                {
                    case 0:
                        return NOVUSc.MakePacket(CamID, X, Y, Z, function, param);
                    case 1:
                        return NOVUSc1.MakePacket(CamID, X, Y, Z, function, param);
                    case 2:
                        return NOVUSc2.MakePacket(CamID, X, Y, Z, function, param);
                    case 3:
                        return PELCOd.MakePacket(CamID, X, Y, Z, function, param);
                    default:
                        return null;
                }
            }
            return null;
        }
    }

    //Cynix net cams
    //Remote Control API Specification
    public class PTZCynixHttpAPI
    {
        static bool menu = false;

        /********************************************************
         * 
         * http://[IP-ADDRESS]/httpapi/SendPTZ?action=sendptz&PTZ_CHANNEL=1&PTZ_MOVE=stop
        */
        public static String GetPTZUrl(int channelNb, string ip, int X, int Y, int Z, PTZfunctionMain functionMain, PTZcameraFunction function, int[] param, DeviceType dt, int breakMs)
        {
            // Only the CameraControl group yields a URL; every other group returns string.Empty.
            if (functionMain == PTZfunctionMain.CameraControl)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // ip is prepended exactly as given, so any scheme or port must already be part of
                // it. The trailing ampersands let the channel and then the function parameter
                // follow.
                sb.Append(ip + "/httpapi/SendPTZ?action=sendptz&");

                sb.Append("PTZ_CHANNEL=" + channelNb.ToString() + "&");

                // A function with no case here is not rejected: the URL is still returned, ending
                // in "PTZ_CHANNEL=n&" with no command.
                switch (function)
                {
                    case PTZcameraFunction.Direction:
                        sb.Append("PTZ_MOVE=" + GetDirection(X, Y, Z, dt, breakMs));
                        break;
                    case PTZcameraFunction.FocusingNear:
                        sb.Append("PTZ_MOVE=focusnear&PTZ_TIMEOUT=250");
                        break;
                    case PTZcameraFunction.FocusingFar:
                        sb.Append("PTZ_MOVE=focusfar&PTZ_TIMEOUT=250");
                        break;
                    case PTZcameraFunction.AutoFocusing:
                        sb.Append("PTZ_FOCUSAUTO=1");
                        break;

                    case PTZcameraFunction.IrisOpen:
                        sb.Append("PTZ_MOVE=irisopen");
                        break;
                    case PTZcameraFunction.IrisClose:
                        sb.Append("PTZ_MOVE=irisclose");
                        break;

                    case PTZcameraFunction.Preset_shot:
                        // A missing, empty or -1 first parameter means no preset was given, and
                        // the whole URL is dropped by returning an empty string rather than a
                        // half-built query.
                        if (param == null || param.Count() == 0 || param[0] == -1)
                        {
                            return string.Empty;
                        }
                        sb.Append("PTZ_PRESETGOTO=" + param[0].ToString());
                        break;
                    case PTZcameraFunction.Preset_set:
                        if (param == null || param.Count() == 0 || param[0] == -1)
                        {
                            return string.Empty;
                        }
                        sb.Append("PTZ_PRESETSET=" + param[0].ToString());
                        break;


                    case PTZcameraFunction.Home:
                        sb.Append("PTZ_MOVE=home");
                        break;

                    case PTZcameraFunction.BackLightOn:
                        sb.Append("PTZ_LIGHT=1");
                        break;
                    case PTZcameraFunction.BackLightOff:
                        sb.Append("PTZ_LIGHT=0");
                        break;

                    case PTZcameraFunction.MenuOpen:
                        sb.Append("PTZ_MENUON=1");
                        break;
                    case PTZcameraFunction.MenuClose:
                        sb.Append("PTZ_MENUESC=1");
                        break;
                    case PTZcameraFunction.MenuEnter:
                        sb.Append("PTZ_MENUENTER=1");
                        break;


                    // These three cases shift the preset number into separate blocks of slots.
                    // With param[0] = 3 this case sends 133, the circle case 143 and the full-rect
                    // case 153.
                    case PTZcameraFunction.Preset_shot_FullScreen_Rect://130 ~ 
                        if (param == null || param.Count() == 0 || param[0] == -1)
                        {
                            return string.Empty;
                        }
                        sb.Append("PTZ_PRESETGOTO=" + (130 + param[0]).ToString());
                        break;
                    case PTZcameraFunction.Preset_shot_FullScreen_Circle://140~
                        if (param == null || param.Count() == 0 || param[0] == -1)
                        {
                            return string.Empty;
                        }
                        sb.Append("PTZ_PRESETGOTO=" + (140 + param[0]).ToString());
                        break;


                    case PTZcameraFunction.Preset_shot_Full_Rect://150~
                        if (param == null || param.Count() == 0 || param[0] == -1)
                        {
                            return string.Empty;
                        }
                        sb.Append("PTZ_PRESETGOTO=" + (150 + param[0]).ToString());
                        break;


                }//switch

                return sb.ToString();
            }

            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds the PTZ_MOVE value. Speeds are scaled from 0..64 to steps by rounding up |v| / 64
        /// * 10: |X| = 32 gives 5, |X| = 1 gives 1, |X| = 64 gives 10, and magnitudes above 64 give
        /// values above 10.
        /// </summary>
        private static String GetDirection(int X, int Y, int Z, DeviceType dt, int breakMs)
        {


            string x = System.Math.Ceiling(System.Convert.ToDouble(System.Math.Abs(X)) / (64.0) * 10).ToString();
            string y = System.Math.Ceiling(System.Convert.ToDouble(System.Math.Abs(Y)) / (64.0) * 10).ToString();
            string direction = string.Empty;

            // The checks run in sequence and a later match overwrites an earlier one, so the
            // diagonal tests placed last win when X and Y are both non-zero. For X = 32 and Y =
            // -64 the string becomes "right,5", then "down,10", then "rightdown,5,10".
            if (X == 0 && Y == 0 && Z == 0)
                direction = "stop";
            if (X > 0)
                direction = "right," + x;
            if (X < 0)
                direction = "left," + x;
            if (Y > 0)
                direction = "up," + y;
            if (Y < 0)
                direction = "down," + y;
            if (Y > 0 && X > 0)
                direction = "rightup," + x + "," + y;
            if (Y < 0 && X > 0)
                direction = "rightdown," + x + "," + y;
            if (Y < 0 && X < 0)
                direction = "leftdown," + x + "," + y;
            if (Y > 0 && X < 0)
                direction = "leftup," + x + "," + y;

            // Any zoom replaces the pan/tilt move entirely, because direction is reassigned rather
            // than appended; negative Z zooms in. The timeout is breakMs plus 250 for zoom and
            // plus 300 otherwise. With breakMs = 100, the example above ends "&PTZ_TIMEOUT=400".
            if (Z != 0)
            {
                direction = (Z < 0 ? "zoomin" : "zoomout") + "&PTZ_TIMEOUT=" + (breakMs + 250).ToString();
            }
            else
            {
                direction = direction + "&PTZ_TIMEOUT=" + (breakMs + 300).ToString();
            }

            return direction;
        }

    }
}
