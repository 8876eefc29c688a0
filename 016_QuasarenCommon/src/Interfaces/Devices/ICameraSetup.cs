/*
 * Describes a settings contract built from six parallel groups: resolution, frame rate,
 * compression type, compression value, bitrate and JPEG quality. Each group has a list of string
 * choices, a current string value and a flag saying whether its field is shown. IsLoadedSettings
 * can be read and written by callers.
 */
using Quasaren.Common.Base;
using Quasaren.Common.Enums;
using Quasaren.Common.Interfaces.Decoder;
using System.Collections.Generic;

namespace Quasaren.Common.Interfaces.Devices
{
    public interface ICameraSetup
    {
        List<string> GetResolutionAndCodecList { get; }
        List<string> GetFPSList { get; }
        List<string> GetCompressionTypeList { get; }
        List<string> GetCompressionValueList { get; }
        List<string> GetBitrateValueList { get; }
        List<string> GetJPEGQualityValueList { get; }

        bool IsLoadedSettings { get; set; }

        string GetCurrentResolution { get; }
        string GetCurrentFPS { get; }
        string GetCurrentCompressionType { get; }
        string GetCurrentCompressionValue { get; }
        string GetCurrentBitrateValue { get; }
        string GetCurrentJPEGQualityValue { get; }

        bool ShowResolutionField { get; }
        bool ShowFpsField { get; }
        bool ShowCompressionTypeField { get; }
        bool ShowCompressionValueField { get; }
        bool ShowBitrateField { get; }
        bool ShowJPEGQualityValueField { get; }

        void UpdateCurrentProfile();
        /// <summary>
        /// Takes the six values as strings, in the same order as the list, current and show groups
        /// above.
        /// </summary>
        bool SetCamera(string resolution, string fps, string compressionType, string compressionValue, string bitrate, string quality);

        /// <summary>
        /// Returns frame-rate choices for one resolution string, as opposed to the unfiltered
        /// GetFPSList.
        /// </summary>
        List<string> GetFpsListByResolution(string reso);
    }
}
