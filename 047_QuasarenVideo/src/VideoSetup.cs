/*
 * Keeps one process-wide video configuration, loaded from VideoSetup.xml in the SaveClass
 * configuration directory on first use, or created and saved with defaults when loading returns
 * null. The static constructor then forces MinStreamsToSplitDivision to -1, pushes the decoding
 * threshold and decoder count into the native DsNvDecoder and AVCore libraries, and logs what
 * those libraries report back.
 */
using System.IO;
using System.Runtime.InteropServices;

using Quasaren.Save;

namespace Quasaren.Video
{
    public class VideoSetup
    {
        /// <summary>
        /// Set by the static constructor; DecoderBuffer's constructor reads CalculateStreamTime
        /// from it.
        /// </summary>
        public static VideoSetup CONFIG;

        private static string fileconfig;

        /// <summary>
        /// Native setters and getters; LogDecoderConfig reads back the values the libraries hold.
        /// </summary>
        [DllImport("DsNvDecoder", EntryPoint = "SetMultithreadMPX")]
        public static extern int SetMultithreadMPX(int mpx);
        [DllImport("DsNvDecoder", EntryPoint = "GetMultithreadMPX")]
        public static extern int GetMultithreadMPX();

        [DllImport("AVCore", EntryPoint = "SetMaxMT")]
        public static extern int SetMaxMT(int count);
        [DllImport("AVCore", EntryPoint = "GetMaxMT")]
        public static extern int GetMaxMT();

        static VideoSetup()
        {
            fileconfig = (Path.Combine(SaveClass.ConfigurationDirectory, "VideoSetup.xml"));
            CONFIG = LoadFromFile();
            if (CONFIG == null)
            {
                CONFIG = new VideoSetup();
                CONFIG.SaveToFile();
            }
            // Any value above -1, including the 0 of a freshly created config, is rewritten to -1
            // and saved again.
            if (CONFIG.MinStreamsToSplitDivision > -1)
            {
                CONFIG.MinStreamsToSplitDivision = -1;
                CONFIG.SaveToFile();
            }
            // Native values are set once here; later property changes are not passed to the
            // libraries by these setters.
            SetMultithreadMPX(CONFIG.MultithreadDecodingWxH);
            SetMaxMT(CONFIG.MaxCountMTDecoders);
            LogDecoderConfig();
        }

        public static void LogDecoderConfig()
        {
            System.Diagnostics.Trace.WriteLine("MPX: " + GetMultithreadMPX().ToString());
            System.Diagnostics.Trace.WriteLine("Max multithread decoders: " + GetMaxMT().ToString());
        }

        public int SwitchToPreviewStreamFrom
        {
            // Negative values read as 0; the default is 2.
            get { return previewStreamFrom < 0 ? 0 : previewStreamFrom; }
            set { previewStreamFrom = value; }
        }

        public int MinStreamsToSplitDivision { get; set; }

        public bool SmoothPTZ { get; set; }

        public bool ShowVideoBuffer { get; set; }

        public bool CalculateStreamTime { get; set; }

        int previewStreamFrom = 2;
        int multithreadDecodingWxH = 2073600;   //1920x1080 = 2073600
        int maxCountMTDecoders = 5;

        public int MultithreadDecodingWxH
        {
            // A zero or negative value is replaced by 1920*1080 on read and stored back in the
            // field.
            get { if (multithreadDecodingWxH <= 0) multithreadDecodingWxH = 1920 * 1080; return multithreadDecodingWxH; }
            set { multithreadDecodingWxH = value; }
        }

        public int MaxCountMTDecoders
        {
            get { return maxCountMTDecoders; }
            set { maxCountMTDecoders = value; }
        }

        public int CameraSequenceTime { get; set; }

        /// <summary>
        /// Only CameraSequenceTime gets a non-default start; the other auto properties start at
        /// false or 0.
        /// </summary>
        public VideoSetup()
        {
            CameraSequenceTime = 3000;
        }

        public bool SaveToFile()
        {
            return SaveClass.SaveAsXML(fileconfig, this, false);
        }

        public static VideoSetup LoadFromFile()
        {
            // The static constructor handles a null result by creating and saving a default
            // config.
            return SaveClass.LoadFromXML<VideoSetup>(fileconfig);
        }
    }
}
