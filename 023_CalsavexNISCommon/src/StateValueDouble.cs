/*
 * Serializable record that pairs a state key and its int value, taken from a StateValuePair, with
 * a double value and a flag. The parameterless constructor leaves every member at its default.
 */
using System;


namespace Calsavex.NIS.Common
{
    [Serializable]
    public class StateValueDouble
    {
        public State Key { get; set; }
        public int Value { get; set; }
        public double ValueDouble { get; set; }
        public bool IsAdvanceVersion { get; set; }

        public StateValueDouble()
        {

        }
        /// <summary>
        /// Key and Value are copied out of the pair, so later changes to the pair do not reach this
        /// object.
        /// </summary>
        public StateValueDouble(StateValuePair StateVal, double doubleValue, bool isAdvanceVersion)
        {
            this.Key = StateVal.Key;
            this.Value = StateVal.Value;
            this.ValueDouble = doubleValue;
            this.IsAdvanceVersion = isAdvanceVersion;
        }
    }
}
