/*
 * Represents one sector element, created either empty for deserialization or from a parsed JSON
 * sector. Its data is reachable both through the Varya-named members and through IObvariaElement,
 * whose explicit members forward to them. It tracks a single SNMP object described as "sector",
 * then Nb as two digits, then "_acc_alarm". PossibleSNMPObjects lists that name, VaryaOIDStates
 * filters VaryaSNMPData down to it, and RaiseStateChanged acts only on responses for it by setting
 * the connected state through Kernel. A missing response or any thrown error marks the sector
 * disconnected and is logged.
 */
using System;
using System.Collections.Generic;
using Obvaria.Configuration;
using Obvaria.Events;
using Obvaria.Interfaces;
using Obvaria.Interfaces;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class VaryaSector : SimpleElemWithNb, IObvariaElement, Varya.Interfaces.IVaryaElement, INotifyStateAndElement, IUndeletableElement
    {
        #region IObvariaElement Members

        public int AreaNb { get; set; }

        public int MonitoringUnitFlmId { get; set; }

        public long VaryaDeviceId { get; set; }

        // IObvariaElement under its Obvaria names, for the callers that reach this element through it.
        long Obvaria.Interfaces.IObvariaElement.ObvariaDeviceId { get { return VaryaDeviceId; } set { VaryaDeviceId = value; } }
        Obvaria.Configuration.ObvariaElementType Obvaria.Interfaces.IObvariaElement.ObvariaElement { get { return VaryaElement; } set { VaryaElement = value; } }
        System.Collections.Generic.List<Obvaria.Events.ObvariaOID> Obvaria.Interfaces.IObvariaElement.ObvariaSNMPData { get { return VaryaSNMPData; } set { VaryaSNMPData = value; } }
        /// <summary>
        /// Forwards to VaryaOIDStates, so each call builds a new filtered list.
        /// </summary>
        System.Collections.Generic.List<Obvaria.Events.ObvariaOID> Obvaria.Interfaces.IObvariaElement.ObvariaOIDStates() { return VaryaOIDStates(); }

        public ObvariaElementType VaryaElement { get; set; }

        #endregion

        public int SectorOrdinalNumber { get; set; }

        public VaryaSector()
        {
        }

        /// <summary>
        /// Name, id and parent id go to the base constructor. If the JSON name is null or empty, a
        /// name is built from the translated "Sector" and SectorNb; for example, SectorNb 3 gives
        /// "Sector 3". A missing AreaNb becomes 0. A null jsonSector throws before the body runs.
        /// </summary>
        public VaryaSector(long parentId, VaryaJSONSector jsonSector)
            : base(jsonSector.SectorName, jsonSector.SectorId, parentId)
        {
            if (string.IsNullOrEmpty(Name))
                Name = Translation.dictionary.Instance["Sector"] + " " + jsonSector.SectorNb.ToString();

            AreaNb = jsonSector.AreaNb.HasValue ? jsonSector.AreaNb.Value : 0;

            MonitoringUnitFlmId = jsonSector.FlmId;

            SectorOrdinalNumber = jsonSector.SectorNb;
        }

        #region INotifyStateAndElement Members

        public event EventHandler<ObvariaStateEvent> OnStateChanged;

        public event EventHandler OnEventChanged;

        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<Logs.Enum.LogType> PossibleLogTypes
        {
            get
            {
                return base.PossibleLogTypes;
            }
        }

        public void RaiseStateChanged(ObvariaStateEvent e)
        {
            // Captured before the try so that the log line has a name even if the request is
            // missing.
            string name = Name;
            try
            {
                // A null response is turned into an exception so it goes through the catch, which
                // marks the sector disconnected and logs the error.
                if (e.Response == null)
                    throw new Exception(Translation.dictionary.Instance["NoData"]);

                // Example: with Nb 5, only a request described as "sector05_acc_alarm" is handled,
                // and every other description changes nothing. A null Request throws here and is
                // handled by the catch.
                if (e.Request.Description == string.Format("sector{0}_acc_alarm", Nb.ToString("D2")))
                {
                    name = Name + e.Request.Description;
                    // The sector counts as connected when the request completed (IsComplete true)
                    // and as disconnected otherwise.
                    Kernel.Instance.SetState(this, Common.State.connected, Tools.BoolToInt(e.IsComplete));
                }
            }
            catch (Exception ex)
            {
                SetConnectedState(false);
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Varya RaiseStateChanged error " + name + " ", ex);
            }
        }

        public List<ObvariaOID> VaryaOIDStates()
        {
            List<ObvariaOID> sl = new List<ObvariaOID>();
            // VaryaSNMPData must be set before this runs, because neither constructor assigns it.
            // The match uses the same description format as RaiseStateChanged and
            // PossibleSNMPObjects, so all three must change together.
            foreach (var oid in VaryaSNMPData)
            {
                if (oid.Description == string.Format("sector{0}_acc_alarm", Nb.ToString("D2")))
                {
                    sl.Add(oid);
                }
            }
            return sl;
        }

        public void SetConnectedState(bool val)
        {
            Kernel.Instance.SetState(this, Common.State.connected, Tools.BoolToInt(val));
        }
        [System.Xml.Serialization.XmlIgnore]
        public List<string> PossibleSNMPObjects
        {
            get
            {
                List<string> list = new List<string>();
                // Always a one-item list, rebuilt on every read; Nb formatted with "D2" gives, for
                // example, "sector12_acc_alarm".
                list.Add(string.Format("sector{0}_acc_alarm", Nb.ToString("D2")));

                return list;
            }
        }

       

        public List<ObvariaOID> VaryaSNMPData { get; set; }
        #endregion

        #region IStateful Members
        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                return base.PossibleStates;
            }
        }

        public string OID { get; set; }

        #endregion
    }
}
