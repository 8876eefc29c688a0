/*
 * Converts stream-supervisor operation types to and from display texts held in StaticTexts. It
 * also lists those texts in the order Lost, AllRecover so they can be offered as choices and
 * mapped back.
 */
using System.Collections.Generic;
using Quasaren.Common.Static;

namespace Quasaren.Common.Enums.InputOutput
{
    public static class OperationTypeTranslator
    {
        static string text_NotTranslated = "{-Not translated-}";
        public static string GetString_StreamSupervisorOperationType(StreamSupervisorOperationType enumToTranslate)
        {
            // Any value other than Lost and AllRecover yields the placeholder text_NotTranslated.
            string output = text_NotTranslated;
            switch (enumToTranslate)
            {
                case StreamSupervisorOperationType.Lost:
                    output = StaticTexts.text_lost;
                    break;
                case StreamSupervisorOperationType.AllRecover:
                    output = StaticTexts.text_allRecovered;
                    break;
                default:
                    break;
            }
            return output;
        }
        public static string[] GetStrings_StreamSupervisor_OperationTypes()
        {
            List<string> list_out = new List<string>();
            list_out.Add(StaticTexts.text_lost);
            list_out.Add(StaticTexts.text_allRecovered);
            return list_out.ToArray();
        }
        public static StreamSupervisorOperationType Get_StreamSupervisor_OperationTypell(string stringToEnum)
        {
            // Texts are compared exactly. Any text matching neither entry, including null or the
            // placeholder, maps to AllRecover.
            if (stringToEnum == StaticTexts.text_lost)
                return StreamSupervisorOperationType.Lost;
            else if (stringToEnum == StaticTexts.text_allRecovered)
                return StreamSupervisorOperationType.AllRecover;
            else
                return StreamSupervisorOperationType.AllRecover;
        }
    }
}
