/*
 * Turns a parsed XML line element for this device into application input and output objects, and
 * lists its fault codes. GenerateIOWithZones goes through the element's inputs first, then its
 * outputs. It names each one from the device name, a translated word and a number, and wraps it in
 * a PolonInput6000SmallCDG6000 or PolonOutput6000SmallCDG6000 that carries the device's Nb, Id and
 * LoopNb. Inputs with a nonzero number are looked up in the supplied zone list, which can attach a
 * zone id and, in mode "3", replace the device name with the zone name. PossibleFaultDescriptions
 * returns the fault texts paired with their codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Translation;
using Torlaren.Integrations.Polon.P6000;
using Torlaren.Integrations.Polon.Common;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Line element whose own addition is I/O generation and a fixed fault table; everything else
    /// comes from Polon6000LinearElement.
    /// </summary>
    [Serializable]
    public class Polon6000SmallCDG : Polon6000LinearElement
    {
        /// <summary>
        /// Public parameterless constructor, which XmlSerializer needs in order to create instances
        /// while deserializing.
        /// </summary>
        public Polon6000SmallCDG() { }
        public Polon6000SmallCDG(long parentId, BasePolonParameters param, Config6000ElemModbus config6000ElemModbus) 
            : base(parentId, param, config6000ElemModbus)
        {
        }

        /// <summary>
        /// Builds the element from a parsed XML line element; the same kind of element is later
        /// passed to GenerateIOWithZones to produce its inputs and outputs.
        /// </summary>
        public Polon6000SmallCDG(long parentId, XmlPolonLineElement param)
            : base(parentId, param)
        { }

        /// <summary>
        /// Returns the translated "Alarm" word plus the number for input numbers up to 3, and an
        /// empty string above that. For example, 2 gives "Alarm 2" (in the dictionary's language)
        /// and 4 gives "", so callers skip appending it. Zero and negative numbers also fall under
        /// the limit, so input 0 gets "Alarm 0".
        /// </summary>
        private string SetInputFuncDescription(int inpNb)
        {
            string description = "";
            if (inpNb <= 3)
            {
                description = dictionary.Instance["Alarm"] + " " + inpNb;
            }
            return description;
        }

        /// <summary>
        /// Returns inputs followed by outputs, each in the order of the element's lists. An input's
        /// name has the form "&lt;prefix&gt;/&lt;Input&gt; &lt;n&gt;[ &lt;alarm text&gt;][
        /// &lt;description&gt;]". For example, device "CDG1", input 2 with description "Door" gives
        /// "CDG1/&lt;Input&gt; 2 &lt;Alarm&gt; 2 Door".
        /// </summary>
        public AppObject[] GenerateIOWithZones(List<AppObject> zones, Polon6000SmallCDG polon6000CDGObject, XmlPolonLineElement element)
        {
            List<AppObject> newObjects = new List<AppObject>();
            // A null input or output list is skipped, so an element with neither yields an empty
            // array rather than failing.
            if (element.LineElementInputs != null)
            {
                for (int i = 0; i < element.LineElementInputs.Count; i++)
                {
                    string inputName = "";
                    // Input 0 is never matched to a zone, even when a zone list is given.
                    if (element.LineElementInputs[i].InputNumber == 0)
                    {
                        inputName = polon6000CDGObject.Name + "/" + dictionary.Instance["Input"] + " " + element.LineElementInputs[i].InputNumber;
                        string funcDescription = SetInputFuncDescription(element.LineElementInputs[i].InputNumber);
                        if (!string.IsNullOrEmpty(funcDescription))
                        {
                            inputName += " " + funcDescription;
                        }
                        if (!string.IsNullOrEmpty(element.LineElementInputs[i].Description))
                        {
                            inputName += " " + element.LineElementInputs[i].Description;
                        }
                        newObjects.Add(new PolonInput6000SmallCDG6000(inputName, polon6000CDGObject.Nb, polon6000CDGObject.Id, polon6000CDGObject.LoopNb, PolonIOType.INPUT, element.LineElementInputs[i]));
                    }
                    else
                    {
                        if (zones != null)
                        {
                            // Takes the first Polon6000Zone whose Nb equals the input's
                            // ZoneNumber; other object types in the list are ignored, and a
                            // missing match gives null.
                            AppObject zone = zones.Cast<AppObject>().Where((ao) => ao is Polon6000Zone && (ao as Polon6000Zone).Nb == element.LineElementInputs[i].ZoneNumber).FirstOrDefault();

                            if (zone != null)
                            {
                                inputName = polon6000CDGObject.Name + "/" + dictionary.Instance["Input"] + " " + element.LineElementInputs[i].InputNumber;
                                // In mode "3" the zone's name replaces the device name as the
                                // prefix; the number and suffixes stay the same.
                                if (element.LineElementInputs[i].Mode == "3")
                                {
                                    inputName = zone.Name + "/" + dictionary.Instance["Input"] + " " + element.LineElementInputs[i].InputNumber;
                                }

                                string funcDescription = SetInputFuncDescription(element.LineElementInputs[i].InputNumber);
                                if (!string.IsNullOrEmpty(funcDescription))
                                {
                                    inputName += " " + funcDescription;
                                }
                                if (!string.IsNullOrEmpty(element.LineElementInputs[i].Description))
                                {
                                    inputName += " " + element.LineElementInputs[i].Description;
                                }

                                // Only this path passes zone.Id; every other input is created
                                // without a zone.
                                newObjects.Add(new PolonInput6000SmallCDG6000(inputName, polon6000CDGObject.Nb, polon6000CDGObject.Id, polon6000CDGObject.LoopNb, PolonIOType.INPUT, element.LineElementInputs[i], zone.Id));
                            }
                            else
                            {
                                // No zone with a matching number: the input is built as if no zone
                                // list had been given.
                                inputName = polon6000CDGObject.Name + "/" + dictionary.Instance["Input"] + " " + element.LineElementInputs[i].InputNumber;
                                string funcDescription = SetInputFuncDescription(element.LineElementInputs[i].InputNumber);
                                if (!string.IsNullOrEmpty(funcDescription))
                                {
                                    inputName += " " + funcDescription;
                                }
                                if (!string.IsNullOrEmpty(element.LineElementInputs[i].Description))
                                {
                                    inputName += " " + element.LineElementInputs[i].Description;
                                }
                                newObjects.Add(new PolonInput6000SmallCDG6000(inputName, polon6000CDGObject.Nb, polon6000CDGObject.Id, polon6000CDGObject.LoopNb, PolonIOType.INPUT, element.LineElementInputs[i]));
                            }
                        }
                        else
                        {
                            // A null zone list is allowed and treats every nonzero input like an
                            // unmatched one.
                            inputName = polon6000CDGObject.Name + "/" + dictionary.Instance["Input"] + " " + element.LineElementInputs[i].InputNumber;
                            string funcDescription = SetInputFuncDescription(element.LineElementInputs[i].InputNumber);
                            if (!string.IsNullOrEmpty(funcDescription))
                            {
                                inputName += " " + funcDescription;
                            }
                            if (!string.IsNullOrEmpty(element.LineElementInputs[i].Description))
                            {
                                inputName += " " + element.LineElementInputs[i].Description;
                            }
                            newObjects.Add(new PolonInput6000SmallCDG6000(inputName, polon6000CDGObject.Nb, polon6000CDGObject.Id, polon6000CDGObject.LoopNb, PolonIOType.INPUT, element.LineElementInputs[i]));
                        }
                    }
                }
            }
            // Outputs are named by LogicalOutputNumber rather than by position, get no alarm text,
            // and are always created with PolonIOType.OUTPUT.
            if (element.LineElementOutputs != null)
            {
                for (int i = 0; i < element.LineElementOutputs.Count; i++)
                {
                    string outputName = "";
                    outputName = polon6000CDGObject.Name + "/" + dictionary.Instance["Output"] + " " + element.LineElementOutputs[i].LogicalOutputNumber;
                    if (!string.IsNullOrEmpty(element.LineElementOutputs[i].Description))
                    {
                        outputName += " " + element.LineElementOutputs[i].Description;
                    }

                    newObjects.Add(new PolonOutput6000SmallCDG6000(outputName, polon6000CDGObject.Nb, polon6000CDGObject.Id, polon6000CDGObject.LoopNb, element.LineElementOutputs[i].LogicalOutputNumber, PolonIOType.OUTPUT, element.LineElementOutputs[i]));
                }
            }
            // Copies the collected objects into a new array, so the caller gets inputs first and
            // outputs after them.
            return newObjects.ToArray();
        }

        /// <summary>
        /// XmlIgnore keeps this computed list out of XML serialization.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<DamageDescription> PossibleFaultDescriptions
        {
            get
            {
                // Builds a new list on every read, so a caller that changes the returned list does
                // not affect later reads. The entries are not sorted by code.
                var l = new List<DamageDescription>(new List<DamageDescription>()
                {
                    new DamageDescription("Device doesn't answer", 0x00),
                    new DamageDescription("Fault of power supply", 0x01),
                    new DamageDescription("Incorrect configuration", 0x02),
                    new DamageDescription("No transmission with uPG", 0x04),
                    new DamageDescription("Fault of EEPROM", 0x05),
                    new DamageDescription("Fault of insulator", 0x06),
                    new DamageDescription("Fault of device", 0x07),
                    new DamageDescription("Fault of voltage 230 V", 0x09),
                    new DamageDescription("No battery", 0x0a),
                    new DamageDescription("Exceeded internal resistance of battery", 0x0b),
                    new DamageDescription("Faulty charging circuit", 0x0c),
                    new DamageDescription("No power supply 27 V", 0x0d),
                    new DamageDescription("No fuse 12V output", 0x0e),
                    new DamageDescription("MDG module system", 0x0f),
                    new DamageDescription("Elements have been changed", 0x12),
                    new DamageDescription("Device doesn't answer", 0x11),
                    new DamageDescription("Undeclared elements", 0x10),
                    new DamageDescription("Short circuit of line", 0x15),
                    new DamageDescription("Short circuit of loop", 0x16),
                    new DamageDescription("Bad Line parameters", 0x17),
                    new DamageDescription("Ground fault", 0x13),
                    new DamageDescription("Break", 0x14),
                });
                return l;
            }
        }
    }
}
