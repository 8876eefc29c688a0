/*
 * One criterion input record as parsed from four bytes; parsing never sets GroupAlarm.
 */
namespace Calsavex.NIS.Common.CDG
{
    public class CDGConfigCriterionInput
    {
        public CriterionInputMode_TypeDef Mode { get; set; }
        public int Negation { get; set; }
        public int EventType { get; set; }
        public int ElementNr { get; set; }
        public int GroupAlarm { get; set; }
    }
}
