using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Quasaren.Common.Enums;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Base;
using Quasaren.Devices.CommonBase;
using Quasaren.Devices.Groups;

namespace Quasaren.Devices
{
    //interface holding specialized function for devices for use as extra features
    public interface ISDExtras
    {
        bool SD_DownloadUpdate(IProgress progress);
    }

    //an interface to get device name from device
    public interface IGetDeviceName
    {
        void GetDeviceNameFromConfiguration();
    }

    //an interface to get stream name from device
    public interface IGetStreamNames
    {
        void GetStreamNamesFromConfiguration();
    }

    /// <summary>
    /// Devices that can report a firmware version implement this; the version is read-only.
    /// </summary>
    public interface IDevFirmware
    {
        string FirmwareVersion { get; }
    }
}
namespace Quasaren.Devices.Groups
{
    /// <summary>
    /// A group that refers to streams by id; removeDeletedStreams is called to drop ids that no
    /// longer exist.
    /// </summary>
    public interface IStreamsGroup
    {
        event System.ComponentModel.PropertyChangedEventHandler ItemsChanged;

        List<int> StreamIdList { get; }

        void removeDeletedStreams(int[] streamId);
    }
}
