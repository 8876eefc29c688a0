/*
 * Two virtual camera contracts. Container owns a list of virtual cameras and can release, forward
 * to or destroy them. IVirtualCamera wraps a BaseCamera for a current user and combines the
 * camera, channel, init and playable contracts. InitializeReader takes a day, an hour, a minute
 * and a second, plus a flag for setting the position. GetNextRecord, GetPrevRecord and IsRecord
 * then navigate recordings by DateTime. IVirtualCamera is declared in the parent Devices
 * namespace, so code that refers to it needs Quasaren.Common.Interfaces.Devices rather than the
 * VirtualCamera namespace.
 */
using System;
using System.Collections.Generic;
using Quasaren.Common;
using Quasaren.Common.Base.Accounts;
using Quasaren.Common.Base.Time;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Playback;
using Quasaren.Devices;
using Quasaren.Common.Base;
using Quasaren.Controller.Interfaces;

namespace Quasaren.Common.Interfaces.Devices.VirtualCamera
{
    public interface Container
    { 
        List<IVirtualCamera> VirtualCameraList { get; set; }

        void ReleaseAllVirtualCamera();
        void ReleaseVirtualCamera(ICamera camera);
        void ForwardToVirtulaCamera(object o);
        void DestroyVirtualCamera(IRecorder irec);
    }
}

namespace Quasaren.Common.Interfaces.Devices
{
    public interface IVirtualCamera : ICamera, IChannel, IQuasarenObject, IInit, IPlayable
    {
        string CameraName { get; }
        ICamera BaseCamera { get; set; }
        User CurrentUser { get; set; }
        VirtualCameraState VirtualCameraStat { get; set; }
        IControllerPlayerNavigator Player { get; set; }

        void Release();
        void Initialize();

        IReader Reader { get; set; }

        void DestroyVirtualCamera(IRecorder irec);
        void InitializeReader(DateTime selectDay, int hour, int min, int sec, bool setPosition);
        List<DateTimeAndCount> GetRecordedDate();
        DateTime GetTimeBeginRecord();
        DateTime GetTimeEndRecord();

        bool IsRemotePlayer { get; }
        string Info { get; }
        DateTime LastSharedItemStamp { get; }
        Quasaren.Common.Base.Time.Day CurrentDay { get; }

        DateTime GetNextRecord(DateTime time);
        DateTime GetPrevRecord(DateTime time);
        bool IsRecord(DateTime time);

        bool OverwriteMode { get; set; }
        double Speed { get; set; }

        bool DoesPreviewRecordingExists();

        PlaybackSetup PlaybackConfig { get; }
        int Index { get; set; }
        bool Initialized { get; }
    }
}
