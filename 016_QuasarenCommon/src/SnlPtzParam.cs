using System;

namespace Quasaren.Common
{
    /// <summary>
    /// A PTZ request of a camera on a remote server, passed on as its HTTP query (Function);
    /// the answer carries the camera's reply in Function.
    /// </summary>
    [Serializable]
    public class SnlPtzParam
    {
        public string CameraId { get; set; }
        public string Function { get; set; }
        public bool PtzCgi { get; set; }
    }
}
