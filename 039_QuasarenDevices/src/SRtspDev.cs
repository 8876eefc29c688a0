using System;
using Quasaren.Common.Enums;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;

namespace Quasaren.Devices
{
 /// <summary>
 /// Virtual RTSP file device
 /// </summary>
 [Serializable]
 public class SRtspDev : RtspDev, IDynamicStreams
 {
  public SRtspDev()
  {
  }

  protected override ICamera CreateDefaultCamera()
  {
   // The new camera's id is the current camera count, so ids run 0, 1, 2 as streams are added;
   // after one of three is removed, the next id is 2.
   return new SRtspCamera(this, Count);
  }

  public int Count
  {
   get
   {
    return this.Cameras.Count;
   }
  }

  public int MaxCount
  {
   get
   {
    return 1000;
   }
  }

  /// <summary>
  /// Adds a camera named after the stream and always returns true.
  /// </summary>
  public bool AddStream(string name)
  {
   ICamera cam = CreateDefaultCamera();
   cam.Name = name;
   this.ChannelAdd(cam);

   return true;
  }

  public void RemoveStream(ICamera stream)
  {
   this.ChannelRemove(stream);
  }

  /// <summary>
  /// Always reports true.
  /// </summary>
  public override bool IsCameraCanSpeak { get { return true; } }
 }
}
