/*
 * Camera type used by SRtspDev, marked IServerClass; each constructor passes owner and id to
 * RtspCamera, the parameterless one with a null owner and id 0.
 */
using System;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices.IP;

namespace Quasaren.Devices
{
 [Serializable]
 public class SRtspCamera : RtspCamera, IServerClass
 {
  public SRtspCamera()
   : this((SRtspDev)null, 0)
  {
  }

  public SRtspCamera(SRtspDev owner, int id)
   : base(owner, id)
  {
  }

  public SRtspCamera(IDeviceIP owner, int id)
   : base(owner, id)
  {
  }
 }
}
