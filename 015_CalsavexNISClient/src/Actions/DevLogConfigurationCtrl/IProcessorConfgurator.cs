/*
 * Declares a contract whose single method returns a device log condition object.
 */
namespace Calsavex.NIS.Client.Actions.DevLogConfigurationCtrl
{
    interface IProcessorConfgurator
    {
        Common.Essential.Actions.Conditions.LogsConditions.DeviceLogConditionBase GetProcessor();
    }
}
