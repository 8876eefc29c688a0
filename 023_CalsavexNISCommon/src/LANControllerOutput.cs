/*
 * Relay output of a LANController, allowing numbers up to 6 to match the six out elements its
 * parent polls.
 */
using System;
namespace Calsavex.NIS.Common
{
    [Serializable]
    public class LANControllerOutput : TinyControlOutput
    {
        public LANControllerOutput() { }

        public LANControllerOutput(string name, int nb, long parentId) : base(name, nb, parentId) { }

        public override int MaxNb
        {
            get
            {
                return 6;
            }
        }
    }
}
