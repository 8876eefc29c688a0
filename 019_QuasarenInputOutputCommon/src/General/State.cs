/*
 * Tracks a boolean together with its previous value so callers can detect a change. WasChanged
 * stays false until Current is first set, and after that it compares the two latest values.
 */
using Seldelor.Utilities;


namespace Quasaren.InputOutputCommon.General
{
    public class State
    {
        bool StartFlag = true;

        bool current;
        bool last;
        internal bool Current
        {
            get
            {
                return current;
            }
            set
            {
                // The old value is saved before it is overwritten, which is what lets WasChanged
                // compare them.
                last = current;
                current = value;

                StartFlag = false;
            }
        }
        public bool? Last
        {
            get
            {
                return last;
            }
        }
        public bool WasChanged
        {

            get
            {
                if (!StartFlag)
                    return (Current != Last);
                else return false;
            }
        }

    }
}
