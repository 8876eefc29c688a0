/*
 * Adds time and configuration commands to the serial connector base. Each public method returns
 * null at once when the port is closed. Otherwise it asks the shared FrameMaker for a request
 * frame and lets SendFrame send it and wait for the decoded reply. Exceptions are logged and also
 * end in null. The base Connect must have succeeded before these calls can return replies.
 */
using System;

namespace Calsavex.NIS.Common.CDG
{
    public class CDGUSBConfigurationConnector : CDGUSBConfigurationConnectorBase
    {
        /// <summary>
        /// Leaves the port, logger and maker unset, so every send method returns null at the port
        /// check.
        /// </summary>
        public CDGUSBConfigurationConnector() : base() { }
        /// <summary>
        /// Constructor
        /// </summary>
        public CDGUSBConfigurationConnector(ILogger l, string portName,byte sugestedDetectorsCount) : base(l,portName,true) 
        {
            SuggestedDetectorsCount = sugestedDetectorsCount;
            // The maker gets its own copy of the count so that the frames it builds can use it.
            maker.SuggestedDetectorsCount = SuggestedDetectorsCount;
        }

        public TimeResponse SendForGetTime()
        {
            TimeResponse ret_val = null;
            try
            {
                if (!IsPortOpen)
                {
                    this.Logger?.Information(string.Format("Configuration Port {0} is not open  ", this.PortName));
                    return null;
                }
                if (IsPortOpen)
                {
                    ret_val = SendFrame<TimeResponse>(this.maker.SendForGetTime());
                }
            }
            catch (Exception ex)
            {
                // Exceptions are not rethrown, so the caller can only tell a failure from a closed
                // port through the log.
                this.Logger?.Error(ex.Message, ex);
                this.Logger?.Information(Environment.NewLine);
            }
            return ret_val;
        }

        public TimeResponse SendForSetTime(DateTime dt, bool check)
        {
            TimeResponse ret_val = null;
            try
            {
                if (!IsPortOpen)
                {
                    this.Logger?.Information(string.Format("Configuration Port {0} is not open  ", this.PortName));
                    return null;
                }
                if (IsPortOpen)
                {
                    ret_val = SendFrame<TimeResponse>(this.maker.SendForSetTime(dt, check));
                }
            }
            catch (Exception ex)
            {
                this.Logger?.Error(ex.Message, ex);
                this.Logger?.Information(Environment.NewLine);
            }
            return ret_val;
        }

        public CDGConfigurationResponse AskForCentralElements()
        {
            CDGConfigurationResponse ret_val = null;
            try
            {
                if (!IsPortOpen)
                {
                    Logger?.Information(string.Format("Configuration Port {0} is not open  ", PortName));
                    return null;
                }
                if (IsPortOpen)
                {
                    // Passes true when 16 or more detectors were suggested, so 16 gives true and
                    // 15 gives false.
                    ret_val = SendFrame<CDGConfigurationResponse>(maker.SendForConfiguration(SuggestedDetectorsCount>=16));
                }
            }
            catch (Exception ex)
            {
                Logger?.Error(ex.Message, ex);
                Logger?.Information(Environment.NewLine);
            }
            return ret_val;
        }
    }
}
