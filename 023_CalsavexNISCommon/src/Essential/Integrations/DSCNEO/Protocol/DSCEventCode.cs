/*
 * Describes one DSC event code, or an inclusive range of codes, with its text, the kinds of entity
 * it refers to and its event type; a constructor sets every value once and it is read-only
 * afterwards.
 */
using System.Linq;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
    #region DSCEventCode

    public class DSCEventCode
    {
        #region Properties

        /// <summary>
        /// Lower bound of the code range; it equals To when built from a single number.
        /// </summary>
        public uint From { get; private set; }
        public uint To { get; private set; }
        public string Description { get; private set; }
        public bool IsUser { get; private set; }
        public bool IsZone { get; private set; }
        public bool IsKeypad { get; private set; }
        public bool IsPartition { get; private set; }
        public bool IsOutput { get; private set; }
        public DscEventType EventType { get; private set; }

        #endregion   

        #region Constructors

        /// <summary>
        /// The text argument becomes Description, while the argument named description becomes
        /// EventType; each flag defaults to false and EventType to Unknown.
        /// </summary>
        public DSCEventCode(uint from, uint to, string text, bool isUser = false, bool isZone = false, bool isKeypad = false,
            bool isPartition = false, bool isOutput = false, DscEventType description = DscEventType.Unknown)
        {
            From = from;
            To = to;
            Description = text;
            IsUser = isUser;
            IsZone = isZone;
            IsKeypad = isKeypad;
            EventType = description;
            IsPartition = isPartition;
            IsOutput = isOutput;
        }

        /// <summary>
        /// Passes number as both bounds, so number 5 yields From 5 and To 5.
        /// </summary>
        public DSCEventCode(uint number, string text, bool isUser = false, bool isZone = false, bool isKeypad = false,
            bool isPartition = false, bool isOutput = false, DscEventType description = DscEventType.Unknown) :
            this(number, number, text, isUser, isZone, isKeypad, isPartition, isOutput, description)
        { }


        #endregion   
    }

    #endregion
}
