/*
 * Wraps the SmartLink service description row. It exposes the ISMAC value, connection name, system
 * name and service version as raw text. It converts the SmartLink version and system id into
 * KantechRestSmartlinkVersion and KantechSystemId values.
 */
using Kantech.SmartLinkSDK;
using IntegrationsCommunication.REST.KantechCommunication;

namespace Calsavex.NIS.Common.Essential.Integrations.KantechRest.RESTItems
{
    public class SmartServiceRestState : BaseRestItem
    {
        private SmartLinkDataRow _currentRow;

        public SmartServiceRestState(SmartLinkDataRow row) : base(row)
        {
        }

        /// <summary>
        /// Returned as raw text, not parsed into a bool.
        /// </summary>
        public string IsMac
        {
            get { return GetStringValue("ISMAC"); }
        }
        public string ConnectionName
        {
            get { return GetStringValue("CONNECTIONNAME"); }
        }

        /// <summary>
        /// Empty or missing text uses the parameterless KantechRestSmartlinkVersion constructor
        /// instead of passing "" to the string constructor.
        /// </summary>
        public KantechRestSmartlinkVersion SmartlinkVersion
        {
            get
            {
                var data = GetStringValue("SMARTLINKVERSION");
                if (!string.IsNullOrEmpty(data))
                {
                    return new KantechRestSmartlinkVersion(data);
                }
                else
                {
                    return new KantechRestSmartlinkVersion();
                }
            }
        }
        public KantechSystemId SystemID
        {
            get
            {
                var data = GetStringValue("SYSTEMID");
                return GetSystemId(data);
            }
        }
        public string SystemName
        {
            get { return GetStringValue("SYSTEMNAME"); }
        }

        public string SmartServiceVersion
        {
            get { return GetStringValue("SMARTSERVICEVERSION"); }
        }

        #region Getters
        /// <summary>
        /// "0" gives CORE_2000 and "1" gives EntraPass. Any other text gives Unknown, including
        /// empty text from a missing SYSTEMID key, so the EntraPass start value is always
        /// overwritten.
        /// </summary>
        public KantechSystemId GetSystemId(string data)
        {
            KantechSystemId _val = KantechSystemId.EntraPass;
            if (data == "0")
            {
                _val = KantechSystemId.CORE_2000;
            }
            else if (data == "1")
            {
                _val = KantechSystemId.EntraPass;
            }
            else
            {
                _val = KantechSystemId.Unknown;
            }
            return _val;
        }

        #endregion
    }
}
