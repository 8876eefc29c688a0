/*
 * Holds one scenario's trigger settings as public fields that XML serialization reads and writes.
 * Both constructors end in Condition(int), which resets nearly every field. That reset overrides
 * the field initializers: every boolean starts false even where its initializer says true, and
 * ScenarioId is 0 when no argument is given. Deserialization goes through the parameterless
 * constructor, so any field absent from the XML keeps these reset values.
 */
using System;
using Quasaren.Common.Enums;

namespace Quasaren.Pos
{
    [Serializable]
    [System.Xml.Serialization.XmlType("Condition")]
    public class Condition
    {
        public string EventsCena;
        public string EventsWartosc;
        public string EventsRabat;
        public int EventsRabatTyp;
        public string EventsKasjer;
        public string EventsNazwaTowaru;
        public string EventsPLU;
        /// <summary>
        /// The constructor overwrites this and the other event booleans with false, so the true
        /// here never survives construction.
        /// </summary>
        public bool EventsZakonczone = true;
        public bool EventsRozpoczecie = true;
        public bool EventsAnulowane = true;
        public bool EventsLogowanie = true;
        public bool EventsWylogowanie = true;
        public bool EventsWplata = true;
        public bool EventsWyplata = true;
        public bool EventsStornowanie = true;
        public bool EventsAnulowanieSprzedazy = true;
        public string EventsWithThisWord;
        public int EventsChoiceParserMethod;
        public string ThermalEventsName = "Jajka";
        public string ThermalEventsPrice;
        public string ThermalEventsValue;
        /// <summary>
        /// Kept as text rather than a number, and both this initializer and the constructor give
        /// "3".
        /// </summary>
        public string ThermalEventsCount = "3";
        public string ThermalEventsCashier;
        public string ThermalEventsCashMachine;
        public string triggerEventRule;
        public bool ThermalEventsStorno;

        public string NumberOkEventsPlateValue = "";
        public string NumberOkEventsCountryValue = "";
        public bool NumberOkEventsAllowedValue = false;        
        public NumberOkDirection NumberOkEventsDirectionValue = NumberOkDirection.ONE_WAY_IN_OUT;
        public NumberOkAccessor NumberOkEventsAccessValue = NumberOkAccessor.CONTROLLER_NEXT_ALLOW;        
        public bool NumberOkEventsEnabledValue = false;
        /// <summary>
        /// The constructor does not reset this field, so this initializer value is the one every
        /// new instance gets.
        /// </summary>
        public NumberOkFrameType NumberOkEventsFrameType = NumberOkFrameType.ALLOW_ACCESS;

        public int ThermalEventsOperationType = 1;

        public int ScenarioId;

        public Quasaren.Common.Enums.InputOutput.InputOutputState IsOn = Quasaren.Common.Enums.InputOutput.InputOutputState.OFF;
        /// <summary>
        /// The constructor replaces this with one second before construction, so a Condition built
        /// at time t reads t minus one second and is already in the past when first used.
        /// </summary>
        public DateTime lastOnStamp = DateTime.Now;

        /// <summary>
        /// XML serialization needs this constructor. It delegates, so a deserialized or blank
        /// Condition gets the same reset state with ScenarioId 0.
        /// </summary>
        public Condition() : this(0) { }

        public Condition(int ScenId)
        {
            // Text fields start empty rather than null.
            EventsCena = "";
            EventsWartosc = "";
            EventsRabat = "";
            EventsRabatTyp = 0;
            EventsKasjer = "";
            EventsNazwaTowaru = "";
            EventsPLU = "";
            EventsZakonczone = false;
            EventsRozpoczecie = false;
            EventsAnulowane = false;
            EventsLogowanie = false;
            EventsWylogowanie = false;
            EventsWplata = false;
            EventsWyplata = false;
            EventsStornowanie = false;
            EventsAnulowanieSprzedazy = false;
            EventsWithThisWord = "";
            EventsChoiceParserMethod = 0;
            triggerEventRule = "";
            ThermalEventsName = "Jajka";
            ThermalEventsPrice = "";
            ThermalEventsValue = "";
            ThermalEventsCount = "3";
            ThermalEventsCashier = "";
            ThermalEventsCashMachine = "";
            ThermalEventsStorno = false;
            ThermalEventsOperationType = 1;
            NumberOkEventsPlateValue = "";
            NumberOkEventsCountryValue = "";
            NumberOkEventsAllowedValue = false;
            NumberOkEventsAccessValue = NumberOkAccessor.CONTROLLER_NEXT_ALLOW;
            NumberOkEventsDirectionValue = NumberOkDirection.ONE_WAY_IN_OUT;
            NumberOkEventsEnabledValue = false;
            ScenarioId = ScenId;
            IsOn = Quasaren.Common.Enums.InputOutput.InputOutputState.OFF;
            lastOnStamp = DateTime.Now.AddSeconds(-1);
        }
        
    }
}
