/*
 * Power-socket output that also holds a ResetTime, filled from the IPPowerSocket static reply.
 */
using System;
namespace Calsavex.NIS.Common
{
    [Serializable]
    public class Socket: TinyControlOutput
    {
        public double ResetTime { get; set; }

        public Socket() { }
        
        public Socket(string name, int nb, long parentId) : base(name, nb, parentId) { }
    }
}
