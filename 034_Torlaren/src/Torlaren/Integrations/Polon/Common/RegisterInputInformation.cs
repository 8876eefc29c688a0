/*
 * Decodes a single register of central input bits into read-only flags. Bit 0 drives both
 * CentralState and Blocking, and bits 1 to 4 drive Testing, Committing, Erasing and EnableFTP. The
 * Can* properties are set only by callers.
 */
namespace Torlaren.Integrations.Polon.Common
{
    public class RegisterInputInformation
    {
        bool alarmCentralState = false;     // Tryb alarmowy central
        bool centralState = false;  // Working state (POWER LED) on the 4009 module
        bool lower16BitCRC = false;
        bool older16BitCRC = false;
        bool committing = false;        // Commited state (COMM LED)
        bool erasing = false;       // Erased state (CLEAR LED)
        bool testing = false;       // Test state (TEST LED)
        bool blocking = false;      // Blocked state (BLKD LED)
        bool enableFTP = false;     // Enable FTP state (FT_E LED)
        bool canCommitAlarm = false;
        bool canEraseAlarm = false;
        
        public bool AlarmCentralState
        {
            get { return alarmCentralState; }
        }

        public bool CentralState
        {
            get { return centralState; }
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

        public bool CanCommitAlarm { get; set; }

        public bool CanEraseAlarm { get; set; }

        /// <summary>
        /// Private, so outside code must pass a register.
        /// </summary>
        private RegisterInputInformation()
        { }

        public RegisterInputInformation(ushort register)
        {
            // True only when bits 1 and 2 are both set, since the 7 test is covered by the 6 test.
            // So 0x0006 and 0x000F give true, while 0x0002 and 0x0004 give false; CentralState, by
            // contrast, accepts either bit.
            alarmCentralState = ((register & (ushort)6) == (ushort)6 || (register & (ushort)7) == (ushort)7);
            centralState = ((register & (ushort)1) == (ushort)1);
            // Reads the same bit as centralState, so the two always agree; 0x0001 sets both.
            blocking = ((register & (ushort)1) == (ushort)1);
            testing = ((register & (ushort)2) == (ushort)2);
            committing = ((register & (ushort)4) == (ushort)4);
            erasing = ((register & (ushort)8) == (ushort)8);
            enableFTP = ((register & (ushort)16) == (ushort)16);
        }
    }
}
