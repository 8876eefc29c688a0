/*
 * Decodes an FLE status integer into five read-only flags; the parameterless constructor leaves
 * every flag false.
 */
namespace Obvaria.States
{
    public class ObvariaFLEState
    {
        private bool _irTamper = false;
        private bool _accTamper = false;
        private bool _overvoltage = false;
        private bool _undervoltage = false;
        private bool _snNotOk = false;

        public bool IrTamper { get { return _irTamper; } }
        public bool AccTamper { get { return _accTamper; } }
        public bool Overvoltage { get { return _overvoltage; } }
        public bool Undervoltage { get { return _undervoltage; } }
        public bool SNNotOk { get { return _snNotOk; } }

        public ObvariaFLEState() { }

        public ObvariaFLEState(int val)
        {
            // Bits 0 to 3 and bit 7 are read, and bits 4 to 6 are ignored. For example, val = 132
            // (128+4) gives SNNotOk and Overvoltage.
            _accTamper = (val & 0b1) == 0b1;
            _irTamper = (val & 0b10) == 0b10;
            _overvoltage = (val & 0b100) == 0b100;
            _undervoltage = (val & 0b1000) == 0b1000;
            _snNotOk = (val & 0b10000000) == 0b10000000;
        }
    }
}
