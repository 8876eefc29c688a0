/*
 * Serializable input/output kinds for modules and central points. Values 0 to 15 are set
 * explicitly, the members after them take the next numbers implicitly, and the closing aliases
 * reuse earlier values. A member inserted partway through the implicit run renumbers everything
 * after it, so any value kept as a number would then map to a different name.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public enum PolonIOType
    {
        //NSP4000:
        EKS4001 = 0,
        EWS4001 = 1,
        EWK4001 = 2,
        SAL4001 = 3,
        TSR4001 = 4,
        UCS4000 = 5,

        //NSP6000:
        UCS6000 = 6,
        ControlInput = 7,   // wejście sterujące         control input
        RelayOutput = 8,    // przekaźnikowe wyjście     relay output
        PotentialOutput = 9,    // potencjałowe wyjście      potential output
        SAB6001 = 10,
        SAB6006 = 11, 
        SAB3001 = 12,
        SAB3006 = 13,
        SAW3001 = 14,
        SAW3006 = 15,
        /// <summary>
        /// Implicit numbering starts here at 16 and ends with Neutral at 39. Input (19) and INPUT
        /// (20), and Output (25), OUTPUT (26) and output (27), differ only by case but are distinct
        /// values.
        /// </summary>
        EKS4001_6000,
        EKS_4001_EXT_SENSOR,
        EKS_4001_EXT_OUTPUT,
        Input,
        INPUT,
        Analog,
        Polon6000Input,
        zoneLocalOrUCS,
        POLON_PHYSICAL_INPUT_ALARM,
        Output,
        OUTPUT,
        output,
        Output6000,
        Polon6000Output,
        NO,
        Sirena,
        sirenOrOutput,
        POLON_PHYSICAL_OUTPUT_ALARM,
        POLON_PHYSICAL_OUTPUT_KKP,
        POLON_PHYSICAL_OUTPUT_KKS,
        SAB3006_4000_In,
        UCS7008,
        Input_Output,
        Neutral,
        /// <summary>
        /// The AvaxTech6000 names alias values 12 to 15 and, unlike the aliases below them, carry
        /// no XmlIgnore.
        /// </summary>
        AvaxTech6000SAB3001 = SAB3001,
        AvaxTech6000SAB3006 = SAB3006,
        AvaxTech6000SAW3001 = SAW3001,
        AvaxTech6000SAW3006 = SAW3006,
        /// <summary>
        /// These XmlIgnore-marked names share the values 0 to 4 and 7 to 9 with earlier members.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore] EKS = EKS4001,
        [System.Xml.Serialization.XmlIgnore] EWS = EWS4001,
        [System.Xml.Serialization.XmlIgnore] EWK = EWK4001,
        [System.Xml.Serialization.XmlIgnore] SAL = SAL4001,
        [System.Xml.Serialization.XmlIgnore] _4001 = TSR4001,
        [System.Xml.Serialization.XmlIgnore] RELE_INPUT = ControlInput,
        [System.Xml.Serialization.XmlIgnore] POTENTIAL_RELAY_OUTPUT = RelayOutput,
        [System.Xml.Serialization.XmlIgnore] POTENTIAL_OUTPUT = PotentialOutput,
        [System.Xml.Serialization.XmlIgnore] Control = ControlInput,
        [System.Xml.Serialization.XmlIgnore] Relay = RelayOutput,
        [System.Xml.Serialization.XmlIgnore] Potential = PotentialOutput,
        [System.Xml.Serialization.XmlIgnore] _CENTRAL_MODULE_INPUT_OFFSET = ControlInput,
        [System.Xml.Serialization.XmlIgnore] _P60_CENTRAL_MODULE_OUTPUT_OFFSET0 = RelayOutput,
        [System.Xml.Serialization.XmlIgnore] _P60_CENTRAL_MODULE_OUTPUT_OFFSET1 = PotentialOutput
    }
}
