/*
 * Describes an input point that adds on, damage and sabotage states and is matched by its Address
 * together with its AncestorId.
 */
using System;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AssaInput : Input
    {
        public AssaInput()
        {
        }

        public override System.Collections.Generic.IEnumerable<State> PossibleStates
        {
            get
            {
                var result = new System.Collections.Generic.List<State> { State.on, State.damage, State.sabotage };
                result.AddRange(base.PossibleStates);
                return result;
            }
        }

        /// <summary>
        /// Address is an alias for the base Nb. Because of XmlIgnore, it is not written to XML
        /// under its own name.
        /// </summary>
        [XmlIgnore]
        public int Address
        {
            get { return Nb; }
            set { Nb = value; }
        }

        public AncestorId AncestorId { get; set; }

        /// <summary>
        /// ParentId and Name do not take part in matching.
        /// </summary>
        public override bool IsTheSame(AppObject element)
        {
            var otherInput = element as AssaInput;
            return otherInput != null &&
                   Address == otherInput.Address && this.AncestorId.Equals(otherInput.AncestorId);
        }

        /// <summary>
        /// AncestorId is not copied, only Name, Address and ParentId.
        /// </summary>
        internal override void CopyPropFromObject(AppObject element)
        {
            var obj = element as AssaInput;
            if (obj != null)
            {
                Name = obj.Name;
                Address = obj.Address;
                ParentId = obj.ParentId;
            }
        }

        internal void Connect()
        {
        }

        internal void Disconnect()
        {
        }

    }
}
