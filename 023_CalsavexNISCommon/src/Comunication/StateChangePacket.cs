/*
 * Reports a new state and value for an app object; the full constructor numbers each packet from a
 * shared static counter, so the first gets Id 0 and the next 1, while the parameterless
 * constructor leaves Id at 0.
 */
using System;
namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    public class StateChangePacket
    {
        static int id = 0;
        public int Id { get; set; }
        public long AppObId { get; set; }
        public State NewState { get; set; }
        public int Value { get; set; }

        public StateChangePacket(long appObId, State newState, int value)
        {
            Id = id++;
            AppObId = appObId;
            NewState = newState;
            Value = value;
        }

        public StateChangePacket() { }
    }
}
