/*
 * Wraps a SmartLink data row for a panel component and turns its connection, communication-state
 * and type columns from numeric strings into enum values. Each property reads its column on every
 * access and converts it through a private mapper that returns Unknown or null for unexpected
 * values.
 */
using Kantech.Enumeration;
using Kantech.SmartLinkSDK;

namespace Calsavex.NIS.Common.Essential.Integrations.KantechRest.RESTItems.PanelComponents
{
    public class PanelComponentRestStateItem : BaseRestItemState
    {
        public PanelComponentRestStateItem(SmartLinkDataRow r) : base(r)
        { }

        public PanelComponentConnected IsConnected
        {
            get
            {
                string data = GetStringValue("PANELCOMPONENTCONNECTED");
                return getConnected(data);
            }
        }
        public PanelComponentCommunication IsCommunicationOk
        {
            get
            {
                string data = GetStringValue("PANELCOMPONENTCOMMSTATE");
                return getCommunication(data);
            }
        }

        public PanelComponentOfTypes? ComponentType
        {
            get
            {
                string data = GetStringValue("PANELCOMPONENTTYPE");
                return getComponentType(data);
            }
        }

        /// <summary>
        /// Casts "1" through "9" to the same numeric value of PanelComponentOfTypes. Anything else,
        /// including null or "0", gives null. Example: "4" yields (PanelComponentOfTypes)4.
        /// </summary>
        private PanelComponentOfTypes? getComponentType(string data)
        {
            PanelComponentOfTypes? result = null;
            if (data == "1")
            { result = (PanelComponentOfTypes)1; }
            else  if (data == "2")
            { result = (PanelComponentOfTypes)2; }
            else if (data == "3")
            { result = (PanelComponentOfTypes)3; }
            else if (data == "4")
            { result = (PanelComponentOfTypes)4; }
            else if (data == "5")
            { result = (PanelComponentOfTypes)5; }
            else if (data == "6")
            { result = (PanelComponentOfTypes)6; }
            else if (data == "7")
            { result = (PanelComponentOfTypes)7; }
            else if (data == "8")
            { result = (PanelComponentOfTypes)8; }
            else  if (data == "9")
            { result = (PanelComponentOfTypes)9; }


                return result;
        }
        /// <summary>
        /// "1" gives OK and "0" gives NotOk; any other string, including null, gives Unknown.
        /// </summary>
        private PanelComponentCommunication getCommunication(string data)
        {
            PanelComponentCommunication result = PanelComponentCommunication.Unknown;
            if (data == "0")
            { result = PanelComponentCommunication.NotOk; }
            else if (data == "1")
            { result = PanelComponentCommunication.OK; }
            return result;
        }
        /// <summary>
        /// "1" gives Connected and "0" gives NotConnected; any other string, including null, gives
        /// Unknown.
        /// </summary>
        private PanelComponentConnected getConnected(string data)
        {
            PanelComponentConnected result = PanelComponentConnected.Unknown;
            if (data == "0")
            { result = PanelComponentConnected.NotConnected; }
            else if (data == "1")
            { result = PanelComponentConnected.Connected; }
            return result;
        }
    }
}
