/*
 * Decodes one 16-bit element state register into eleven read-only flags, one per bit, with
 * ElementExist false only for 65535. Bits 0 to 7, 11, 13 and 14 are used; bits 8, 9, 10, 12 and 15
 * are ignored. DeviceOn is the only property with a setter, so a caller can overwrite it after
 * decoding.
 */
namespace Torlaren.Integrations.Polon.Common
{
    public class ElementState
    {
        bool elementExist = false;
        bool stateAlarm = false;     // Fire alarm
        bool stateDamage = false;      // Damage
        bool stateDeviceDamage = false;
        bool stateDeviceOn = false;       // Device on
        bool stateBypass = false;       // Blocked
        bool stateTest = false;       // Test mode
        bool stateService = false;   // Isolated
        bool stateOn = false;      
        bool stateReplace = false;
        bool statePreAlarmSmoke = false;
        bool statePreAlarmTemp = false;

        public bool ElementExist
        {
            get { return elementExist; }
        }
        
        public bool Alarm
        {
            get { return stateAlarm; }
        }

        public bool Damage
        {
            get { return stateDamage; }
        }

        public bool DeviceDamage
        {
            get { return stateDeviceDamage; }
        }

        public bool DeviceOn
        {
            get { return stateDeviceOn; }
            set { stateDeviceOn = value; }
        }

        public bool Bypass
        {
            get { return stateBypass; }
        }

        public bool Test
        {
            get { return stateTest; }
        }

        public bool Service
        {
            get { return stateService; }
        }

        public bool On
        {
            get { return stateOn; }
        }

        public bool Replace
        {
            get { return stateReplace; }
        }

        public bool PreAlarmSmoke
        {
            get { return statePreAlarmSmoke; }
        }

        public bool PreAlarmTemp
        {
            get { return statePreAlarmTemp; }
        }

        /// <summary>
        /// Private, so an instance can be created only from register data.
        /// </summary>
        ElementState()
        { }
        /// <summary>
        /// Example: 0x2011 sets Alarm (bit 0), Bypass (bit 4) and PreAlarmSmoke (bit 13). 65535
        /// sets every flag and leaves ElementExist false.
        /// </summary>
        public ElementState(ushort register)
        {
            elementExist = !(register == 65535);
            stateAlarm = ((register & (ushort)1) == (ushort)1);
            stateDamage = ((register & (ushort)2) == (ushort)2);
            stateDeviceDamage = ((register & (ushort)4) == (ushort)4);
            stateDeviceOn = ((register & (ushort)8) == (ushort)8);
            stateBypass = ((register & (ushort)16) == (ushort)16);
            stateTest = ((register & (ushort)32) == (ushort)32);
            stateService = ((register & (ushort)64) == (ushort)64);
            stateOn = ((register & (ushort)128) == (ushort)128);
            stateReplace = ((register & (ushort)2048) == (ushort)2048);
            statePreAlarmSmoke = ((register & (ushort)8192) == (ushort)8192);
            statePreAlarmTemp = ((register & (ushort)16384) == (ushort)16384);
        }
    }
}
