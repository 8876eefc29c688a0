using Bellarel.Comunication.TCPFrame;
using System;

namespace Bellarel.Common
{
    /// <summary>
    /// Event and log data of the client: a description and the time it was made.
    /// </summary>
    public class BellarelEventArgs : EventArgs
    {
        public string Description { get; private set; }

        public DateTime DateAndTime { get; private set; }

        public BellarelEventArgs(string description)
        {
            Description = description ?? "";
            DateAndTime = DateTime.Now;
        }
    }

    /// <summary>
    /// A frame that was received or sent; the description carries the frame's text as well.
    /// </summary>
    public class BellarelFrameEventArgs : BellarelEventArgs
    {
        public TCPFrameBase Frame { get; private set; }

        public BellarelFrameEventArgs(string description, TCPFrameBase frame) : base(description + " " + frame)
        {
            Frame = frame;
        }
    }

    /// <summary>
    /// A change of the connection; without a description the result's name is the description.
    /// </summary>
    public class BellarelConnectionEventArgs : BellarelEventArgs
    {
        public BellarelConnectionResult ConnectionResult { get; private set; }

        public BellarelConnectionEventArgs(BellarelConnectionResult result, string description = "")
            : base(string.IsNullOrEmpty(description) ? result.ToString() : description)
        {
            ConnectionResult = result;
        }
    }

    /// <summary>
    /// An error; without a description the exception's message is the description.
    /// </summary>
    public class BellarelExceptionEventArgs : BellarelEventArgs
    {
        public Exception BellarelException { get; private set; }

        public BellarelExceptionEventArgs(Exception ex, string description = "")
            : base(string.IsNullOrEmpty(description) ? ex?.Message : description)
        {
            BellarelException = ex;
        }
    }

    /// <summary>
    /// An error while a frame was built, sent or handled.
    /// </summary>
    public class BellarelExceptionFrameEventArgs : BellarelExceptionEventArgs
    {
        public TCPFrameBase Frame { get; private set; }

        public BellarelExceptionFrameEventArgs(TCPFrameBase frame, Exception ex, string description = "") : base(ex, description)
        {
            Frame = frame;
        }
    }

    /// <summary>
    /// An error of a request to one device, before its frame was built.
    /// </summary>
    public class BellarelExceptionDeviceEventArgs : BellarelExceptionEventArgs
    {
        public int Device { get; private set; }

        public BellarelExceptionDeviceEventArgs(int device, Exception ex, string description = "") : base(ex, description)
        {
            Device = device;
        }
    }
}
