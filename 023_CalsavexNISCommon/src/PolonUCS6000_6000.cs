/*
 * PolonUCS6000_6000 maps a device's numbered inputs and outputs to named sub-modules and builds
 * one input or output object per mapped entry. The entries come either from an XML line element or
 * from paired Modbus configuration lists. Input 0 belongs to the device itself, input 1 maps to
 * "MGS" and any other input n to "MGL n-1". Logical outputs 1–8 map to single-output MGL modules,
 * 9–16 to the two outputs of four MPW modules, and 17–18 to the two MPD outputs; any other output
 * number creates nothing. Inputs whose zone number matches a Polon6000Zone in the caller's list
 * get that zone's Id.
 */
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using Translation;
using Torlaren.Integrations.Polon.Common;
using Torlaren.Integrations.Polon.P6000;

namespace Calsavex.NIS.Common
{

    [Serializable]
    public class PolonUCS6000_6000 : Polon6000LinearElement
    {

        public PolonUCS6000_6000()
        {
        }

        /// <summary>
        /// Both parameterised constructors hand their arguments to the base unchanged and add no
        /// state.
        /// </summary>
        public PolonUCS6000_6000(long parentId, BasePolonParameters param, Config6000ElemModbus config6000ElemModbus) : base(parentId, param, config6000ElemModbus)
        {
        }

        public PolonUCS6000_6000(long parentId, XmlPolonLineElement param) : base(parentId, param)
        {
        }

