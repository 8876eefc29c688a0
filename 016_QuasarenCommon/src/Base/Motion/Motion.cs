/*
 * Holds motion-mask settings for one camera: its id, an enabled flag that starts false, and a list
 * of rectangles. A separate event-args class carries a motion data event to handlers.
 */
using System;
using System.Collections.Generic;
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;
using System.Drawing;

namespace Quasaren.Common.Base.Motion
{
    [Serializable]
    public class Mask
    {
        private long cameraId;
        private bool isEnabled=false;
        private List<RectangleF> rectangleList;

        /// <summary>
        /// Copies each rectangle into a new list, so later changes to the caller's list do not
        /// affect the mask.
        /// </summary>
        public Mask(ICamera icamera, List<RectangleF> rect) {
            cameraId = icamera.QuasarenId;
            rectangleList = new List<RectangleF>();
            foreach (RectangleF r in rect) rectangleList.Add(r);
        }
        public Mask() {
            cameraId = -1;
            rectangleList = new List<RectangleF>();
        }
        
        public Mask(long id) {
            cameraId = id;
            rectangleList = new List<RectangleF>();
        }

        public bool IsEnabled { get => isEnabled; set => isEnabled = value; }
        public long CameraId { get => cameraId; set => cameraId = value; }
        /// <summary>
        /// The setter keeps the given list itself, without copying it as the camera constructor
        /// does.
        /// </summary>
        public List<RectangleF> RectangleList { get => rectangleList; set => rectangleList = value; }
    }
    
    public class MotionEventArgs : EventArgs {
        private DataEventMotion data;

        public DataEventMotion Data { get => data; set => data = value; }
    }
}
