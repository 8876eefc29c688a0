using System;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Message passed to the simulator, with a type, a value and a guid.
    /// </summary>
    [Serializable]
    public class MessageSim
    {
        public MessageTypeSim Type { get; set; }
        public object Value { get; set; }
        public Guid guid { get; set; }

        public MessageSim() { }
        public MessageSim(MessageTypeSim type, object value)
        {
            Type = type;
            Value = value;
        }
    }
}
