/*
 * Decodes an FLM status integer into twelve read-only flags, one bit each from bit 0 to bit 11,
 * set once in the constructor. Higher bits are ignored, and nothing can change the flags
 * afterwards.
 */
namespace Obvaria.States
{
    public class ObvariaFLMState
    {
        private bool _irTamper = false;
        private bool _accTamper = false;
        private bool _synchDisabled = false;
        private bool _unsynchronized = false;
        private bool _radioError = false;
        private bool _synchServiceMode = false;
        private bool _synchFirstDetector = false;
        private bool _snMismatch = false;
        private bool _restarted = false;
        private bool _overvoltage = false;
        private bool _undervoltage = false;
        private bool _rfJamm = false;

        public bool IrTamper { get { return _irTamper; } }
        public bool AccTamper { get { return _accTamper; } }
        public bool SynchDisabled { get { return _synchDisabled; } }
        public bool Unsynchronized { get { return _unsynchronized; } }
        public bool RadioError { get { return _radioError; } }
        public bool SyncServiceMode { get { return _synchServiceMode; } }
        public bool SyncFirstDetector { get { return _synchFirstDetector; } }
        public bool SnMismatch { get { return _snMismatch; } }
        public bool Restarted { get { return _restarted; } }
        public bool Overvoltage { get { return _overvoltage; } }
        public bool Undervoltage { get { return _undervoltage; } }
        public bool RfJamm { get { return _rfJamm; } }

        /// <summary>
        /// Leaves every flag at its false initializer.
        /// </summary>
        public ObvariaFLMState()
        {

        }

        public ObvariaFLMState(int val)
        {
            // Here bit 0 is IrTamper and bit 1 is AccTamper, the reverse of the FLE and FLU state
            // classes, which read AccTamper from bit 0.
            _irTamper = (val & 0b1) == 0b1;
            _accTamper = (val & 0b10) == 0b10;
            // Bits 2 to 6 carry the synchronization and radio flags; for example, val = 8 sets
            // only Unsynchronized.
            _synchDisabled = (val & 0b100) == 0b100;
            _unsynchronized = (val & 0b1000) == 0b1000;
            _radioError = (val & 0b10000) == 0b10000;
            _synchServiceMode = (val & 0b100000) == 0b100000;
            _synchFirstDetector = (val & 0b1000000) == 0b1000000;
            _snMismatch = (val & 0b10000000) == 0b10000000;
            _restarted = (val & 0b100000000) == 0b100000000;
            // Bits 9 and 10 are decoded separately, so val = 1536 (512+1024) reports Overvoltage
            // and Undervoltage together.
            _overvoltage = (val & 0b1000000000) == 0b1000000000;
            _undervoltage = (val & 0b10000000000) == 0b10000000000;
            _rfJamm = (val & 0b100000000000) == 0b100000000000;
        }
    }
}
