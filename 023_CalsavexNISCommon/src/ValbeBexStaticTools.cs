/*
 * Stateless helpers for the controller integration. They map a reported controller packet type to
 * a controller type, list the door counts each type allows, append text to a log file, and pack a
 * date into an int.
 */
using Calsavex.NIS.Common.Essential.Integrations.KaDe;
using System;
using ZENRIREN.Entities.Enums;
using System.Collections.Generic;
using Utilities;
using static Calsavex.NIS.Common.Essential.Integrations.KaDe.StaticToolsProtocol;

namespace Calsavex.NIS.Common
{
    public static class ValbeBexStaticTools
    {
        public static CONTROLLER_TYPE GetValbeBexControllerType(KaDeContTypePacket kadeContPacket)
        {
            // IP and KS20 variants map to KS1012RS or KS1024RS by their 12 or 24 suffix; any other
            // value falls back to KS1012RS.
            switch (kadeContPacket)
            {
                case KaDeContTypePacket.KS1012RS: return CONTROLLER_TYPE.KS1012RS;
                case KaDeContTypePacket.KS1024RS: return CONTROLLER_TYPE.KS1024RS;
                case KaDeContTypePacket.KS1012IP: return CONTROLLER_TYPE.KS1012RS;
                case KaDeContTypePacket.KS1024IP: return CONTROLLER_TYPE.KS1024RS;
                case KaDeContTypePacket.KS2012IP: return CONTROLLER_TYPE.KS1012RS;
                case KaDeContTypePacket.KS2024IP: return CONTROLLER_TYPE.KS1024RS;
                case KaDeContTypePacket.KZ2000MIP: return CONTROLLER_TYPE.KZ2000M;
                case KaDeContTypePacket.KZ2000UIP: return CONTROLLER_TYPE.KZ2000U;
                default: return CONTROLLER_TYPE.KS1012RS;
            }
        }

        public static void AddKaDeLog(string text, string filename = "ValbeBex.log")
        {
            LogsTools.AddLogToFile(text, filename);
        }

        public static List<int> GetDoorPossibleCount(CONTROLLER_TYPE contType)
        {
            // Unknown types default to a single door, like the KZ2000 types.
            switch (contType)
            {
                case CONTROLLER_TYPE.KS1012RS: return new List<int> { 1, 2 };
                case CONTROLLER_TYPE.KS1024RS: return new List<int> { 2, 4 };
                case CONTROLLER_TYPE.KZ2000M: return new List<int> { 1 };
                case CONTROLLER_TYPE.KZ2000U: return new List<int> { 1 };
                default: return new List<int> { 1 };
            }
        }
        /// <summary>
        /// Joins the two-digit year, month and day with a trailing 01 and parses the eight digits.
        /// The largest result, 99123101, fits in an Int32.
        /// </summary>
        public static int DateTimeToInt(DateTime dt)
        {
            return Convert.ToInt32(dt.ToString("yy") + dt.ToString("MM") + dt.ToString("dd") + "01");
        }
    }
}
