/*
 * Serializable camera stream that adds no behaviour of its own to QuasarenStream; it only
 * implements IServerClass and forwards its constructor arguments.
 */
using Quasaren.Common;
using Quasaren.Common.Interfaces;
using System;
using System.ServiceModel;

namespace Quasaren.Devices.DradeRa
{
    // QUASAREN RTSP Camera
    [Serializable]  
    public class SNMSRtspCamera : QuasarenStream, IServerClass
    {
        /// <summary>
        /// A default instance gets a null owner and id 0 through the two-argument constructor.
        /// </summary>
        public SNMSRtspCamera() : this(null, 0)
        {
        }

        public SNMSRtspCamera(DradeRa owner, int id) : base(owner, id)
        {
        }
    }
}
