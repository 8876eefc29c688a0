/*
 * Declares input and output counts for derived types, plus an ECmd code, stored as a short, with
 * Input as 0 and Output as 1.
 */
using System.Net.Sockets;

namespace Quasaren.Common.Base.Config
{
    public class IO
    {
        protected int inputCount;
        protected int outputCount;
        public bool GetInput(int input)
        {
            return false;
        }
        public bool GetOutput(int output)
        {
            return false;
        }
        public void SetOutput(int output, bool val)
        {
        }

        public enum ECmd : short
        {
            Input = 0,
            Output
        }

    }

}
