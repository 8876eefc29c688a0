/*
 * Holds the serializable ANPR configuration as one root object with three groups: the
 * communication channel choice, which OCR fields are shown and under which labels, and the values
 * used to highlight recognised plates. The root constructor creates all three groups, so none of
 * them is null after construction. Each class exposes public fields whose defaults are set in
 * field initialisers, and each has an empty public constructor.
 */
using System;

using Quasaren.Common.Interfaces;
using Quasaren.Common.Static;
using Quasaren.Common.Enums;

namespace Quasaren.Pos.PosDevice
{
    [Serializable]
    public class ANPR_Settings : IConfigurationSave
    {
        public ANPR_CommunicationSettings CommunicationSettings;
        public ANPR_OCRSettings OCRSettings;
        public ANPR_OSDHighlightSettings OCRHighlightSettings;

        public ANPR_Settings()
        {
            this.CommunicationSettings = new ANPR_CommunicationSettings();
            this.OCRSettings = new ANPR_OCRSettings();
            this.OCRHighlightSettings = new ANPR_OSDHighlightSettings();
        }
    }

    [Serializable]
    public class ANPR_CommunicationSettings : IConfigurationSave
    {
        /// <summary>
        /// A new array of the nine strings "1" to "9" is built on every get, so a caller that
        /// changes the array does not affect later reads.
        /// </summary>
        public String[] AvailableChannels
        {
            get
            {
                return new String[] { "1" , "2" , "3" , "4" , "5" , "6" , "7" , "8" , "9" };
            }
        }

        public Int32 ChannelNumber = 0;

        private Int32 NumbersOfChannel = 8;

        public ANPR_CommunicationSettings()
        {

        }
    }

    [Serializable]
    public class ANPR_OCRSettings : IConfigurationSave
    {
        /// <summary>
        /// Each OCR field has a label text, which defaults to a StaticTexts entry, and a Selected
        /// flag. By default only plate, access, status and date-and-time are selected.
        /// </summary>
        public String NumberOkPlateText             = StaticTexts.text_plate;
        public Boolean NumberOkPlateSelected        = true;

        public String NumberOkCountryText           = StaticTexts.text_country;
        public Boolean NumberOkCountrySelected      = false;

        public String NumberOkAccessText            = StaticTexts.text_access;
        public Boolean NumberOkAccessSelected       = true;

        public String NumberOkDirectionText         = StaticTexts.text_direction;
        public Boolean NumberOkDirectionSelected    = false;

        public String NumberOkZoneText              = StaticTexts.text_zone;
        public Boolean NumberOkZoneSelected         = false;

        public String NumberOkConfidenceText        = StaticTexts.text_confidence;
        public Boolean NumberOkConfidenceSelected   = false;

        public String NumberOkDescriptionText       = StaticTexts.text_description;
        public Boolean NumberOkDescriptionSelected  = false;

        public String NumberOkStatusText            = StaticTexts.text_status;
        public Boolean NumberOkStatusSelected       = true;

        public String NumberOkDateAndTimeText       = StaticTexts.text_dateAndTime;
        public Boolean NumberOkDateAndTimeSelected  = true;

        public ANPR_OCRSettings()
        {

        }
    }

    [Serializable]
    public class ANPR_OSDHighlightSettings : IConfigurationSave
    {
        /// <summary>
        /// CheckAccess and CheckDirection are true only when the value differs from its default
        /// (EmptyAllow and Both), so freshly built settings check neither.
        /// </summary>
        public Boolean CheckAccess
        {
            get
            {
                return this.NumberOkColorsAccessValue != NumberOkAccessor.EmptyAllow;
            }
        }

        public Boolean CheckDirection
        {
            get
            {
                return this.NumberOkColorsDirectionValue != NumberOkDirection.Both;
            }
        }

        /// <summary>
        /// Plate and country filters start as empty strings, and the allowed and enabled flags
        /// start false.
        /// </summary>
        public String NumberOkColorsPlateValue = "";
        public String NumberOkColorsCountryValue = "";
        public Boolean NumberOkColorsAllowedValue = false;
  
        public NumberOkAccessor NumberOkColorsAccessValue = NumberOkAccessor.EmptyAllow;
        public NumberOkDirection NumberOkColorsDirectionValue = NumberOkDirection.Both;
        public Boolean NumberOkColorsEnabledValue = false;

        public ANPR_OSDHighlightSettings()
        {

        }
    }
}
