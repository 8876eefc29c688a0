/*
 * Finds the local camera channel that mirrors a remote stream id by scanning the shared device
 * registry, BaseQuasarenRoot.Devices.Devices, for IDradeRa devices and comparing each channel's
 * RemoteNMSid with the id. The current overload also requires the device's IP address string to
 * match, while the obsolete overloads accept any IDradeRa device. An id of -1 or no match gives
 * null. BuildIPos turns a list of stream ids into those cameras that also implement IPos, looked
 * up through GetCameraById.
 */
using System;
using System.Collections.Generic;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;
using static Quasaren.Common.Root;

namespace Quasaren.Pos.Nodes
{
    public static class CameraAndPos
    {
        public static ICamera FindaLocalCam(int StreamId,string IpAddress)
        {
            List<IDevice> iDeviceIPlist = BaseQuasarenRoot.Devices.Devices;

            ICamera cam = FindaLocalCam(StreamId, iDeviceIPlist, IpAddress);

            return cam;
        }
        /// <summary>
        /// A device is searched only if it is an IDeviceIP whose address string equals DeviceIp
        /// exactly and it is also an IDradeRa. The first channel whose RemoteNMSid equals the id
        /// ends the search, and the `as` cast returns null if that channel is not an ICamera.
        /// </summary>
        private static ICamera FindaLocalCam(int remoteChnQuasarenId, List<IDevice> iDeviceIPlist, string DeviceIp)
        {
            if (remoteChnQuasarenId != -1)
            {
                foreach (IDevice device in iDeviceIPlist)
                {
                    var devIpAndresable_device = device as Quasaren.Common.Interfaces.Devices.IP.IDeviceIP;
                    if (devIpAndresable_device !=null)
                    if (devIpAndresable_device.Address.GetAddress() == DeviceIp)
                    if (device is IDradeRa)
                    {                     
                        foreach (IChannel IQuasarenObj in device.Channels)
                        {
                            // The direct cast throws InvalidCastException if a channel of an
                            // IDradeRa is not an IRemoteQuasarenObject.
                            IRemoteQuasarenObject remoteQuasarenObject = (IRemoteQuasarenObject)IQuasarenObj;
                            if (remoteQuasarenObject.RemoteNMSid == remoteChnQuasarenId) return IQuasarenObj as ICamera;; 
                        }
                    }
                }
            }
            return null;
        }
        [Obsolete]
        public static ICamera FindaLocalCam(int StreamId)
        {
            List<IDevice> iDeviceIPlist = BaseQuasarenRoot.Devices.Devices;

            ICamera cam = FindaLocalCam(StreamId, iDeviceIPlist);

            return cam;
        }
        [Obsolete]
        public static ICamera FindaLocalCam(int remoteChnQuasarenId, List<IDevice> iDeviceIPlist)
        {
            if (remoteChnQuasarenId != -1)
            {
                foreach (IDevice device in iDeviceIPlist)
                    if (device is IDradeRa)
                    {
                        foreach (IChannel iChan in device.Channels)
                        {
                            IRemoteQuasarenObject thisIsRealy_iChan = (IRemoteQuasarenObject)iChan;
                            if (thisIsRealy_iChan.RemoteNMSid == remoteChnQuasarenId) return iChan as ICamera; ; 
                        }
                    }
            }
            return null;
        }


        /// <summary>
        /// A null list gives an empty list. Ids for which GetCameraById returns null or a camera
        /// that is not an IPos are skipped, so [3, 7], where only 7 resolves to an IPos, yields one
        /// entry.
        /// </summary>
        public static List<IPos> BuildIPos(List<int> StreamId)
        {
            List<IPos> out_ = new List<IPos>();
            if (StreamId != null)
                foreach (int cam in StreamId)
                {
                    ICamera local_cam = Quasaren.Common.Root.BaseQuasarenRoot.Devices.GetCameraById(cam);
                    if (local_cam is IPos) out_.Add((IPos)local_cam);
                }
            return out_;
        }
    }
}
