using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Static;

namespace Quasaren.Common.Base.Devices
{
    /// <summary>
    /// Object interface to search devices in the network.
    /// </summary>
    public abstract class DeviceSearch : IDeviceSearch
    {
        public abstract string DeviceSeriesInfo { get; }

        
        /// <summary>
        /// These texts are copied into the shared dictionary only by the first DeviceSearch
        /// constructed. Later changes, including those made in a derived constructor body, never
        /// reach it.
        /// </summary>
        protected string text_DetectigStateDetected = StaticTexts.text_SearchFound;
        protected string text_DetectigStateFailed = StaticTexts.text_SearchFailed;
        protected string text_DetectigStateAddressToCheck = StaticTexts.text_SearchWaiting;
        protected string text_DetectigStateConnecting = StaticTexts.text_SearchConnecting;
        protected string text_DetectigStateSuccess = StaticTexts.text_SearchReady;
        protected string text_DetectigStateExist = StaticTexts.text_SearchAdd;
        protected string text_DetectigStateUnsupported = StaticTexts.text_SearchUnsupported;

        // Time of data receipt from any device.
        private System.DateTime timeUpdate;

        /// <summary>
        /// Network interface adapter. 
        /// -1 = Default. Assigned by operating system
        /// 1..n = Sequence number listener port adapter networks.
        /// </summary>
        public static int adapter = -1;

        /// <summary>
        /// Network interface adapter Ip  adress. Network interface ip mask = 255.255.255.0
        /// </summary>
        public static string Ip_adapter = "0.0.0.0";

        protected static bool bInitialized = false;
        /// <summary>
        /// Collection ,which mapping  detects devices status code values in friendly user text representation
        /// </summary>
        protected static IDictionary<DetectigState, string> detectigStateTranslations = new Dictionary<DetectigState, string>();


        /// <summary>
        /// Creates the object search.
        /// </summary>
        public DeviceSearch()
        {
            // Static flag: the first instance of any subclass fills the shared table, and every
            // later instance reuses it.
            if (!bInitialized)
            {
                bInitialized = true;

                detectigStateTranslations[DetectigState.Failed] = text_DetectigStateFailed;
                detectigStateTranslations[DetectigState.Success] = text_DetectigStateSuccess;
                detectigStateTranslations[DetectigState.Detected] = text_DetectigStateDetected;
                detectigStateTranslations[DetectigState.Connecting] = text_DetectigStateConnecting;
                detectigStateTranslations[DetectigState.AddressToCheck] = text_DetectigStateAddressToCheck;
                detectigStateTranslations[DetectigState.Exist] = text_DetectigStateExist;
                detectigStateTranslations[DetectigState.Unsupported] = text_DetectigStateUnsupported;
            }
        }


        /// <summary>
        /// Collection ,which mapping  detects devices status code values in friendly user text representation
        /// </summary>
        public static IDictionary<DetectigState, string> DetectigStateTranslations { get { return detectigStateTranslations; } }
        
        /// <summary>
        /// Gets the MAC address by IP-address
        /// </summary>
        /// <param name="ipAddress">Device ip string representation (in format x.x.x.x)</param>
        /// <returns>Devise MAC address in format <b>xx-xx-xx-xx-xx-xx</b>. Otherwise - <b>null</b>.</returns>
        public static string GetMacAddress(string ipAddress)
        {
            // Returned unchanged when the input is not an IP address or the arp output has too few
            // dash-separated pieces.
            string macAddress = "00-00-00-00-00-00";
            IPAddress parsedAddress;
            if (!IPAddress.TryParse(ipAddress, out parsedAddress))
                return macAddress;
            // Runs the system arp tool for this one address and blocks until its output has been
            // read to the end.
            System.Diagnostics.Process pProcess = new System.Diagnostics.Process();
            pProcess.StartInfo.FileName = "arp";
            pProcess.StartInfo.Arguments = "-a " + parsedAddress.ToString();
            pProcess.StartInfo.UseShellExecute = false;
            pProcess.StartInfo.RedirectStandardOutput = true;
            pProcess.StartInfo.CreateNoWindow = true;
            pProcess.Start();
            string strOutput = pProcess.StandardOutput.ReadToEnd();
            // Splits on '-'. In Windows arp output the header "Interface: ... --- 0x.." supplies
            // three dashes first. That leaves the MAC octets as the last two characters of piece
            // 3, pieces 4 to 7 whole, and the first two characters of piece 8.
            string[] substrings = strOutput.Split('-');
            if (substrings.Length >= 8)
            {
                macAddress = substrings[3].Substring(Math.Max(0, substrings[3].Length - 2))
                        + "-" + substrings[4] + "-" + substrings[5] + "-" + substrings[6] + "-" + substrings[7] + "-"
                        + substrings[8].Substring(0, 2);
                // Upper case, matching the form DeviceFound.MacAddress stores.
                return macAddress.ToUpper();
            }
            else
            {
                return macAddress;
            }
        }

