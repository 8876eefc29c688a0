/*
 * Decodes an area status integer into read-only flags, one bit per flag, all set once by the
 * constructor. Fields start false and the class has no setters, so a new reading needs a new
 * instance.
 */
namespace Obvaria.States
{
    public class ObvariaAreaState
    {
        private bool _flfAlarm = false;
        private bool _gateOpened = false;
        private bool _magnetSabotage = false;
        private bool _wind = false;
        private bool _movement = false;
        private bool _sabotage = false;
        private bool _armed = false;
        private bool _flfTamper = false;
        private bool _flfIrTamper = false;
        private bool _inputAlarm = false;
        private bool _inputSabotage = false;

        public bool Wind { get { return _wind; } }
        public bool Armed { get { return _armed; } }
        public bool Movement { get { return _movement; } }
        public bool Sabotage { get { return _sabotage; } }
        public bool MagnetSabotage { get { return _magnetSabotage; } }
        public bool FLFAlarm { get { return _flfAlarm; } }
        public bool GateOpened { get { return _gateOpened; } }
        public bool FLFTamper { get { return _flfTamper; } }
        public bool FLFIrTamper { get { return _flfIrTamper; } }
        public bool InputAlarm { get { return _inputAlarm; } }
        public bool InputSabotage { get { return _inputSabotage; } }

        public ObvariaAreaState(int val)
        {
            // Bit 1 is not read. Example: val = 161 (128+32+1) sets Armed, Movement and FLFAlarm
            // and leaves the rest false.
            _flfAlarm = (val & 0b1) == 0b1;
            _gateOpened = (val & 0b100) == 0b100;
            _magnetSabotage = (val & 0b1000) == 0b1000;
            _wind = (val & 0b10000) == 0b10000;
            _movement = (val & 0b100000) == 0b100000;
            _sabotage = (val & 0b1000000) == 0b1000000;
            _armed = (val & 0b10000000) == 0b10000000;
            _flfTamper = (val & 0b100000000) == 0b100000000;
            _flfIrTamper = (val & 0b1000000000) == 0b1000000000;
            _inputAlarm = (val & 0b10000000000) == 0b10000000000;
            // Bits from 12 upward are ignored. A negative value such as -1 has every bit set, so
            // every flag comes out true.
            _inputSabotage = (val & 0b100000000000) == 0b100000000000;
        }
    }
}
