/*
 * Abstract id base; the XmlInclude attributes let XmlSerializer handle ControllerId and DoorId
 * values typed as AncestorId.
 */
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [System.Serializable]
    [XmlInclude(typeof(ControllerId))]
    [XmlInclude(typeof(DoorId))]
    public abstract class AncestorId
    {
        protected AncestorId() { }
    }
}
