/*
 * Decodes the upper four bits of an FLU general status integer into read-only flags; the
 * parameterless constructor leaves them false.
 */
namespace Obvaria.States
{
    public class ObvariaFLUGeneralState
    {
        private bool _desync = false;
        private bool _failure = false;
        private bool _sabotage = false;
        private bool _alarm = false;

        public bool Desynch { get { return _desync; } }
        public bool Failure { get { return _failure; } }
        public bool Sabotage { get { return _sabotage; } }
        public bool Alarm { get { return _alarm; } }

        public ObvariaFLUGeneralState(int val)
        {
            // Bits 0 to 3 are ignored; val = 144 (0x90) sets Desynch (bit 4) and Alarm (bit 7).
            _desync = (val & 0b00010000) == 0b00010000;
            _failure = (val & 0b00100000) == 0b00100000;
            _sabotage = (val & 0b01000000) == 0b01000000;
            _alarm = (val & 0b10000000) == 0b10000000;
        }
       public ObvariaFLUGeneralState()
        {

        }
    }
}
