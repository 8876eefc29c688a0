/*
 * An order holding every setting of an outgoing message of a given UniteMessages type, from text
 * and presentation to repetition, priority and a phone number. CompareTo, an equality test
 * returning 0 or 1, is its only logic.
 */
using System;
using CalreVan.OAXMLMessages;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class UniteSendBaseMessageOrder : Order
    {
        public UniteMessages MessageType { get; set; }
        public String Subject { get; set; }
        public String Body { get; set; }
        public Int32 Beep { get; set; }
        public OAPMessageIntensity Intensity { get; set; }
        public OAPMessageColour Color { get; set; }
        public Boolean Urgent { get; set; }
        public Int32 TimeInterval { get; set; }
        public Int32 RepetitionsCount { get; set; }
        public Int32 Priority { get; set; }
        public Int32 MessageTime { get; set; }
        public String MessageCategory { get; set; }
        public Int32 PhoneNumber { get; set; }
        public Boolean CanReject { get; set; }

        public UniteSendBaseMessageOrder()
        {
        }

        public UniteSendBaseMessageOrder(OrderKind kind) : base(kind)
        {
        }

        /// <summary>
        /// Chains to the kind-only constructor, then sets PhoneNumber; the other fields keep their
        /// defaults.
        /// </summary>
        public UniteSendBaseMessageOrder(OrderKind kind, Int32 num) : this(kind)
        {
            this.PhoneNumber = num;
        }

        /// <summary>
        /// Returns 0 only when obj is this type, has the same kind and matches on every field.
        /// Strings are compared by ordinal value, so null equals only null. Null, another type or
        /// any mismatch returns 1.
        /// </summary>
        public override Int32 CompareTo(Object obj)
        {
            if (obj != null)
            {
                var o = obj as UniteSendBaseMessageOrder;
                if (o != null)
                {
                    // obj is already known to be an order, so the base call checks only that the
                    // kinds match.
                    if (base.CompareTo(obj) == 0)
                    {
                        if (MessageType == o.MessageType)
                        {
                            if (Subject == o.Subject)
                            {
                                if (Body == o.Body)
                                {
                                    if (Beep == o.Beep)
                                    {
                                        if (Priority == o.Priority)
                                        {
                                            if (PhoneNumber == o.PhoneNumber)
                                            {
                                                if (MessageCategory == o.MessageCategory)
                                                {
                                                    if (MessageTime == o.MessageTime)
                                                    {
                                                        if (Urgent == o.Urgent)
                                                        {
                                                            // CanReject counts only for MessageWithConfirmation.
                                                            // Two orders of another type that differ only in
                                                            // CanReject still compare 0.
                                                            if (Intensity == o.Intensity
                                                                && TimeInterval == o.TimeInterval
                                                                && RepetitionsCount == o.RepetitionsCount
                                                                && Color == o.Color
                                                                && (MessageType != UniteMessages.MessageWithConfirmation || CanReject == o.CanReject))
                                                            {
                                                                return 0;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    return 1;
                }
            }
            return 1;
        }
    }
}
