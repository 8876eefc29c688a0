using System;
using Quasaren.Common.Enums.PTZ;

namespace Quasaren.Common.Base.Net
{
    /// <summary>
    /// A PTZ command for the stream Path of a remote server.
    /// </summary>
    [Serializable]
    public class PTZPackage
    {
        public PTZPackage(string path, int x, int y, int z, PTZfunctionMain functionMain, PTZcameraFunction function, int[] param)
        {
            Path = path;
            X = x;
            Y = y;
            Z = z;
            FunctionMain = functionMain;
            Function = function;
            Param = param;
        }

        public string Path { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Z { get; set; }
        public PTZfunctionMain FunctionMain { get; set; }
        public PTZcameraFunction Function { get; set; }
        public int[] Param { get; set; }
    }

    /// <summary>
    /// Switches the output Path of a remote server's device OwnerId on or off.
    /// </summary>
    [Serializable]
    public class IOStateChangePackage
    {
        public IOStateChangePackage(string path, bool on, int ownerId)
        {
            Path = path;
            On = on;
            OwnerId = ownerId;
        }

        public string Path { get; set; }
        public bool On { get; set; }
        public int OwnerId { get; set; }
    }
}
