using System;
using System.Collections.Generic;
using System.Linq;
using SlimDX.DirectSound;
using System.Threading;
using SlimDX.Multimedia;
using System.Windows.Forms;

namespace Capture
{
    /// <summary>
    /// Event data for sample data.
    /// </summary>
    public class SampleDataEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SampleDataEventArgs"/> class.
        /// </summary>
        /// <param name="data">The audio sample data read from the microphone capture buffer.</param>
        public SampleDataEventArgs(short[] data)
        {
            Data = data; ;
        }

        /// <summary>
        /// Gets or sets the captured audio sample data.
        /// </summary>
        public short[] Data { get; private set; }
    }

    /// <summary>
    /// This pairs a block of recorded samples with a path so both can be serialized together.
    /// </summary>
    [Serializable]
    public class AudioBackQuestionPackage
    {
        public short[] data { get; set; }
        public String Path { get; set; }
    }

    /// <summary>
    /// Capturing audio samples of the microphone.
    /// </summary>
    public class MicCapture : IDisposable
    {
        /// <summary>
        /// Occurs when new sample data is ready for reading.
        /// </summary>
        public event EventHandler<SampleDataEventArgs> SampleDataReady = delegate { };
        
        private static MicCapture singleton;
        public bool IsRunning = false;

        #region Constructors and Destructor
        /// <summary>
        /// Initializes a new instance of the <see cref="MicCapture"/> class.
        /// Constructs a capture buffer based on the configured values.
        /// </summary>
        public MicCapture()
        {
            waveFormat = new WaveFormat();
            SampleRateKHz = 8.0;
            bufferSize = 4082;
        }

        public static MicCapture Instance
        {
            get
            {
                if (singleton == null)
                {
                    singleton = new MicCapture();
                    singleton.SampleRateKHz = 8.0;
                    // Each event then carries 320 samples, which is 40 ms at 8 kHz.
                    singleton.BufferSize = 320;
                }
                return singleton;
            }
        }

        public void GetDevices()
        {
            foreach (DeviceInformation devInfo in DirectSound.GetDevices())
            {
                // One blocking message box is shown per device description.
                MessageBox.Show(devInfo.Description.ToString());
            }
        }


        
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the sample rate at which the microphone will be sampled in kHz.
        /// </summary>
        public double SampleRateKHz
        {
            get { return sampleRate; }
            set
            {
                sampleRate = value;
                // Changing the rate while capturing rebuilds the buffer through Restart, and the
                // new rate takes effect immediately.
                if (running)
                {
                    Restart();
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of samples to record with each buffer fill request.
        /// </summary>
        public int BufferSize
        {
            get { return bufferSize; }
            set
            {
                bufferSize = value;
                // Changing the size while capturing restarts capture so that the buffer is
                // reallocated.
                if (running)
                {
                    Restart();
                }
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Starts the audio capturing process.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">Capture has already been started.</exception>
        public void Start()
        {
            IsRunning = true;
            if (running)
            {
                throw new InvalidOperationException();
            }

             // The device is kept across restarts and is released only in Dispose.
             if (captureDevice == null)
                {
                    captureDevice = new DirectSoundCapture();
                }

            // Setup the format of the wave we want to capture
            waveFormat.FormatTag = WaveFormatTag.Pcm;
            waveFormat.BitsPerSample = 16;
            waveFormat.BlockAlignment = (short)(waveFormat.BitsPerSample / 8);
            waveFormat.Channels = 1;
            waveFormat.SamplesPerSecond = (int)(SampleRateKHz * 1000);
            // At 8.0 kHz mono this is 8000 * 2 * 1 = 16000 bytes per second.
            waveFormat.AverageBytesPerSecond = waveFormat.SamplesPerSecond * waveFormat.BlockAlignment * waveFormat.Channels;

            // Setup the buffer that we want to capture in
            bufferPortionCount = 2;
            // The size is samples times 2 bytes per 16-bit sample times the number of portions.
            // For example, 320 * 2 * 2 = 1280 bytes.
            bufferDescription.BufferBytes = bufferSize * 2 * bufferPortionCount;
            bufferDescription.Format = waveFormat;
            bufferDescription.WaveMapped = false;

            // Build the actual capture buffer
            buffer = new CaptureBuffer(captureDevice, bufferDescription);

            bufferPortionSize = buffer.SizeInBytes / bufferPortionCount;
            notifications = new List<NotificationPosition>();
            for (int index = 0; index < bufferPortionCount; index++)
            {
                NotificationPosition item = new NotificationPosition();
                // Each event fires one byte past the start of its portion (1, 1 + portionSize,
                // ...). At that point the portion before it in the circular buffer is complete.
                item.Offset = bufferPortionCount - 1 + (bufferPortionSize * index);
                item.Event = new AutoResetEvent(false);
                notifications.Add(item);
            }
            buffer.SetNotificationPositions(notifications.ToArray());
            waitHandles = new WaitHandle[notifications.Count];
            for (int index = 0; index < notifications.Count; index++)
            {
                waitHandles[index] = notifications[index].Event;
            }

            captureThread = new Thread(CaptureThread);
            // A background thread does not keep the process alive on exit.
            captureThread.IsBackground = true;
            running = true;
            captureThread.Start();
        }

        /// <summary>
        /// Stops the audio capturing process.
        /// </summary>
        public void Stop()
        {
            running = false;
            IsRunning = false;
            if (captureThread != null)
            {
                // The thread leaves its loop only after its current wait returns, and it must
                // finish before the buffer it reads is disposed.
                captureThread.Join(); // wait for end of capture thread
                captureThread = null;
            }

            if (buffer != null)
            {
                buffer.Dispose(); // release capture buffer
                buffer = null;
            }

            if (notifications != null)
            {
                for (int index = 0; index < notifications.Count; index++)
                {
                    notifications[index].Event.Close();
                }
                notifications.Clear();
                notifications = null;
            }
        }

        /// <summary>
        /// Restarts the audio capturing process if it is already running.
        /// Does not change the setup parameters.
        /// </summary>
        public void Restart()
        {
            Stop();
            Start();
        }

        #endregion

        #region Private Members
        /// <summary>
        /// This is volatile so that the capture thread's loop sees the false written by Stop.
        /// </summary>
        private volatile bool running;
        private int bufferSize;
        private CaptureBuffer buffer;
        private CaptureBufferDescription bufferDescription;
        private DirectSoundCapture captureDevice;
        private WaveFormat waveFormat;
        private Thread captureThread;
        private List<NotificationPosition> notifications;
        private int bufferPortionCount;
        private int bufferPortionSize;
        private WaitHandle[] waitHandles;
        private double sampleRate;

        private void CaptureThread()
        {
            // Reading twice a quarter of the portion's bytes covers exactly one portion of 16-bit
            // samples when the portion size is a multiple of 4. For example, 640 bytes gives 160 *
            // 2 = 320 shorts.
            int samplesToRead = bufferPortionSize / 4;
            short[] readSamples = new short[samplesToRead * 2];

            // Looping capture wraps around the buffer, so the notifications keep firing until
            // Stop.
            buffer.Start(true);
            while (running)
            {
                int index = WaitHandle.WaitAny(waitHandles);
                // With two portions, event 0 maps to portion 1 and event 1 to portion 0, so each
                // read takes the portion that has just filled. For example, BufferSize 320 gives
                // 640-byte portions, and event 0 reads from offset 640.
                buffer.Read<short>(readSamples, 0, samplesToRead * 2, bufferPortionSize * Math.Abs((index - 1) % bufferPortionCount));
                // The same array is refilled on every pass, so handlers run on the capture thread
                // and must copy the data if they keep it past the call.
                SampleDataReady(this, new SampleDataEventArgs(readSamples));
            }
            buffer.Stop();
        }
        #endregion

        #region Implementation of IDisposable
        /// <summary>
        /// Releases all resources used by this <see cref="MicCapture"/>.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the unmanaged resources used by this
        /// <see cref="MicCapture"/> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources;
        /// <c>false</c> to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The buffer was created from the device, so capture stops before the device is
                // disposed.
                Stop();
                if (captureDevice != null)
                {
                    captureDevice.Dispose();
                    captureDevice = null;
                }
            }
        }
        #endregion
    }
}
