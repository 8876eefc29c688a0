/*
 * Picks the configuration control for a device log condition. An existing condition is matched by
 * its own ConnectedLogType and wrapped in a TextReaderContextCtrl, while without one the given
 * logType selects a blank control. TEXT_READER is the only type with a control; any other type
 * gives null.
 */
using Calsavex.NIS.Common.Essential.Actions.Conditions.LogsConditions;
using Logs.Enum;
using Calsavex.NIS.Client.Actions.DevLogConfigurationCtrl;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{

    internal class DeviceLogConfigurationFactory
    {
        internal static Control CreateCfgCtrl(DeviceLogConditionBase processor /*Condition processor*/, LogType logType/*Device log type*/)
        {
            #region Processor is Present
            // When a processor is given, logType is ignored.
            if (processor != null)
            {
                switch (processor.ConnectedLogType)
                {
                    case LogType.TEXT_READER:
                        return new TextReaderContextCtrl(processor);
                    default:
                        break;
                }
            }
            #endregion
            #region Processor is not Present, create view for new processor
            else
            {
                switch (logType)
                {
                    case LogType.TEXT_READER:
                        return new TextReaderContextCtrl(null);
                }
            }
            #endregion
            return null;

        }
    }
}
