using System;
using System.Collections.Generic;
using Quasaren.Common.Base.Devices;
using Quasaren.Common.Base.Events.Device;
using Quasaren.Common.Enums;
using Quasaren.Common.Interfaces.Devices.IP;
using System.Windows.Forms;

namespace Quasaren.Common.Interfaces.Devices
{
    /// <summary>
    /// Interface for Physical QUASAREN Device e.g. NVR, IP Camera etc
    /// </summary>
    public interface IDevice : IQuasarenObject, IInit, IDIOControl, Quasaren.Common.Interfaces.WatchDog.IWatchDogElement
    {
        /// <summary>
        /// Gets or sets name of the Device
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets type of the device
        /// </summary>
        DeviceType Type { get; }

        /// <summary>
        /// Gets associated Decoder
        /// </summary>
        IDecoder Decoder { get; }

        /// <summary>
        /// Gets number of supported channels
        /// Network Cameras, have always one channel
        /// </summary>
        int ChannelsCount { get; }

        /// <summary>
        /// Gets list of Device&apos;s Channels
        /// </summary>
        List<IChannel> Channels { get; }

        /// <summary>
        /// Basic Init method, connects to Device, provides information about supported
        /// tasks etc.
        /// </summary>
        /// <returns></returns>
        ReturnCode InitDevice();

        /// <summary>
        /// Raised when InitDevice() method is called, InitDevice() for basic QUASARENObjects sets <value>isInitialized</value> to <value>false</value>
        /// and  triggers InitializeCompleted event when this method is finished.
        /// </summary>
        event DeviceEventHandler InitializeCompleted;

        /// <summary>
        /// Raised when Device name is changed.
        /// </summary>
        event DeviceEventHandler NameChanged;


        /// <summary>
        /// Stamp of the last configuration change.
        /// </summary>
        DateTime ConfigStamp { get; set; }
        /// <summary>
        /// Features built into the device.
        /// </summary>
        bool IsOnBoardPTZ { get; }
        bool IsOnBoardSerial { get; }
        bool IsCameraCanSpeak { get; }

        /// <summary>
        /// Returns camera (Channel with type Icamera) with specified index (chn)
        /// </summary>
        /// <param name="chn"></param>
        /// <returns></returns>
        ICamera GetCamera(int chn);

        /// <summary>
        /// Returns Camera object with specified Id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        ICamera GetCameraById(int id);

        /// <summary>
        /// Returns Camera by specified path in the device object hierarchy
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        ICamera GetCameraByPath(string path);

        /// <summary>
        /// Runs all cameras: changes TcpClient status to active, initialize and opens cameras.
        /// </summary>
        ReturnCode RunAllCameras();

        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        ReturnCode ProcessEventFrame(object sender, Quasaren.Common.Base.DataStream.DataFlowEventArgs e);

        /// <summary>
        /// Adds or removes a channel; ChannelRemove returns false if it failed.
        /// </summary>
        void ChannelAdd(IChannel chn);

        bool ChannelRemove(IChannel chn);

        /// <summary>
        /// Gives the id the device uses for the channel.
        /// </summary>
        int GetChannelId(IChannel chn);

        /// <summary>
        /// parametr sygnalizuje opracowanie widoku OverView
        /// </summary>
        bool IsInFilter { get; set; }
        
        /// <summary>
        /// Whether remote PAK handling is enabled.
        /// </summary>
        bool RemotePAKEnabled { get; }

        /// <summary>
        /// Defice was staterd to watching.
        /// </summary>
        void SetDeviceInUseTimeStamp();

        /// <summary>
        /// Estimate if device was used in videowall in last seconds.
        /// </summary>
        /// <returns></returns>
        bool IsDeviceInUse();        
        
    }
    

    /// <summary>
    /// Device that can show a modal window for a log entry.
    /// </summary>
    public interface IDevicePopup : IDevice, IQuasarenObject, IInit, IDIOControl, Quasaren.Common.Interfaces.WatchDog.IWatchDogElement
    {
        /// <summary>
        /// Opens the picture from a log entry for a channel and time.
        /// </summary>
        void ShowModalWindowsFromLog(int chanell, string time, string idPicture);
    }
}
