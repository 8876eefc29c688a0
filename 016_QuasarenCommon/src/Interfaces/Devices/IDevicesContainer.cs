using System;
using System.Collections.Generic;
using Quasaren.Common.Enums;
using Quasaren.Common.Base.Accounts;
using Quasaren.Common.Base.Events.Device;

namespace Quasaren.Common.Interfaces.Devices
{
    /// <summary>
    /// Stores IDecices as a well as dependent interface types, such as IDeviceVideo, IDeviceAudio.
    /// Implementation should by atomic for: Devices, Add(), Remove()
    /// </summary>
    public interface IDevicesContainer: IQuasarenObject, IInit
    {
        /// <summary>
        /// DeviceRemoving fires before a device is taken out and DeviceRemoved after.
        /// </summary>
        event DeviceEventHandler DeviceAdded;
        event System.EventHandler DeviceRemoved;
        event DeviceEventHandler DeviceRemoving;

        /// <summary>
        /// A IDevice entities stored in this container
        /// </summary>
        List<IDevice> Devices { get; }
        
        /// <summary>
        /// Gathers the cameras of all devices.
        /// </summary>
        List<ICamera> GetCameraList();
        /// <summary>
        /// The default -1 adds the device at the end; another value inserts it at that index.
        /// </summary>
        bool Add(IDevice dev, int insertIndex=-1);
        /// <summary>
        /// Takes the device out of the container.
        /// </summary>
        void Remove(IDevice dev);
        /// <summary>
        /// Devices by position.
        /// </summary>
        IDevice this[int index] { get; }

        /// <summary>
        /// Copy limited to what the given user may see.
        /// </summary>
        IDevicesContainer Copy(ref User user);
        /// <summary>
        /// Lookups that return a camera or device found by path, id or address.
        /// </summary>
        ICamera GetCameraByPath(string path);
        ICamera GetCameraById(int id);
        IDevice GetDeviceById(int id);
        ICamera GetCamera(string address, int channel);
        ICamera GetCamera(string address, string publicIndex);
        /// <summary>
        /// Path match that ignores the URL type part.
        /// </summary>
        ICamera GetCameraByPathNoUrlType(string path);
        IDevice GetDevice(string address);
        IQuasarenObject GetById(int id);

        /// <summary>
        /// Compare it with a stored stamp to spot changes.
        /// </summary>
        DateTime TimeLastModification { get; set; }
    }
}
