/*
 * Decodes an FLA status integer into read-only flags, set once by the constructor. Most flags take
 * one bit each. RadioPower needs two bits, and Alarm is derived from two other flags.
 */
namespace Obvaria.States
{
    public class ObvariaFLAState
    {
        private bool _selfTest = false;
        private bool _wind = false;
        private bool _armed = false;
        private bool _movement = false;
        private bool _sabotage = false;
        private bool _magnetOpened = false;
        private bool _magnetSabotage = false;
        private bool _outOfRange = false;
        private bool _lost = false;
        private bool _tamper = false;
        private bool _state2Received = false;
        private bool _radioPower = false;
        private bool _alarm = false;

        public bool SelfTest { get { return _selfTest; } }
        public bool Wind { get { return _wind; } }
        public bool Armed { get { return _armed; } }
        public bool Movement { get { return _movement; } }
        public bool Sabotage { get { return _sabotage; } }
        public bool MagnetOpened { get { return _magnetOpened; } }
        public bool MagnetSabotage { get { return _magnetSabotage; } }
        public bool OutOfRange { get { return _outOfRange; } }
        public bool Lost { get { return _lost; } }
        public bool Tamper { get { return _tamper; } }
        public bool State2Received { get { return _state2Received; } }
        public bool RadioPower { get { return _radioPower; } }
        public bool Alarm { get { return _alarm; } }

        public ObvariaFLAState(int val)
        {
            // Bits 0, 4 and 5 are not read; the rest map upward from SelfTest at bit 1 to
            // State2Received at bit 15.
            _selfTest = (val & 0b10) == 0b10;
            _wind = (val & 0b100) == 0b100;
            _armed = (val & 0b1000) == 0b1000;
            _movement = (val & 0b1000000) == 0b1000000;
            _sabotage = (val & 0b10000000) == 0b10000000;
            _magnetOpened = (val & 0b100000000) == 0b100000000;
            _magnetSabotage = (val & 0b1000000000) == 0b1000000000;
            _outOfRange = (val & 0b10000000000) == 0b10000000000;
            _lost = (val & 0b100000000000) == 0b100000000000;
            _tamper = (val & 0b100000000000000) == 0b100000000000000;
            _state2Received = (val & 0b1000000000000000) == 0b1000000000000000;
            // Needs both bit 12 and bit 13: 12288 (0x3000) gives true, but 4096 alone gives false.
            _radioPower = (val & 0b11000000000000) == 0b11000000000000;

            // Derived rather than read from a bit: val = 72 (8+64) sets Armed and Movement, so
            // Alarm is true. A value of 64 alone gives Movement without Alarm.
            _alarm = _armed && _movement;
        }
    }
}
