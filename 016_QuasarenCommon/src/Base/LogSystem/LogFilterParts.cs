using System;
using System.Drawing;

namespace Quasaren.Common.Base.LogSystem
{
    /// <summary>
    /// How the entries of one log type are shown: whether they are listed and their row colour.
    /// </summary>
    [Serializable]
    public class FilterData
    {
        public Color BackColor { get; set; }
        public bool Enabled { get; set; }

        public FilterData()
        {
        }

        public FilterData(Color backColor, bool enabled)
        {
            BackColor = backColor;
            Enabled = enabled;
        }
    }

    /// <summary>
    /// A channel (ObjectID) of a device (DeviceID) whose entries the log filter lets through.
    /// </summary>
    [Serializable]
    public class LogFilterCamera
    {
        public int DeviceID { get; set; }
        public int ObjectID { get; set; }

        public LogFilterCamera()
        {
        }

        public LogFilterCamera(int deviceID, int objectID)
        {
            DeviceID = deviceID;
            ObjectID = objectID;
        }
    }
}
