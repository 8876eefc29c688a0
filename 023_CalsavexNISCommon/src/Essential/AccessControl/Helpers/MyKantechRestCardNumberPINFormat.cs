/*
 * Serializable holders for card-number format settings. MyKantechRestCardNumberPINFormat keeps the
 * main card number format, the facility code and the global format, plus a list of additional card
 * formats, each a MyKantechRestAdditionalCardFormat keyed by its slot ordinal. KantechRestServer
 * loads one instance through Loader, creates and saves a default one when none is found, and looks
 * up an additional format by ordinal to decide whether a decimal card number also gets a hex form.
 */
using Calsavex.NIS.Common.Essential.Integrations.KantechRest.RESTItems.Cards;
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common.Essential.AccessControl.Helpers
{
    [Serializable()]
    public class MyKantechRestCardNumberPINFormat 
    {
        /// <summary>
        /// Parameterless constructor so serializers can create the object; the additional-format
        /// list still starts empty from its initializer.
        /// </summary>
        public MyKantechRestCardNumberPINFormat()
        {

        }

        public MyKantechRestCardNumberPINFormat(string facilityCode, string cardNum, CardsPINFormats enumCardNumberFormat, GlobalCardsFormats enumGlobalFormat)
        {
            StrFacilityCode = facilityCode;
            StrCardNumberFormat = cardNum;
            CardNumberFormat = enumCardNumberFormat;
            GlobalFormat = enumGlobalFormat;
        }

        public string StrFacilityCode { get; set; }

        public string StrCardNumberFormat { get; set; }

        public CardsPINFormats CardNumberFormat { get; set; }

        public GlobalCardsFormats GlobalFormat { get; set; }

        /// <summary>
        /// Created inline, so lookups by AdditionalCardOrdinalNumber on a freshly constructed
        /// object see an empty list and find no format instead of failing on null.
        /// </summary>
        public List<MyKantechRestAdditionalCardFormat> AdditionalCardFormats { get; set; } = new List<MyKantechRestAdditionalCardFormat>();
    }

    [Serializable()]
    public class MyKantechRestAdditionalCardFormat
    {
        public MyKantechRestAdditionalCardFormat(
            string strCardNumberFormat,
            string strFacilityFormat,
            CardsPINFormats cardNumberFormat,
            int additionalcardOrdNum,
            string cardState,
            string reportString)
        {
            StrCardNumberFormat = strCardNumberFormat;
            StrFacilityString = strFacilityFormat;
            CardNumberFormat = cardNumberFormat;
            AdditionalCardOrdinalNumber = additionalcardOrdNum;
            CardState = cardState;
            ReportString = reportString;
        }

        public string ReportString { get; set; }

        public string StrCardNumberFormat { get; set; }

        public string StrFacilityString { get; set; }

        public CardsPINFormats CardNumberFormat { get; set; }

        /// <summary>
        /// Slot ordinal this format applies to. KantechRestServer compares it with the slot being
        /// synced (1 to 5) and reads entry 1 as a fallback number.
        /// </summary>
        public int AdditionalCardOrdinalNumber { get; set; }

        public string CardState { get; set; }

        public string ConversionString { get; set; }
        public bool ConvInHexRec { get; set; }

        public string ConvInHexRecString{ get; set; }
        public int ByteCount { get; set; }
        public int FacilityByteCount { get; set; }
    }
}
