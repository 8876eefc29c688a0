/*
 * Describes an output point that is matched by its Address (an alias for Nb) together with its
 * AncestorId.
 */
using System;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AssaOutput : Output
    {
        public AssaOutput()
        {
        }

        [XmlIgnore]
        public int Address
        {
            get { return Nb; }
            set { Nb = value; }
        }

        public AncestorId AncestorId { get; set; }

        public override bool IsTheSame(AppObject element)
        {
            var otherOutput = element as AssaOutput;
            return otherOutput != null &&
                   Address == otherOutput.Address && this.AncestorId.Equals(otherOutput.AncestorId);
        }

        /// <summary>
        /// Copies Name, Address and ParentId. AncestorId stays unchanged.
        /// </summary>
        internal override void CopyPropFromObject(AppObject element)
        {
            var obj = element as AssaOutput;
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
