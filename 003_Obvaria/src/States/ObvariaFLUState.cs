/*
 * Decodes an FLU status integer into eight read-only flags, one per bit from 0 to 7. Bits 0 to 3
 * and bit 7 use the same layout as the FLE state. The parameterless constructor leaves all flags
 * false.
 */
namespace Obvaria.States
{
    public class ObvariaFLUState
    {
        private bool _irTamper = false;
        private bool _accTamper = false;
        private bool _overvoltage = false;
        private bool _undervoltage = false;
        private bool _flesNotOk = false;
        private bool _flmsNotOk = false;
        private bool _quidosNotOk = false;
        private bool _snNotOk = false;

        public bool IrTamper { get { return _irTamper; } }
        public bool AccTamper { get { return _accTamper; } }
        public bool Overvoltage { get { return _overvoltage; } }
        public bool Undervoltage { get { return _undervoltage; } }
        public bool FLEsNotOk { get { return _flesNotOk; } }
        public bool FLMsNotOk { get { return _flmsNotOk; } }
        public bool QuidosNotOk { get { return _quidosNotOk; } }
        public bool SNNotOk { get { return _snNotOk; } }

        public ObvariaFLUState() { }

        public ObvariaFLUState(int val)
        {
            _accTamper = (val & 0b1) == 0b1;
            _irTamper = (val & 0b10) == 0b10;
            _overvoltage = (val & 0b100) == 0b100;
            _undervoltage = (val & 0b1000) == 0b1000;
            // Bits 4 to 6 have no FLE counterpart: val = 48 (0x30) sets FLEsNotOk and FLMsNotOk.
            // Bits from 8 upward are ignored.
            _flesNotOk = (val & 0b10000) == 0b10000;
            _flmsNotOk = (val & 0b100000) == 0b100000;
            _quidosNotOk = (val & 0b1000000) == 0b1000000;
            _snNotOk = (val & 0b10000000) == 0b10000000;
        }
    }
}
