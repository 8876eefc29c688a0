/*
 * Contract for a network-attached device that combines the general device, init, I/O control and
 * watchdog contracts with credentials, an address, a stream mode and a connection type. Connect
 * and Disconnect return a ReturnCode, and the connection lifecycle also has its own events.
 * Connected and Disconnected use the plain device handler, while the other four events use the IP
 * device handler.
 */
using Quasaren.Common.Base.Accounts;
using Quasaren.Common.Base.Config;
using Quasaren.Common.Base;
using Quasaren.Common;
using Quasaren.Common.Enums.Devices;
using Quasaren.Common.Base.Events.Device;
using Quasaren.Common.Enums;
using Quasaren.Common.Interfaces.WatchDog;
using System.ComponentModel;


namespace Quasaren.Common.Interfaces.Devices.IP
{
    public interface IDeviceIP : IDevice, IQuasarenObject, IInit, IDIOControl, IWatchDogElement
    {
        string Login { get; set; }
        string Password { get; set; }

        bool IsConnected { get; }

        DeviceStreamMode StreamMode { get; set; }

        /// <summary>
        /// The Category and Browsable attributes make Address show in a property grid under the
        /// DeviceIP group.
        /// </summary>
        [Category("DeviceIP")]
        [Browsable(true)]
        AddressIP Address { get; set; }

        ConnectionType ConnectionType { get; set; }

        int WWWPort { get; set; }
        string WWWSetupPath { get; }

        event Base.Events.Device.DeviceEventHandler Connected;
        event Base.Events.Device.DeviceEventHandler Disconnected;
        event Base.Events.Device.DeviceIPEventHandler ConnectionLost;
        event Base.Events.Device.DeviceIPEventHandler StateChanged;
        event Base.Events.Device.DeviceIPEventHandler WwwPortChanged;
        event Base.Events.Device.DeviceIPEventHandler AuthorizationFailed;

        Quasaren.Common.Enums.ReturnCode Connect();

        Quasaren.Common.Enums.ReturnCode Disconnect();

        DeviceIPState State { get; }
    }
}
