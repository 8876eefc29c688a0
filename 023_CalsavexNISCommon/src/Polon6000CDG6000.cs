/*
 * Polon6000CDG6000 turns a parsed XML line element into input and output objects for the
 * application model, and lists the fault codes the device can report. The generator walks the
 * element's input list and then its output list, building one PolonInput6000CDG6000 or
 * PolonOutput6000CDG6000 per entry. An input name is built from the device name, or from a matched
 * zone's name when Mode is "3". The translated word for input, the number, an alarm label for
 * numbers up to 3 and the entry's description follow it. Zones are matched by number from the
 * caller's list, and a matched zone's Id is passed to the input. Translated words come from
 * dictionary.Instance, so the generated names depend on the active language.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Translation;
using Torlaren.Integrations.Polon.Common;
using Torlaren.Integrations.Polon.P6000;

namespace Calsavex.NIS.Common
{

    /// <summary>
    /// Adds only the IO generator and the fault list to Polon6000LinearElement; all other state and
    /// behaviour come from the base class.
    /// </summary>
    [Serializable]
    public class Polon6000CDG6000 : Polon6000LinearElement
    {

        /// <summary>
        /// XmlSerializer, which the XmlIgnore attributes below belong to, needs a public
        /// parameterless constructor; this one leaves every value at the base defaults.
        /// </summary>
        public Polon6000CDG6000()
        {
        }

        /// <summary>
        /// Both parameterised constructors pass their arguments straight to the base and add no
        /// state of their own: the first takes Modbus configuration, the second an XML line
        /// element.
        /// </summary>
        public Polon6000CDG6000(long parentId, BasePolonParameters param, Config6000ElemModbus config6000ElemModbus) : base(parentId, param, config6000ElemModbus)
        {
        }

        public Polon6000CDG6000(long parentId, XmlPolonLineElement param) : base(parentId, param)
        {
        }

        /// <summary>
        /// Returns the translated "Alarm" word plus the input number for inputs up to 3, and an
        /// empty string above that, which callers treat as no label. With an English dictionary,
        /// input 2 gives "Alarm 2" and input 4 gives "". Negative numbers also get a label because
        /// only the upper bound is checked.
        /// </summary>
        private string SetInputFuncDescription(int inpNb)
        {
            string funcDescription = "";
            if (inpNb <= 3)
                funcDescription = dictionary.Instance["Alarm"] + " " + inpNb;
            return funcDescription;
        }

        /// <summary>
        /// The element must not be null, but a null input or output list just skips that half.
        /// Names and numbers are read from the polon6000CDGObject argument, not from this instance.
        /// </summary>
        public AppObject[] GenerateIOWithZones(List<AppObject> zones, Polon6000CDG6000 polon6000CDGObject, XmlPolonLineElement element)
        {
            List<AppObject> obs = new List<AppObject>();

            if (element.LineElementInputs != null)
            {
                for (int i = 0; i < element.LineElementInputs.Count; i++)
                {
                    string name = "";
                    // Input 0 never joins a zone: it always gets a device-based name and no zone
                    // Id, even if ZoneNumber is set. Because 0 is not above 3, it also gets the
                    // label "Alarm 0".
                    if (element.LineElementInputs[i].InputNumber == 0)
                    {
                        name = polon6000CDGObject.Name + "/" + dictionary.Instance["Input"] + " " + element.LineElementInputs[i].InputNumber;

                        string funcDescription = SetInputFuncDescription(element.LineElementInputs[i].InputNumber);
                        if (!string.IsNullOrEmpty(funcDescription))
                            name += " " + funcDescription;
                        if (!string.IsNullOrEmpty(element.LineElementInputs[i].Description))
                            name += " " + element.LineElementInputs[i].Description;

                        obs.Add(new PolonInput6000CDG6000(
                            name,
                            polon6000CDGObject.Nb,
                            polon6000CDGObject.Id,
                            polon6000CDGObject.LoopNb,
                            PolonIOType.POLON_PHYSICAL_INPUT_ALARM,
                            element.LineElementInputs[i]));
                    }
                    else
                    {
                        if (zones != null)
                        {
                            // Picks the first Polon6000Zone in the caller's list whose Nb equals
                            // the input's ZoneNumber. Other object types in the list are ignored,
                            // and if two zones share a number only the first counts.
                            // FirstOrDefault runs the query at once, so the lambda sees the
                            // current i.
                            AppObject zone = zones.Cast<AppObject>().Where(ao => ao is Polon6000Zone && (ao as Polon6000Zone).Nb == element.LineElementInputs[i].ZoneNumber).FirstOrDefault();
                            if (zone != null)
                            {
                                name = polon6000CDGObject.Name + "/" + dictionary.Instance["Input"] + " " + element.LineElementInputs[i].InputNumber;
                                // Only Mode exactly "3" switches the name to the zone's name; any
                                // other Mode, including null, keeps the device name. For example,
                                // zone "Hall" and input 2 give "Hall/Input 2 Alarm 2", and the
                                // zone Id is passed in both cases.
                                if (element.LineElementInputs[i].Mode == "3")
                                    name = zone.Name + "/" + dictionary.Instance["Input"] + " " + element.LineElementInputs[i].InputNumber;

                                string funcDescription = SetInputFuncDescription(element.LineElementInputs[i].InputNumber);
                                if (!string.IsNullOrEmpty(funcDescription))
                                    name += " " + funcDescription;

                                if (!string.IsNullOrEmpty(element.LineElementInputs[i].Description))
                                    name += " " + element.LineElementInputs[i].Description;

                                obs.Add(new PolonInput6000CDG6000(
                                    name,
                                    polon6000CDGObject.Nb,
                                    polon6000CDGObject.Id,
                                    polon6000CDGObject.LoopNb,
                                PolonIOType.POLON_PHYSICAL_INPUT_ALARM,
                                element.LineElementInputs[i], zone.Id));
                            }
                            else
                            {
                                // With no zone of that number the input is still created, with a
                                // device-based name and no zone Id, so an unmatched ZoneNumber
                                // does not drop the input.
                                name = polon6000CDGObject.Name + "/" + dictionary.Instance["Input"] + " " + element.LineElementInputs[i].InputNumber;
                                string funcDescription = SetInputFuncDescription(element.LineElementInputs[i].InputNumber);
                                if (!string.IsNullOrEmpty(funcDescription))
                                    name += " " + funcDescription;

                                if (!string.IsNullOrEmpty(element.LineElementInputs[i].Description))
                                    name += " " + element.LineElementInputs[i].Description;

                                obs.Add(new PolonInput6000CDG6000(
                                    name,
                                    polon6000CDGObject.Nb,
                                    polon6000CDGObject.Id,
                                    polon6000CDGObject.LoopNb,
                PolonIOType.POLON_PHYSICAL_INPUT_ALARM,
                element.LineElementInputs[i]));
                            }
                        }
                        else
                        {
                            // A null zones list is handled the same way as an unmatched zone.
                            name = polon6000CDGObject.Name + "/" + dictionary.Instance["Input"] + " " + element.LineElementInputs[i].InputNumber;
                            string funcDescription = SetInputFuncDescription(element.LineElementInputs[i].InputNumber);
                            if (!string.IsNullOrEmpty(funcDescription))
                                name += " " + funcDescription;
                            if (!string.IsNullOrEmpty(element.LineElementInputs[i].Description))
                                name += " " + element.LineElementInputs[i].Description;

                            obs.Add(new PolonInput6000CDG6000(
                                name,
                                polon6000CDGObject.Nb,
                                polon6000CDGObject.Id,
                                polon6000CDGObject.LoopNb,
                                PolonIOType.POLON_PHYSICAL_INPUT_ALARM,
                                element.LineElementInputs[i]));
                        }
                    }
                }
            }

            // Outputs get no zone and no alarm label, and LogicalOutputNumber is both shown in the
            // name and handed to the output object.
            if (element.LineElementOutputs != null)
            {
                for (int i = 0; i < element.LineElementOutputs.Count; i++)
                {
                    string name = "";
                    // For example, device "CDG 5", output 3 and description "Siren" give "CDG
                    // 5/Output 3 Siren" when the dictionary returns "Output".
                    name = polon6000CDGObject.Name + "/" + dictionary.Instance["Output"] + " " + element.LineElementOutputs[i].LogicalOutputNumber;
                    if (!string.IsNullOrEmpty(element.LineElementOutputs[i].Description))
                        name += " " + element.LineElementOutputs[i].Description;

                    obs.Add(new PolonOutput6000CDG6000(
                        name,
                        polon6000CDGObject.Nb,
                        polon6000CDGObject.Id,
                        polon6000CDGObject.LoopNb,
                        element.LineElementOutputs[i].LogicalOutputNumber,
                        PolonIOType.POLON_PHYSICAL_OUTPUT_ALARM,
                        element.LineElementOutputs[i]));
                }
            }
            // Inputs come before outputs, each in source-list order, and the array is empty when
            // both lists are null.
            return obs.ToArray();
        }

        /// <summary>
        /// XmlIgnore keeps this computed list out of XML serialization, so it comes from code on
        /// every read rather than from saved data.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore, IgnorePropertyOnComparasion]
        public override List<DamageDescription> PossibleFaultDescriptions
        {
            get
            {
                // A new list is built on every read, so a caller that changes it does not affect
                // later callers. Entries are not in code order, so anything that needs ordering
                // must sort by code itself.
                return new List<DamageDescription>(new List<DamageDescription>(new DamageDescription[]{
                                                                new DamageDescription("Device doesn't answer", 0) ,
                                                                new DamageDescription("Fault of power supply",1),
                                                                new DamageDescription("Incorrect configuration",2),
                                                                new DamageDescription("No transmission with uPG",4),
                                                                new DamageDescription("Fault of EEPROM",5),
                                                                new DamageDescription("Fault of insulator",6),
                                                                new DamageDescription("Fault of device",7),
                                                                new DamageDescription("Fault of voltage 230 V",9),
                                                                new DamageDescription("No battery",10),
                                                                new DamageDescription("Exceeded internal resistance of battery",11),
                                                                new DamageDescription("Faulty charging circuit",12),
                                                                new DamageDescription("No power supply 27 V",13),
                                                                new DamageDescription("No fuse 12V output",14),
                                                                new DamageDescription("MDG module system",15),
                                                                new DamageDescription("Elements have been changed",18),
                                                                new DamageDescription("Device doesn't answer",17),
                                                                new DamageDescription("Undeclared elements",16),
                                                                new DamageDescription("Short circuit of line",21),
                                                                new DamageDescription("Short circuit of loop",22),
                                                                new DamageDescription("Bad Line parameters",23),
                                                                new DamageDescription("Ground fault",19),
                                                                new DamageDescription("Break",20) }));
            }
        }
    }
}
