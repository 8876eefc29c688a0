/*
 * Lists Listec element kinds numbered 0 to 6, followed by aliases bound to them.
 */
namespace Calsavex.NIS.Common.Essential.Integrations.Listec.ProtocolInfo
{
    public enum ListecElementType : int
    {
        Controller,
        Line,
        Sensor,
        Zone,
        Input,
        Relay,
        Output,
        /// <summary>
        /// Norm, Area, Explosive and Mepa all equal Zone, 3. The group names equal Input 4, Output
        /// 6 and Relay 5, and XmlIgnore keeps them out of XML serialization.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore] Norm = Zone,
        [System.Xml.Serialization.XmlIgnore] Area = Zone,
        [System.Xml.Serialization.XmlIgnore] Explosive = Zone,
        [System.Xml.Serialization.XmlIgnore] Mepa = Zone,
        [System.Xml.Serialization.XmlIgnore] ListecGroupInputs = Input,
        [System.Xml.Serialization.XmlIgnore] ListecGroupOutputs = Output,
        [System.Xml.Serialization.XmlIgnore] ListecGroupRelays = Relay
    }
}
