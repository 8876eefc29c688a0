// Plain stand-in for the parts of SlimDX (DirectSound capture, Multimedia wave format) that
// 006_Capture calls. There is no sound device behind it: a capture buffer records silence at the
// byte rate of its wave format and signals its notification positions as the real device would,
// so the capture code runs unchanged. Written from the callers only.
using System;
using System.Collections.Generic;
using System.Threading;

namespace SlimDX.Multimedia
{
    public enum WaveFormatTag : short
    {
        Pcm = 1,
    }

    public class WaveFormat
    {
        public WaveFormatTag FormatTag { get; set; }
        public short BitsPerSample { get; set; }
        public short BlockAlignment { get; set; }
        public short Channels { get; set; }
        public int SamplesPerSecond { get; set; }
        public int AverageBytesPerSecond { get; set; }
    }
}

namespace SlimDX.DirectSound
{
    using SlimDX.Multimedia;

    public class DeviceInformation
    {
        public string Description { get; set; }
    }

    public static class DirectSound
    {
        /// <summary>The stand-in has one device, the silent one.</summary>
        public static List<DeviceInformation> GetDevices()
        {
            return new List<DeviceInformation> { new DeviceInformation { Description = "Stand-in sound device (silence)" } };
        }
    }

    public class DirectSoundCapture : IDisposable
    {
        public void Dispose() { }
    }

    public struct CaptureBufferDescription
    {
        public int BufferBytes { get; set; }
        public WaveFormat Format { get; set; }
        public bool WaveMapped { get; set; }
    }

    public struct NotificationPosition
    {
        public int Offset { get; set; }
        public WaitHandle Event { get; set; }
    }

    /// <summary>
    /// Circular buffer that fills with silence in real time. The write position advances by the
    /// format's AverageBytesPerSecond, and each notification fires when it passes its offset.
    /// </summary>
    public class CaptureBuffer : IDisposable
    {
        private readonly int bytesPerSecond;
        private NotificationPosition[] positions = new NotificationPosition[0];
        private Timer timer;
        private long written;
        private DateTime started;
        private bool looping;

        public CaptureBuffer(DirectSoundCapture device, CaptureBufferDescription description)
        {
            if (device == null) throw new ArgumentNullException(nameof(device));
            SizeInBytes = description.BufferBytes;
            bytesPerSecond = description.Format != null ? description.Format.AverageBytesPerSecond : 0;
        }

        public int SizeInBytes { get; private set; }

        public void SetNotificationPositions(NotificationPosition[] notifications)
        {
            positions = notifications ?? new NotificationPosition[0];
        }

        public void Start(bool loop)
        {
            looping = loop;
            written = 0;
            started = DateTime.UtcNow;
            timer = new Timer(Advance, null, 10, 10);
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }

        /// <summary>Copies count samples starting at bufferOffset; the stand-in recorded silence.</summary>
        public void Read<T>(T[] data, int startIndex, int count, int bufferOffset) where T : struct
        {
            if (bufferOffset < 0 || bufferOffset >= SizeInBytes) throw new ArgumentOutOfRangeException(nameof(bufferOffset));
            Array.Clear(data, startIndex, count);
        }

        private void Advance(object state)
        {
            if (SizeInBytes <= 0) return;
            long now = (long)((DateTime.UtcNow - started).TotalSeconds * bytesPerSecond);
            if (!looping && now > SizeInBytes) now = SizeInBytes;
            for (long pos = written; pos < now; pos++)
            {
                int offset = (int)(pos % SizeInBytes);
                foreach (var n in positions)
                    if (n.Offset == offset)
                        (n.Event as EventWaitHandle)?.Set();
            }
            written = now;
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
