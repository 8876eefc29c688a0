/*
 * An order that can demand a code with a prefix, described by the code text and by flags saying
 * whether that code is declared and whether it is required.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PinRequiredOrder : Order
    {
        public bool CodeWithPrefixIsDeclared { get; set; }
        public bool CodeWithPrefixIsRequired { get; set; }
        public string CodeWithPrefix { get; set; }
        public PinRequiredOrder(OrderKind kind) : base(kind)
        {
            CodeWithPrefixIsRequired = false;
            CodeWithPrefixIsDeclared = false;
        }
        public PinRequiredOrder() { }

        /// <summary>
        /// An equality test returning 0 or 1. obj must be a PinRequiredOrder, subclasses included,
        /// with the same kind and equal values for both flags.
        /// </summary>
        public override int CompareTo(object obj)
        {
            if (obj is PinRequiredOrder)
            {
                PinRequiredOrder o = obj as PinRequiredOrder;
                if (this.Kind == o.Kind
                    && CodeWithPrefixIsRequired == o.CodeWithPrefixIsRequired
                    && CodeWithPrefixIsDeclared == o.CodeWithPrefixIsDeclared)
                {
                    // The code text counts only when it is required, so two orders with the flag
                    // false but different codes compare 0. String equality is ordinal, and null
                    // equals only null.
                    if (CodeWithPrefixIsRequired)
                    {
                        if (CodeWithPrefix == o.CodeWithPrefix)
                        {
                            return 0;
                        }
                        else
                        {
                            return 1;
                        }
                    }
                    else
                    {
                        return 0;
                    }
                }

            }
            return 1;
        }
    }
}
