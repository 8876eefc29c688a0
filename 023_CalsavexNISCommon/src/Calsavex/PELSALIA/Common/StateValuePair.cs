/*
 * Serializable pair of a State and an int. The parameterless constructor lets serializers create
 * it, and ToString renders it as "Key: Value", such as "X: 3".
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class StateValuePair
    {
        public StateValuePair()
        {

        }

        public StateValuePair(State key, int value)
        {
            Key = key;
            Value = value;
        }

        public State Key { get; set; }

        public int Value { get; set; }

        public override string ToString()
        {
            return Key.ToString() + ": " + Value.ToString();
        }

    }
}
