/*
 * Decodes a central's status from a block of consecutive registers into read-only flags.
 * register[0] supplies existence and the alarm-mode flag, and register[1] supplies the alarm,
 * damage and on flags. Registers 4 to 8 supply the LED-style flags, but only when nine or more
 * values are passed. The single-register constructor instead fills one flag chosen by the register
 * type. Once built, an instance does not change, except for the two Can* properties.
 */
namespace Torlaren.Integrations.Polon.Common
{
    public class CentralState
    {
        bool alarmCentralState = false;     // Tryb alarmowy central
        bool centralState = false;
        bool lower16BitCRC = false;
        bool older16BitCRC = false;
        bool committing = false;        // Commited state (COMM LED)
        bool erasing = false;       // Erased state (CLEAR LED)
        bool testing = false;       // Test state (TEST LED)
        bool blocking = false;      // Blocked state (BLKD LED)
        bool enableFTP = false;     // Enable FTP state (FT_E LED)
        bool canCommitAlarm = false;
        bool canEraseAlarm = false;
        bool stateAlarm = false;        // Fire alarm
        bool stateDamage = false;       // Damage
        bool elementExist = false;
        bool stateOn = false;       // Running of the central

        public bool AlarmCentralState
        {
            get { return alarmCentralState; }
        }

        public bool Lower16BitCRC
        {
            get { return lower16BitCRC; }
        }

        public bool Older16BitCRC
        {
            get { return older16BitCRC; }
        }

        public bool Committing
        {
            get { return committing; }
        }

        public bool Erasing
        {
            get { return erasing; }
        }

        public bool Testing
        {
            get { return testing; }
        }

        public bool Blocking
        {
            get { return blocking; }
        }

        public bool EnableFTP
        {
            get { return enableFTP; }
        }

        /// <summary>
        /// These are not decoded from any register. Both start false and change only when a caller
        /// sets them.
        /// </summary>
        public bool CanCommitAlarm { get; set; }

        public bool CanEraseAlarm { get; set; }

        public bool Alarm
        {
            get { return stateAlarm; }
        }

        public bool Damage
        {
            get { return stateDamage; }
        }

        public bool ElementExist
        {
            get { return elementExist; }
        }

        public bool On
        {
            get { return stateOn; }
        }

        /// <summary>
        /// Private, so outside code must build an instance through a register constructor.
        /// </summary>
        private CentralState()
        { }

        /// <summary>
        /// Needs at least two entries: a shorter array throws IndexOutOfRangeException and null
        /// throws NullReferenceException. When register[0] is 65535 every bit is set, so
        /// ElementExist is false yet every register[0] mask still matches.
        /// </summary>
        public CentralState(ushort[] register)
        {
            elementExist = !(register[0] == 65535);
                
            centralState = ((register[0] & (ushort)1) == (ushort)1);        // 0 = working
            // The six alternatives reduce to bit 1 or bit 2 being set: 0x0004 gives true, 0x0003
            // gives true and 0x0001 gives false.
            alarmCentralState = ((register[0] & (ushort)6) == (ushort)6 || (register[0] & (ushort)7) == (ushort)7 || (register[0] & (ushort)2) == (ushort)2 || (register[0] & (ushort)3) == (ushort)3 || (register[0] & (ushort)4) == (ushort)4 || (register[0] & (ushort)5) == (ushort)5);

            stateAlarm = ((register[1] & (ushort)1) == (ushort)1);
            stateDamage = ((register[1] & (ushort)2) == (ushort)2);
            // Worked case: register[1] = 0x0081 makes both Alarm (bit 0) and On (bit 7) true,
            // while Damage stays false.
            stateOn = ((register[1] & (ushort)128) == (ushort)128);     //step register, ON = 0

            // The extended block reads indices 4 through 8, each with its own mask, so it is
            // decoded only when all nine registers are there. With fewer, these flags stay false.
            if (register.Length > 8)
            {
                committing = ((register[4] & (ushort)4) == (ushort)4);        // 2 = Commit LED
                erasing = ((register[5] & (ushort)8) == (ushort)8);        // 3 = erased LED
                blocking = ((register[6] & (ushort)1) == (ushort)1);    // 0 = blocked
                testing = ((register[7] & (ushort)2) == (ushort)2);       // 1 = testing
                enableFTP = ((register[8] & (ushort)16) == (ushort)16);  // 4 = enableFTP
            }
        }

        
        /// <summary>
        /// Same decoding as the ushort[] overload, for int data. The masks widen to int, so bits
        /// above 15 are ignored, and only the exact value 65535 in register[0] marks the element as
        /// absent.
        /// </summary>
        public CentralState(int[] register)
        {
            elementExist = !(register[0] == 65535);

            centralState = ((register[0] & (ushort)1) == (ushort)1);        // 0 = working
            alarmCentralState = ((register[0] & (ushort)6) == (ushort)6 || (register[0] & (ushort)7) == (ushort)7 || (register[0] & (ushort)2) == (ushort)2 || (register[0] & (ushort)3) == (ushort)3 || (register[0] & (ushort)4) == (ushort)4 || (register[0] & (ushort)5) == (ushort)5);

            stateAlarm = ((register[1] & (ushort)1) == (ushort)1);
            stateDamage = ((register[1] & (ushort)2) == (ushort)2);
            stateOn = ((register[1] & (ushort)128) == (ushort)128);     //step register, ON = 0

            if (register.Length > 8)
            {
                committing = ((register[4] & (ushort)4) == (ushort)4);        // 2 = Commit LED
                erasing = ((register[5] & (ushort)8) == (ushort)8);        // 3 = erased LED
                blocking = ((register[6] & (ushort)1) == (ushort)1);    // 0 = blocked
                testing = ((register[7] & (ushort)2) == (ushort)2);       // 1 = testing
                enableFTP = ((register[8] & (ushort)16) == (ushort)16);  // 4 = enableFTP
            }
        }

        /// <summary>
        /// Decodes one register whose meaning is picked by reg. StateRegister takes Alarm from bit
        /// 0 and DamageRegister takes Damage from bit 1. The block and test types leave every flag
        /// except ElementExist false. An alias such as ElementFault selects the DamageRegister
        /// branch because it shares that value.
        /// </summary>
        public CentralState(ushort register, Polon6000RegisterType reg)
        {
            elementExist = !(register == 65535);
            switch (reg)
            {
                case Polon6000RegisterType.StateRegister:
                    stateAlarm = ((register & (ushort)1) == (ushort)1);
                    break;
                case Polon6000RegisterType.DamageRegister:
                    stateDamage = ((register & (ushort)2) == (ushort)2);
                    break;
                default:
                    break;
            }
        }

    }
}
