/*
 * Abstract base for RTSP devices that sets the device type to RtspGeneric and fills in port 554
 * whenever a new address has port 0. The address path is copied onto the first camera. The
 * device's ConnectionType is turned into a StreamingMode and pushed to every camera, both when
 * that type changes and at connect time. Connecting first checks how many RtspGeneric or WebDevice
 * devices are already connected against Version.RtspCount, then runs the base connect and
 * initialises each camera.
 */
using System;
using System.Collections.Generic;
using Quasaren.Net.NvRTP.Rtsp;
using Quasaren.Common.Enums;
using Quasaren.Common.Enums.Devices;
using static Quasaren.Common.Root;
using Quasaren.Common.Static;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces.Devices.IP;
using Quasaren.Common.Base;
using Quasaren.Common.Base.Events.Device;

namespace Quasaren.Devices
{
 [Serializable]
 public abstract class RtspDev : VideoEncoderIP, IDeviceWeb, IRtspDevice
 {
  public RtspDev()
   : this(null, 1)
  {
  }

  public RtspDev(QuasarenObject owner, int channels)
   : base(owner, channels)
  {
   devType = Quasaren.Common.Enums.DeviceType.RtspGeneric;
   this.Name = "Rtsp device";
  }

  public override AddressIP Address
  {
   get
   {
    return base.Address;
   }
   set
   {
    base.Address = value;
    // A non-empty path in the new address is copied to the first camera, but only if that camera
    // implements IMediaPath.
    if (value != null && !string.IsNullOrEmpty(value.Path))
    {
     IMediaPath path = base.Cameras[0] as IMediaPath;
     if (path != null)
      path.Path = value.Path;
    }
   }
  }

  protected override ReturnCode DoConnect()
  {
   try
   {
    List<IDeviceIP> rtspdevs = new List<IDeviceIP>();
    // Counts every registered device of type RtspGeneric or WebDevice that implements IDeviceIP
    // and reports IsConnected.
    foreach (IDevice device in BaseQuasarenRoot.Devices.Devices)
     if (device.Type == Quasaren.Common.Enums.DeviceType.RtspGeneric || 
      device.Type == Quasaren.Common.Enums.DeviceType.WebDevice)
      if (device is IDeviceIP)
       if (((IDeviceIP)device).IsConnected)
        rtspdevs.Add((IDeviceIP)device);

    if ((this.Type == Quasaren.Common.Enums.DeviceType.RtspGeneric || 
     this.Type == Quasaren.Common.Enums.DeviceType.WebDevice) && this != null)
     if (rtspdevs.Count >= Quasaren.Common.Static.Version.RtspCount)
     {
      rtspdevs.Clear();
      return ReturnCode.RtspCountLimitCrossed;
     }
   }
   catch
   {
   }

   // The streaming mode is applied to the cameras before they are initialised below.
   UpdateStreamsConnectionType();

   ReturnCode res = base.DoConnect();
   bool ok = false;
   // Returns OK if any camera initialises OK, for example error, OK, error gives OK; otherwise it
   // returns the last camera's result, or base.DoConnect's result when there are no cameras.
   foreach (ICamera cam in cameras)
   {
    res = cam.InitCamera();
    if (res == ReturnCode.OK)
     ok = true;
   }
   if (ok)
    return ReturnCode.OK;
   else
    return res;
  }

  public override bool IsVODsupported
  {
   get { return true; }
  }

  protected override void OnConnectionTypeChanged(ConnectionType ct)
  {
   base.OnConnectionTypeChanged(ct);
   UpdateStreamsConnectionType();
  }

  protected void UpdateStreamsConnectionType()
  {
   ConnectionType ct = this.ConnectionType;
   // Multicast is also the result for any ConnectionType other than the three tested.
   StreamingMode mode = StreamingMode.Multicast;
   if (ct == ConnectionType.Multicast)
    mode = StreamingMode.Multicast;
   else if (ct == ConnectionType.Unicast)
    mode = StreamingMode.Unicast;
   else if (ct == ConnectionType.Connectionless)
    mode = StreamingMode.Connectionless;

   lock (LockObject)
   {
    // Each camera is cast to RtspCamera, so a camera of another type throws InvalidCastException.
    foreach (RtspCamera cam in this.Cameras)
     cam.SetStreamingMode(mode);
   }
  }

  protected override void OnAuthorizationFailed(DeviceIPEventArgs e)
  {
   base.OnAuthorizationFailed(e);
  }

  protected override void OnAddressChanged()
  {
   base.OnAddressChanged();
   // A port of 0 counts as unset and is replaced with 554, the standard RTSP port.
   if (this.Address != null && this.Address.Port == 0)
    this.Address.Port = 554;
  }

  /// <summary>
  /// Reads and writes Address.Port directly, so a null Address throws NullReferenceException.
  /// </summary>
  public int RtspPort
  {
   get
   { return this.Address.Port; }
   set
   { this.Address.Port = value; }
  }
 }
}
