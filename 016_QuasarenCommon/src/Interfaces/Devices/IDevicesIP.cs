using System;
using System.Collections.Generic;
using Quasaren.Common.Enums;
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Structs;
using Quasaren.Common.Interfaces.Devices.IP;
using Quasaren.Common.Base.Accounts;
using Quasaren.Common.Base;
using Quasaren.Common.Base.Events.Device;

namespace Quasaren.Common.Interfaces.Devices
{
    /// <summary>
    /// Container of network devices; DeviceRemoving fires before removal, DeviceRemoved after.
    /// </summary>
    public interface IDevicesIP : IQuasarenObject, IInit
    {
        /// <summary>
        /// Returns false if the device was not added.
        /// </summary>
        bool Add(IDeviceIP dev);
        event DeviceIPEventHandler DeviceAdded;
        event EventHandler DeviceRemoved;
        event DeviceIPEventHandler DeviceRemoving;
        /// <summary>
        /// A IDevice list with available memebers
        /// </summary>
        List<IDeviceIP> Devices { get; set; }
        /// <summary>
        /// Robi obejœcie drzewa po wszystkich urz¹dzeniach i zwraca koejlnkom wszystkie kamery
        /// </summary>
        /// <returns></returns>
        List<ICamera> GetCameraList();
        /// <summary>
        /// Unused
        /// </summary>
        string Info { get; set; }
        /// <summary>
        /// Recreate Devices List
        /// </summary>
        /// <remarks>
        /// 
        /// </remarks>
        /// <param name="devsInfo"></param>
        /// <returns></returns>
        ReturnCode RecreateDevices(List<DeviceInfo> devsInfo);
        /// <summary>
        /// Removes one device, or all of them, from the list.
        /// </summary>
        void Remove(IDeviceIP dev);
        ReturnCode RemoveAllChildren();
        /// <summary>
        /// Devices by position; the setter replaces an entry.
        /// </summary>
        IDeviceIP this[int index] { get; set; }

        /// <summary>
        /// Copy limited to what the given user may see.
        /// </summary>
        IDevicesIP Copy(ref User user);
        /// <summary>
        /// Camera by id, searched over all devices.
        /// </summary>
        ICamera GetCameraById(int id);
        
        /// <summary>
        /// Do wyszukiwania REC8 w np. urz¹dzeniach Socionext
        /// </summary>
        /// <remarks>
        /// Dodatkowo wyszukuje ta¿e numer kamery w nazwie adresu
        /// (bo klient prawdopodobnie od³¹czy³ i przy³¹czy³ kamerê do jej starego ID, co w g³air wynikiem jest
        /// "perfekcyjnym" zrzuceniem layoutu w videowall)
        /// </remarks>
        /// <param name="address"></param>
        /// <param name="channel"></param>
        /// <returns></returns>
        ICamera GetCamera(string address, int channel);
        /// <summary>
        /// Device by network address.
        /// </summary>
        IDeviceIP GetDevice(string address);
    }
}
