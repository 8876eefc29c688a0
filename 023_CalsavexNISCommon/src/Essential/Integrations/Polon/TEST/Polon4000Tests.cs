/*
 * Test helpers that fill a PolonPacket, passed by ref, with fixed event values stamped with the
 * current time, so parsing and handling code can be exercised without a panel connection. Three
 * helpers replace the caller's packet with a new object. The change-part helper edits the existing
 * packet instead, so it must follow one of the others.
 */
using System;

namespace Calsavex.NIS.Common.Essential.Integrations.Polon.TEST
{
    public static class Polon4000Tests
    {
    #region MOCK_OBJECTS

        public static void PolonPacketMOCK_EWK(ref PolonPacket packet)
        {
            // Assigns a new object to the caller's variable. Any earlier packet is dropped, and
            // fields not listed keep their defaults.
            packet = new PolonPacket()
            {
                CentNb = 2,
                LoopNb = 3004,
                ZoneNb = 198,
                IONumber = 6,
                ElemNb = 44,
                EvTime = DateTime.Now,
                EvKind = PolonEventStateType.AlarmROP,
                AdditionalDesc = ""
            };
        }

        // тревога ИП ЦУС-С5-01 адр 15
        public static void PolonPacketMOCK_Centrala2_ROP(ref PolonPacket packet)
        {
            packet = new PolonPacket()
            {
                CentNb = 2,
                LoopNb = 1001,
                ZoneNb = 1,
                ElemNb = 2,
                EvTime = DateTime.Now,
                EvKind = PolonEventStateType.AlarmROP,
                AdditionalDesc = ""
            };
        }

        // Начало обмена данными с WinAKOS
        public static void PolonPacketMOCK_Connect(ref PolonPacket packet)
        {
            packet = new PolonPacket()
            {
                CentNb = 0,
                LoopNb = 0,
                ZoneNb = 0,
                IONumber = 100,
                ElemNb = 107,
                EvTime = DateTime.Now,
                EvKind = PolonEventStateType.ChangePartState,
                AdditionalDesc = ""
            };
        }

        // словить полонное сообщение «Изменен объект ТРАКТ ** [номер трата], ЧАСТЬ 3», для проверки разбора данных об изменении объекта…стр 27
        public static void PolonPacketMOCK_ChangePart(ref PolonPacket packet)
        {
            // Only IONumber changes. The packet must already exist, for example from the connect
            // mock, or this line throws on null.
            packet.IONumber = 3;
        }

#endregion
    }
}
