/*
 * Holds process-wide playback settings in static members: start and stop times that read
 * DateTime.MinValue until assigned, and a camera list that is null until set.
 */
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;
using System;
using System.Collections.Generic;

namespace Quasaren.Common
{
    public class PlaybackVariables
    {
        private static DateTime startStamp = DateTime.MinValue;
        public static DateTime StartStamp
        {
            get { return PlaybackVariables.startStamp; }
            set { PlaybackVariables.startStamp = value; }
        }
        private static DateTime stopStamp = DateTime.MinValue;
        public static DateTime StopStamp
        {
            get { return PlaybackVariables.stopStamp; }
            set { PlaybackVariables.stopStamp = value; }
        }

        /// <summary>
        /// No list is created here, so readers must handle null until a caller assigns one.
        /// </summary>
        public static List<ICamera> Cameras { get; set; }
    }
}
