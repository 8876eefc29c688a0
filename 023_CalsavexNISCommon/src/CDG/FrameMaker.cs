/*
 * Builds request objects for outgoing commands, and turns an incoming frame into a typed, decoded
 * response object chosen by its command code. Callers should set the two detector counts before
 * calling MakeResponse, because state and configuration responses copy them in when they are
 * created.
 */
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common.CDG {
    ////обработчик исходящих комманд
    public class FrameMaker {
        private ILogger Log;
        /// <summary>
        /// Copied into both kinds of configuration response as the number of detectors available to
        /// verify.
        /// </summary>
        public byte SuggestedDetectorsCount { get; set; }
        /// <summary>
        /// Copied into state responses and into both kinds of configuration response.
        /// </summary>
        public byte DetectorsCount { get; set; }

        public FrameMaker(ILogger l) => Log = l;

        internal CDGConfigurationRequest SendForConfiguration(bool iscdg = true) { return new CDGConfigurationRequest(iscdg); }

        internal DetectorsVersionRequest SendForRequestDetectorsVersion() { return new DetectorsVersionRequest(); }

        internal SetTimeRequest SendForSetTime(DateTime dt, bool check) { return new SetTimeRequest(dt, check); }

        internal GetDateTimeRequest SendForGetTime() { return new GetDateTimeRequest(); }

        internal StateRequest SendForRequestState() { return new StateRequest(); }

        /// <summary>
        /// The whole frame is passed as an array and arr as the list, both to the response
        /// constructor.
        /// </summary>
        public FrameResponseBase MakeResponse(COMMAND c, List<byte> FullFrame, List<byte> arr) {
            FrameResponseBase FR = null;

            switch (c) {
                case COMMAND.STATE:
                    FR = new StateResponse(FullFrame.ToArray(), arr);
                    ((StateResponse)FR).SensorsQ = DetectorsCount;
                    break;
                case COMMAND.CMD_DETECTORS_VERSION_REQ:
                    FR = new DetectorsVersionResponse(FullFrame.ToArray(), arr);
                    break;

                case COMMAND.CONF_CDG:
                    // CONF_CDG passes true here and CONF_mCDG passes false; the two cases are
                    // otherwise the same.
                    FR = new CDGConfigurationResponse(true, FullFrame.ToArray(), arr);
                    ((CDGConfigurationResponse)FR).AvaliableDetectorsToVerify = SuggestedDetectorsCount;
                    ((CDGConfigurationResponse)FR).DetecorsCountReturnedFromCentral = DetectorsCount;
                    break;

                case COMMAND.CONF_mCDG:
                    FR = new CDGConfigurationResponse(false, FullFrame.ToArray(), arr);
                    ((CDGConfigurationResponse)FR).AvaliableDetectorsToVerify = SuggestedDetectorsCount;
                    ((CDGConfigurationResponse)FR).DetecorsCountReturnedFromCentral = DetectorsCount;
                    break;

                case COMMAND.DATETIME:
                    FR = new TimeResponse(FullFrame.ToArray(), arr);
                    break;
            }
            // DecodeData runs only after the counts are assigned, and any command not listed
            // leaves the response null and undecoded.
            if (FR != null)
                FR.DecodeData();

            return FR;
        }
    }
}