        /// <summary>
        /// Starts searching. Sets initiated values.
        /// </summary>
        public virtual bool Start()
        {
            // IsReady measures its 2 s and 5 s quiet periods from this moment until the first
            // event arrives.
            timeUpdate = System.DateTime.Now;
            cntSuccess = 0;
            cntDevs = 0;

            return true;
        }

        /// <summary>
        /// Stops searching.
        /// </summary>
        public virtual void Stop()
        {
        }

        /// <summary>
        /// Refresh searching.
        /// </summary>
        public virtual void Refresh()
        {
        }

        /// <summary>
        /// Event which signals the device found.
        /// </summary>
        public virtual event DeviceSearchEventHandler DeviceFound;
        /// <summary>
        /// Event which signals in changes in status.
        /// </summary>
        public virtual event DeviceSearchEventHandler DeviceUpdateInfo;

        private int cntDevs = 0;
        /// <summary>
        /// Number of detected devices. (Detected devices does not information for } doesn't contains detailed information.)
        /// </summary>
        public virtual int FoundCount
        {
            get { return cntDevs; }
            set
            {
                cntDevs = value;
            }
        }

        private int cntSuccess = 0;
        /// <summary>
        /// Amount of information about the device received. 
        /// </summary>
        public virtual int ScanedCount
        {
            get { return cntSuccess; }
            set
            {
                cntSuccess = value;
            }
        }

        /// <summary>
        /// The ready.
        /// </summary>
        public virtual bool IsReady
        {
            get
            {
                // Ready after 2 s without events if at least one device was found and every found
                // device has been scanned. For example, 3 found, 3 scanned and the last event 2.5
                // s ago gives true.
                if (timeUpdate.AddSeconds(2) < System.DateTime.Now && FoundCount > 0)
                    if (FoundCount == ScanedCount)
                        return true;

                // Otherwise ready once 5 s pass without events, whatever the counts, including
                // when no device was found.
                if (timeUpdate.AddSeconds(5) < System.DateTime.Now)
                    return true;
                else if (FoundCount == 0)
                    return false;
                else
                    return false;
            }
        }

        /// <summary>
        /// Generates event of device detection.
        /// </summary>
        /// <param name="e">Device detection event arguments</param>
        protected void OnDeviceFound(DeviceSearchEventArgs e)
        {
            // Each event restarts the quiet period IsReady waits for. Handlers run synchronously
            // on the caller's thread.
            timeUpdate = System.DateTime.Now;
            // Goes through the virtual property, so an override of FoundCount sees every
            // increment.
            FoundCount++;

            if (this.DeviceFound != null)
                this.DeviceFound(this, e);
        }

        /// <summary>
        /// Generates the event of receipt information from the device.
        /// </summary>
        /// <param name="e">Device detection event arguments</param>
        protected void OnDeviceUpdateInfo(DeviceSearchEventArgs e)
        {
            timeUpdate = System.DateTime.Now;
            // Goes through the virtual ScanedCount, which IsReady compares with FoundCount.
            ScanedCount++;

            if (DeviceUpdateInfo != null)
                DeviceUpdateInfo(this, e);
        }

        #region Implementation IDisposable

        private bool disposed = false;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The base holds no resources. Subclasses stop their listener threads before calling this.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Free other state (managed objects).
                }
                disposed = true;
            }
        }

        /// <summary>
        /// This code added to correctly implement the disposable pattern.
        /// </summary>
        ~DeviceSearch()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(false);            
        }
        #endregion
    }
}
