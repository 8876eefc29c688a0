/*
 * Reads mode flags from bits 5 to 7 of an integer once, in the constructor, and exposes them
 * read-only.
 */
namespace Obvaria.States
{
    public class ObvariaFLMMode
    {
        private bool _dual = false;
        private bool _receive = false;
        private bool _transmit = false;
        private bool _retrans = false;
        private bool _guard = false;
        public bool Dual { get { return _dual; } }
        public bool Receive { get { return _receive; } }
        public bool Transmit { get { return _transmit; } }
        public bool Retrans { get { return _retrans; } }
        public bool Guard { get { return _guard; } }

        public ObvariaFLMMode(int val)
        {
            // Dual needs bits 6 and 7 together: val = 192 (0xC0) sets Dual, Receive and Transmit,
            // while 64 sets Receive only.
            _dual = (val & 0b11000000) == 0b11000000;
            _receive = (val & 0b01000000) == 0b01000000;
            _transmit = (val & 0b10000000) == 0b10000000;
            _retrans = (val & 0b00000000) == 0b00000000;
            _guard = (val & 0b00100000) == 0b00100000;
        }
    }
}