        /// <summary>
        /// Inputs are emitted first and outputs second, each in list order, and a null list skips
        /// that half. additionalName and outputBool carry over between iterations, but every path
        /// that reads them sets them earlier in the same iteration.
        /// </summary>
        public AppObject[] GenerateIOWithZones(List<AppObject> zones, PolonUCS6000_6000 polonUCS6000_6000Object, XmlPolonLineElement element)
        {
            string additionalName = "";
            byte outputBool = 0;
            List<AppObject> obs = new List<AppObject>();

            if (element.LineElementInputs != null)
            {
                for (int i = 0; i < element.LineElementInputs.Count; i++)
                {
                    string name = "";
                    // Input 0 gets a device-based name, no sub-module part and no zone, and
                    // continue skips the zone lookup.
                    if (element.LineElementInputs[i].InputNumber == 0)
                    {

                        name = polonUCS6000_6000Object.Name + "/" + dictionary.Instance["Input"] + " " + element.LineElementInputs[i].InputNumber;

                        if (!string.IsNullOrEmpty(element.LineElementInputs[i].Description))
                            name += " " + element.LineElementInputs[i].Description;

                        obs.Add(new PolonInputUCS6000_6000(
                            name,
                            polonUCS6000_6000Object.Nb,
                            polonUCS6000_6000Object.Id,
                            polonUCS6000_6000Object.LoopNb,
                                     PolonIOType.POLON_PHYSICAL_INPUT_ALARM,
                                                 element.LineElementInputs[i]));
                        continue;

                    }
                    else if (element.LineElementInputs[i].InputNumber == 1)
                    {
                        additionalName = "MGS";

                    }
                    else
                    {
                        // For example, input 2 gives "MGL 1" and input 3 gives "MGL 2".
                        additionalName = "MGL " + (element.LineElementInputs[i].InputNumber - 1);
                    }

                    if (zones != null)
                    {
                        // Takes the first Polon6000Zone whose Nb equals ZoneNumber. FirstOrDefault
                        // runs the query at once, so the lambda reads the current i.
                        AppObject zone = zones.Cast<AppObject>().Where(ao => ao is Polon6000Zone && (ao as Polon6000Zone).Nb == element.LineElementInputs[i].ZoneNumber).FirstOrDefault();
                        if (zone != null)
                        {

                            // With a matched zone the name drops the sub-module part and shows the
                            // real input number. Mode "3" swaps the device name for the zone name,
                            // so zone "Hall" and input 3 give "Hall/Input 3".
                            name = polonUCS6000_6000Object.Name + "/" + dictionary.Instance["Input"] + " " + element.LineElementInputs[i].InputNumber;
                            if (element.LineElementInputs[i].Mode == "3")
                                name = zone.Name + "/" + dictionary.Instance["Input"] + " " + element.LineElementInputs[i].InputNumber;
                            if (!string.IsNullOrEmpty(element.LineElementInputs[i].Description))
                                name += " " + element.LineElementInputs[i].Description;

                            obs.Add(new PolonInputUCS6000_6000(
                                name,
                                polonUCS6000_6000Object.Nb,
                                polonUCS6000_6000Object.Id,
                                polonUCS6000_6000Object.LoopNb,
                                                         PolonIOType.POLON_PHYSICAL_INPUT_ALARM,
                                                     element.LineElementInputs[i], zone.Id));
                        }
                        else
                        {
                            // Without a matching zone the name uses the sub-module and a fixed
                            // "Input 1" instead of the input number. Device "UCS 1" and input 3
                            // give "UCS 1/MGL 2/Input 1", and no zone Id is passed.
                            name = polonUCS6000_6000Object.Name + "/" + additionalName + "/" + dictionary.Instance["Input"] + " 1";
                            if (!string.IsNullOrEmpty(element.LineElementInputs[i].Description))
                                name += " " + element.LineElementInputs[i].Description;

                            obs.Add(new PolonInputUCS6000_6000(
                            name,
                            polonUCS6000_6000Object.Nb,
                            polonUCS6000_6000Object.Id,
                            polonUCS6000_6000Object.LoopNb,
                                     PolonIOType.POLON_PHYSICAL_INPUT_ALARM,
                                                     element.LineElementInputs[i]));
                        }
                    }
                    else
                    {
                        // A null zones list is named and built exactly like an unmatched zone.
                        name = polonUCS6000_6000Object.Name + "/" + additionalName + "/" + dictionary.Instance["Input"] + " 1";
                        if (!string.IsNullOrEmpty(element.LineElementInputs[i].Description))
                            name += " " + element.LineElementInputs[i].Description;

                        obs.Add(new PolonInputUCS6000_6000(
                        name,
                        polonUCS6000_6000Object.Nb,
                        polonUCS6000_6000Object.Id,
                        polonUCS6000_6000Object.LoopNb,
                                     PolonIOType.POLON_PHYSICAL_INPUT_ALARM,
                                                 element.LineElementInputs[i]));
                    }



                }
            }
            if (element.LineElementOutputs != null)
            {
                for (int i = 0; i < element.LineElementOutputs.Count; i++)
                {
                    string name = "";
                    // Reset for each output so that an unmapped number leaves it empty and is
                    // skipped by the check below.
                    additionalName = "";

                    if (element.LineElementOutputs[i].LogicalOutputNumber >= 1 && element.LineElementOutputs[i].LogicalOutputNumber <= 8)
                    {
                        // Outputs 1–8 each sit alone on their own MGL module, so the module's
                        // output number is 1.
                        additionalName = "MGL " + element.LineElementOutputs[i].LogicalOutputNumber;
                        outputBool = 1;
                    }
                    else if (element.LineElementOutputs[i].LogicalOutputNumber >= 9 && element.LineElementOutputs[i].LogicalOutputNumber <= 16)
                    {
                        // Numbers 9–16 fall on MPW modules with two outputs each: odd offsets are
                        // output 1 and even offsets output 2. Number 11 has offset 3, which is
                        // odd, so it becomes MPW (3+1)/2 = 2, output 1. Number 16 has offset 8,
                        // which is even, so it becomes MPW 4, output 2.
                        int outputNum = element.LineElementOutputs[i].LogicalOutputNumber - 8;
                        if (outputNum % 2 == 0)
                        {
                            outputBool = 2;
                            outputNum /= 2;
                        }
                        else
                        {
                            outputBool = 1;
                            outputNum = (outputNum + 1) / 2;
                        }
                        additionalName = "MPW " + outputNum;

                    }
                    else if (element.LineElementOutputs[i].LogicalOutputNumber >= 17 && element.LineElementOutputs[i].LogicalOutputNumber <= 18)
                    {
                        additionalName = "MPD";
                        // 17 is odd and becomes output 1, and 18 becomes output 2, both on the
                        // single MPD.
                        outputBool = (byte)(element.LineElementOutputs[i].LogicalOutputNumber % 2 == 1 ? 1 : 2);
                    }

                    // Numbers outside 1–18, such as 0 or 19, create no object. outputBool, the
                    // output number within the module, goes into the name and to the constructor
                    // in place of the logical number.
                    if (additionalName != "")
                    {
                        name = polonUCS6000_6000Object.Name + "/" + additionalName + "/" + dictionary.Instance["Output"] + " " + outputBool;
                        if (!string.IsNullOrEmpty(element.LineElementOutputs[i].Description))
                            name += " " + element.LineElementOutputs[i].Description;

                        obs.Add(new PolonOutputUCS6000_6000(
                            name,
                            polonUCS6000_6000Object.Nb,
                            polonUCS6000_6000Object.Id,
                            polonUCS6000_6000Object.LoopNb,
                                                     outputBool,
                                                         PolonIOType.POLON_PHYSICAL_OUTPUT_ALARM,
                                               element.LineElementOutputs[i]));
                    }
                }
            }
            return obs.ToArray();
        }
        /// <summary>
        /// Applies the same mapping to Modbus configuration: config6000Elem gives the numbers, and
        /// each Modbus list supplies the entry at the same index. Unlike the XML overload, names
        /// here carry no description.
        /// </summary>
        public AppObject[] GenerateIOWithZones(List<AppObject> zones, PolonUCS6000_6000 polonUCS6000_6000Object, Config6000Elem config6000Elem, List<Config6000ElemModbus> listInputs6000Modbus, List<Config6000ElemModbus> listOutputs6000Modbus)
        {
            string additionalName = "";
            byte outputBool = 0;
            List<AppObject> obs = new List<AppObject>();

            // Inputs are built only when both lists exist and have equal counts; otherwise the
            // whole input half is skipped without error. ListInputsInZone is read with the same
            // index, so it must be at least as long as ListInputs.
            if (config6000Elem.ListInputs != null && listInputs6000Modbus != null && config6000Elem.ListInputs.Count == listInputs6000Modbus.Count)
            {
                for (int i = 0; i < listInputs6000Modbus.Count; i++)
                {
                    if (config6000Elem.ListInputs[i] == 0)
                    {
                        // Input 0 is passed with its own number and zone number 0, and its name
                        // gets no sub-module part.
                        obs.Add(new PolonInputUCS6000_6000(
                            polonUCS6000_6000Object.Name + "/" + dictionary.Instance["Input"] + " " + config6000Elem.ListInputs[i].ToString(),
                            polonUCS6000_6000Object.Nb,
                            polonUCS6000_6000Object.Id,
                            polonUCS6000_6000Object.LoopNb,
                            config6000Elem.ListInputs[i],
                            0,
                            PolonIOType.POLON_PHYSICAL_INPUT_ALARM,
                            listInputs6000Modbus[i]));
                        continue;

                    }
                    else if (config6000Elem.ListInputs[i] == 1)
                    {
                        additionalName = "MGS";

                    }
                    else
                    {
                        additionalName = "MGL " + (config6000Elem.ListInputs[i] - 1);
                    }
                    if (zones != null)
                    {
                        // The zone is matched by ListInputsInZone at the same index, not by
                        // anything in the Modbus entry.
                        AppObject zone = zones.Cast<AppObject>().Where(ao => ao is Polon6000Zone && (ao as Polon6000Zone).Nb == config6000Elem.ListInputsInZone[i]).FirstOrDefault();
                        // Unlike the XML overload, a matched zone keeps the sub-module part, has
                        // no Mode check and appends the zone name, as in "UCS 1/MGL 2/Input 1 -
                        // Hall". The input number passed is 1, together with the zone number and
                        // Id.
                        if (zone != null)
                            obs.Add(new PolonInputUCS6000_6000(
                                polonUCS6000_6000Object.Name + "/" + additionalName + "/" + dictionary.Instance["Input"] + " 1" + " - " + zone.Name,
                                polonUCS6000_6000Object.Nb,
                                polonUCS6000_6000Object.Id,
                                polonUCS6000_6000Object.LoopNb,
                                1,
                                config6000Elem.ListInputsInZone[i],
                                PolonIOType.POLON_PHYSICAL_INPUT_ALARM,
                            listInputs6000Modbus[i], zone.Id));
                        else
                            obs.Add(new PolonInputUCS6000_6000(
                                polonUCS6000_6000Object.Name + "/" + additionalName + "/" + dictionary.Instance["Input"] + " 1",
                                polonUCS6000_6000Object.Nb,
                                polonUCS6000_6000Object.Id,
                                polonUCS6000_6000Object.LoopNb,
                                1,
                                0,
                                PolonIOType.POLON_PHYSICAL_INPUT_ALARM,
                                listInputs6000Modbus[i]));
                    }
                    else
                    {
                        // A null zones list gives the same object as an unmatched zone: input
                        // number 1, zone number 0 and no zone Id.
                        obs.Add(new PolonInputUCS6000_6000(
                        polonUCS6000_6000Object.Name + "/" + additionalName + "/" + dictionary.Instance["Input"] + " 1",
                        polonUCS6000_6000Object.Nb,
                        polonUCS6000_6000Object.Id,
                        polonUCS6000_6000Object.LoopNb,
                        1,
                        0,
                        PolonIOType.POLON_PHYSICAL_INPUT_ALARM,
                        listInputs6000Modbus[i]));
                    }



                }
            }
            // Outputs use the same equal-count guard as inputs and the same 1–18 mapping, and
            // unmapped numbers are skipped.
            if (config6000Elem.ListOutputs != null && listOutputs6000Modbus != null && config6000Elem.ListOutputs.Count == listOutputs6000Modbus.Count)
            {
                for (int i = 0; i < listOutputs6000Modbus.Count; i++)
                {
                    additionalName = "";
                    if (config6000Elem.ListOutputs[i] >= 1 && config6000Elem.ListOutputs[i] <= 8)
                    {
                        additionalName = "MGL " + config6000Elem.ListOutputs[i];
                        outputBool = 1;
                    }
                    else if (config6000Elem.ListOutputs[i] >= 9 && config6000Elem.ListOutputs[i] <= 16)
                    {
                        int outputNum = config6000Elem.ListOutputs[i] - 8;
                        if (outputNum % 2 == 0)
                        {
                            outputBool = 2;
                            outputNum /= 2;
                        }
                        else
                        {
                            outputBool = 1;
                            outputNum = (outputNum + 1) / 2;
                        }
                        additionalName = "MPW " + outputNum;
                    }
                    else if (config6000Elem.ListOutputs[i] >= 17 && config6000Elem.ListOutputs[i] <= 18)
                    {
                        additionalName = "MPD";
                        outputBool = (byte)(config6000Elem.ListOutputs[i] % 2 == 1 ? 1 : 2);
                    }
                    if (additionalName != "")
                        obs.Add(new PolonOutputUCS6000_6000(
                            polonUCS6000_6000Object.Name + "/" + additionalName + "/" + dictionary.Instance["Output"] + " " + outputBool,
                            polonUCS6000_6000Object.Nb,
                            polonUCS6000_6000Object.Id,
                            polonUCS6000_6000Object.LoopNb,
                            outputBool,
                            PolonIOType.POLON_PHYSICAL_OUTPUT_ALARM,
                        listOutputs6000Modbus[i]));
                }
            }

            return obs.ToArray();
        }

        /// <summary>
        /// Lists seven codes, fewer than Polon6000CDG6000 reports, and builds a new list on every
        /// read.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore, IgnorePropertyOnComparasion]
        public override List<DamageDescription> PossibleFaultDescriptions
        {
            get
            {
                return new List<DamageDescription>(new List<DamageDescription>(new DamageDescription[]{
                                                                new DamageDescription("Device doesn't answer", 0) ,
                                                                new DamageDescription("Fault of power supply",1),
                                                                new DamageDescription("Incorrect configuration",2),
                                                                new DamageDescription("No transmission with uPG",4),
                                                                new DamageDescription("Fault of EEPROM",5),
                                                                new DamageDescription("Fault of insulator",6),
                                                                new DamageDescription("Fault of device",7)}));
            }
        }
    }
}
