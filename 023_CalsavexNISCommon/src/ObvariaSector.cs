/*
 * Represents a panel sector whose link status follows SNMP events for its "sectorNN_acc_alarm"
 * object, where NN is Nb padded to two digits. RaiseStateChanged sets the connected state from
 * matching events, and ObvariaOIDStates picks that object out of the stored SNMP data.
 */
using Obvaria.Configuration;
using Obvaria.Events;
using Obvaria.Interfaces;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Translation;
using Utilities;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ObvariaSector : SimpleElemWithNb, IObvariaElement
    {
        public int AreaNb { get; set; }

        public int MonitoringUnitFlmId { get; set; }

        public long ObvariaDeviceId { get; set; }

        public ObvariaElementType ObvariaElement { get; set; }

        /// <summary>
        /// Set from SectorNb, but the SNMP name is built from Nb, not from this number.
        /// </summary>
        public int SectorOrdinalNumber { get; set; }

        public event EventHandler<ObvariaStateEvent> OnStateChanged;
        public event EventHandler OnEventChanged;

        /// <summary>
        /// A null response throws and marks the sector disconnected. A matching request sets
        /// connected from IsComplete, so an incomplete event also disconnects, and other requests
        /// are ignored. No alarm value is read from the response.
        /// </summary>
        public void RaiseStateChanged(ObvariaStateEvent e)
        {
            var desc = Name;
            try
            {
                if (e.Response == null)
                {
                    throw new Exception(dictionary.Instance["NoData"]);
                }
                // For Nb 4 the expected description is "sector04_acc_alarm"; the match is exact
                // and case-sensitive.
                if (e.Request.Description == String.Format("sector{0}_acc_alarm", Nb.ToString("D2")))
                {
                    desc = Name + e.Request.Description;
                    Kernel.Instance.SetState(this, State.connected, Tools.BoolToInt(e.IsComplete));
                }
            }
            catch (Exception ex)
            {
                SetConnectedState(false);
                LogsTools.AddErrorToFileWithInnerExceptions("Obvaria RaiseStateChanged error " + desc + " ", ex);
            }
        }

        /// <summary>
        /// Filters the stored data down to this sector's object; it throws if ObvariaSNMPData is
        /// null.
        /// </summary>
        public List<ObvariaOID> ObvariaOIDStates()
        {
            var res = new List<ObvariaOID>();
            foreach (var item in ObvariaSNMPData)
            {
                // Every item with exactly this description is kept in stored order, so duplicates
                // are all returned.
                if (item.Description == String.Format("sector{0}_acc_alarm", Nb.ToString("D2")))
                {
                    res.Add(item);
                }
            }
            return res;
        }

        public void SetConnectedState(bool val)
        {
            Kernel.Instance.SetState(this, State.connected, Tools.BoolToInt(val));
        }

        public ObvariaSector() : base() { }

        /// <summary>
        /// The base gets SectorName, SectorId and parentId. A null or empty name then falls back to
        /// the translated word for sector plus SectorNb, so SectorNb 5 appends " 5". A null AreaNb
        /// becomes 0.
        /// </summary>
        public ObvariaSector(long parentId, ObvariaJSONSector jsonSector) : base(jsonSector.SectorName, jsonSector.SectorId, parentId)
        {
            if (String.IsNullOrEmpty(Name))
            {
                Name = dictionary.Instance["Sector"] + " " + jsonSector.SectorNb.ToString();
            }
            AreaNb = jsonSector.AreaNb.HasValue ? jsonSector.AreaNb.Value : 0;
            MonitoringUnitFlmId = jsonSector.FlmId;
            SectorOrdinalNumber = jsonSector.SectorNb;
        }

        [XmlIgnore]
        public override IEnumerable<Logs.Enum.LogType> PossibleLogTypes
        {
            get
            {
                return base.PossibleLogTypes;
            }
        }

        [XmlIgnore]
        public List<string> PossibleSNMPObjects
        {
            get
            {
                // Rebuilt on each get, holding the single object name this sector listens for.
                return new List<string>()
                {
                    String.Format("sector{0}_acc_alarm", Nb.ToString("D2")),
                };
            }
        }

        public List<ObvariaOID> ObvariaSNMPData { get; set; }

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                return base.PossibleStates;
            }
        }

        public string OID { get; set; }
    }

}
