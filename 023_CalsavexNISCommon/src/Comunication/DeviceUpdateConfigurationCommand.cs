/*
 * Asks a device to refresh its configuration and reports the outcome. The device is looked up by
 * id and must implement IUpdateConfiguration. UpdateConfiguration fills a list of AppObjects and
 * gets reporterStatus for progress and the command's isActive flag by reference. That list becomes
 * the result of the finished status.
 */
using System.Collections.Generic;

namespace Calsavex.NIS.Common.Comunication
{
    public class DeviceUpdateConfigurationCommand : ReportingCommandBase
    {
        public DeviceUpdateConfigurationCommand(long deviceId)
            : base(deviceId)
        {
            StatusMessage.commandType = CommandType.deviceUpdateConfiguration;
        }

        public override void execute()
        {
            lock (SyncStatus)
            {
                StatusMessage = new MessageTransfer() { commandType = CommandType.deviceUpdateConfiguration, commandResult = CommandResult.isWorking, progress = 0 };
            }

            var deviceId = (long)Target;
            var device = AppObjects.Instance.GetAppObjectById(deviceId) as IUpdateConfiguration;
            // A missing id or an object without IUpdateConfiguration gives the translated "Before
            // update, save configuration" text with progress 100, rather than a communication
            // error.
            if (device == null)
            {

                lock (SyncStatus)
                {
                    StatusMessage = new MessageTransfer()
                    {
                        progress = 100,
                        result = Translation.dictionary.Instance["Before update, save configuration"],
                        commandResult = CommandResult.errorResult,
                        commandType = CommandType.deviceUpdateConfiguration
                    };
                }
            }
            else
            {
                var error = "";
                // Starts empty and is filled by the device; it is sent as the result even if
                // nothing was added.
                var deviceList = new List<AppObject>();

                if (device.UpdateConfiguration(deviceList, reporterStatus, ref isActive, ref error))
                {
                    lock (SyncStatus)
                    {
                        StatusMessage = new MessageTransfer()
                        {
                            progress = 100,
                            result = deviceList,
                            commandResult = CommandResult.isFinish,
                            commandType = CommandType.deviceUpdateConfiguration
                        };
                    }
                }
                else
                {
                    lock (SyncStatus)
                    {
                        // A device error text is appended after a space: "timeout" gives the
                        // translated "Communication error" plus " timeout", and an empty text
                        // leaves the prefix alone.
                        StatusMessage = new MessageTransfer()
                        {
                            commandResult = CommandResult.errorResult,
                            result = Translation.dictionary.Instance["Communication error"] + (!string.IsNullOrEmpty(error) ? " " + error : ""),
                            commandType = CommandType.deviceUpdateConfiguration
                        };
                    }
                }
            }
        }
    }
}
