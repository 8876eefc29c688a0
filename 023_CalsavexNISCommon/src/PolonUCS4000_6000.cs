/*
 * Models a Polon 6000 loop element with both inputs and outputs, and ties each input to a zone
 * where one can be found. Each GenerateIOWithZones overload makes one pass over the inputs and
 * then one over the outputs, appending both to a single list. Input number 0 is never linked to a
 * zone. Other inputs look up the first Polon6000Zone in the given list whose Nb matches the
 * input's zone number. When one is found its Id is passed on; otherwise the input is created
 * without a zone. One overload reads an XmlPolonLineElement, the other pairs Config6000Elem lists
 * with Modbus entries by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torlaren.Integrations.Polon.P6000;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PolonUCS4000_6000 : Polon6000LinearElement
    {
        /// <summary>
        /// Keeps an argument-free constructor for XML serialization.
        /// </summary>
        public PolonUCS4000_6000() : base() { }

        public PolonUCS4000_6000(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param,
            Config6000ElemModbus config6000ElemModbus) : base(parentId, param, config6000ElemModbus) { }

        public PolonUCS4000_6000(long parentId, XmlPolonLineElement param) : base(parentId, param) { }

        /// <summary>
        /// Builds all inputs itself instead of calling the inherited GenerateIWithZones, so zone
        /// matching and naming here belong to this type. The returned array holds inputs first,
        /// then outputs.
        /// </summary>
        public AppObject[] GenerateIOWithZones(List<AppObject> zones, PolonUCS4000_6000 polonUCS4000_6000Object, XmlPolonLineElement element)
        {
            List<AppObject> res = new List<AppObject>();
            string name = "";
            if (element.LineElementInputs != null)
                for (int i = 0; i < element.LineElementInputs.Count; i++)
                {
                    // Input 0 is created at once with no zone lookup, even when a zone list is
                    // given.
                    if (((XmlPolonInput)element.LineElementInputs[i]).InputNumber == 0)
                    {
                        name = polonUCS4000_6000Object.Name + "/" + Translation.dictionary.Instance["Input"] + " " + ((XmlPolonInput)element.LineElementInputs[i]).InputNumber;
                        if (!string.IsNullOrEmpty(((XmlPolonInput)element.LineElementInputs[i]).Description))
                            name += " " + ((XmlPolonInput)element.LineElementInputs[i]).Description;
                        res.Add(new PolonInputUCS4000_6000(name, polonUCS4000_6000Object.Nb, polonUCS4000_6000Object.Id, polonUCS4000_6000Object.LoopNb,
                            PolonIOType.Polon6000Input, ((XmlPolonInput)element.LineElementInputs[i])));
                    }
                    else if (zones != null)
                    {
                        // Searches the list in order for the first Polon6000Zone whose Nb equals
                        // this input's ZoneNumber. Other AppObject types are skipped, and no match
                        // yields null.
                        AppObject zone = zones
                        .Cast<AppObject>()
                        .Where(ao => ao is Polon6000Zone && ((Polon6000Zone)ao).Nb == ((XmlPolonInput)element.LineElementInputs[i]).ZoneNumber)
                        .FirstOrDefault();

                        if (zone != null)
                        {
                            name = polonUCS4000_6000Object.Name + "/" + Translation.dictionary.Instance["Input"] + " " + ((XmlPolonInput)element.LineElementInputs[i]).InputNumber;
                            // When Mode is the string "3", the zone's name replaces the element
                            // name as prefix. With element "UCS-1", zone "Hall" and input 2, the
                            // name becomes "Hall/Input 2" instead of "UCS-1/Input 2".
                            if (((XmlPolonInput)element.LineElementInputs[i]).Mode == "3")
                                name = zone.Name + "/" + Translation.dictionary.Instance["Input"] + " " + ((XmlPolonInput)element.LineElementInputs[i]).InputNumber;
                            if (!string.IsNullOrEmpty(((XmlPolonInput)element.LineElementInputs[i]).Description))
                                name += " " + ((XmlPolonInput)element.LineElementInputs[i]).Description;
                            // Only this branch passes zone.Id to the input. The no-match branch
                            // below builds the same "Name/Input N" label but leaves the zone out.
                            res.Add(new PolonInputUCS4000_6000(name, polonUCS4000_6000Object.Nb, polonUCS4000_6000Object.Id, polonUCS4000_6000Object.LoopNb,
                                PolonIOType.Polon6000Input, ((XmlPolonInput)element.LineElementInputs[i]), zone.Id));
                        }
                        else
                        {
                            name = polonUCS4000_6000Object.Name + "/" + Translation.dictionary.Instance["Input"] + " " + ((XmlPolonInput)element.LineElementInputs[i]).InputNumber;
                            if (!string.IsNullOrEmpty(((XmlPolonInput)element.LineElementInputs[i]).Description))
                                name += " " + ((XmlPolonInput)element.LineElementInputs[i]).Description;
                            res.Add(new PolonInputUCS4000_6000(name, polonUCS4000_6000Object.Nb, polonUCS4000_6000Object.Id, polonUCS4000_6000Object.LoopNb,
                                PolonIOType.Polon6000Input, ((XmlPolonInput)element.LineElementInputs[i])));
                        }
                    }
                    else
                    {
                        // Reached when the zone list is null, so every non-zero input is created
                        // without a zone.
                        name = polonUCS4000_6000Object.Name + "/" + Translation.dictionary.Instance["Input"] + " " + ((XmlPolonInput)element.LineElementInputs[i]).InputNumber;
                        if (!string.IsNullOrEmpty(((XmlPolonInput)element.LineElementInputs[i]).Description))
                            name += " " + ((XmlPolonInput)element.LineElementInputs[i]).Description;
                        res.Add(new PolonInputUCS4000_6000(name, polonUCS4000_6000Object.Nb, polonUCS4000_6000Object.Id, polonUCS4000_6000Object.LoopNb,
                            PolonIOType.Polon6000Input, ((XmlPolonInput)element.LineElementInputs[i])));
                    }
                }
            // Outputs never involve zones. Each becomes a PolonOutputUCS4000_6000 named
            // "Name/Output N", plus any description.
            if (element.LineElementOutputs != null)
                for (int i = 0; i < element.LineElementOutputs.Count; i++)
                {
                    name = polonUCS4000_6000Object.Name + "/" + Translation.dictionary.Instance["Output"] + " " + ((XmlPolonOutput)element.LineElementOutputs[i]).LogicalOutputNumber;
                    if (!string.IsNullOrEmpty(((XmlPolonOutput)element.LineElementOutputs[i]).Description))
                        name += " " + ((XmlPolonOutput)element.LineElementOutputs[i]).Description;
                    res.Add(new PolonOutputUCS4000_6000(name, polonUCS4000_6000Object.Nb, polonUCS4000_6000Object.Id, polonUCS4000_6000Object.LoopNb,
                        PolonIOType.Polon6000Output, ((XmlPolonOutput)element.LineElementOutputs[i])));
                }
            return res.ToArray();
        }

        /// <summary>
        /// The input and output halves have separate guards, so outputs are still built when the
        /// input lists are missing or differ in length.
        /// </summary>
        public AppObject[] GenerateIOWithZones(List<AppObject> zones, PolonUCS4000_6000 polonUCS4000_6000Object,
            Config6000Elem config6000Elem, List<Config6000ElemModbus> listInputs6000Modbus,
            List<Config6000ElemModbus> listOutputs6000Modbus)
        {
            List<AppObject> res = new List<AppObject>();
            string name = "";
            // Inputs are processed only when ListInputs and the Modbus list both exist with equal
            // counts. SNameInputs and ListInputsInZone are read at the same index i, so each needs
            // at least as many entries.
            if (config6000Elem.ListInputs != null && listInputs6000Modbus != null && config6000Elem.ListInputs.Count == listInputs6000Modbus.Count)
            {
                for (int i = 0; i < listInputs6000Modbus.Count; i++)
                {
                    // Input number 0 gets zone number 0 in its constructor call, and no zone is
                    // looked up.
                    if (config6000Elem.ListInputs[i] == 0)
                    {
                        if (config6000Elem.SNameInputs[i] == "")
                            name = polonUCS4000_6000Object.Name + "/" + Translation.dictionary.Instance["Input"] + " " + config6000Elem.ListInputs[i];
                        else
                            name = config6000Elem.SNameInputs[i];
                        res.Add(new PolonInputUCS4000_6000(name, polonUCS4000_6000Object.Nb, polonUCS4000_6000Object.Id, polonUCS4000_6000Object.LoopNb,
                            config6000Elem.ListInputs[i], 0, PolonIOType.Polon6000Input, listInputs6000Modbus[i]));
                    }
                    else if (zones != null)
                    {
                        // The zone number for input i comes from ListInputsInZone[i] and is
                        // matched against each Polon6000Zone's Nb; the first match wins.
                        AppObject zone = zones
                        .Cast<AppObject>()
                        .Where(ao => ao is Polon6000Zone && ((Polon6000Zone)ao).Nb == config6000Elem.ListInputsInZone[i])
                        .FirstOrDefault();

                        if (zone != null)
                        {
                            // Unlike the XML overload, the generated name ends with the zone name,
                            // for example "UCS-1/Input 2 - Hall". A non-empty SNameInputs entry
                            // replaces it entirely.
                            if (config6000Elem.SNameInputs[i] == "")
                                name = polonUCS4000_6000Object.Name + "/" + Translation.dictionary.Instance["Input"] + " " + config6000Elem.ListInputs[i] + " - " + zone.Name;
                            else name = config6000Elem.SNameInputs[i];
                            // Both the configured zone number and the found zone's Id reach the
                            // input. The fallback branches pass 0 as the zone number and no Id.
                            res.Add(new PolonInputUCS4000_6000(name, polonUCS4000_6000Object.Nb, polonUCS4000_6000Object.Id, polonUCS4000_6000Object.LoopNb,
                                        config6000Elem.ListInputs[i], config6000Elem.ListInputsInZone[i], PolonIOType.Polon6000Input, listInputs6000Modbus[i], zone.Id));
                        }
                        else
                        {
                            // No zone in the list carries this number, so the input is built
                            // unzoned with a plain "Name/Input N" label.
                            if (config6000Elem.SNameInputs[i] == "")
                                name = polonUCS4000_6000Object.Name + "/" + Translation.dictionary.Instance["Input"] + " " + config6000Elem.ListInputs[i];
                            else
                                name = config6000Elem.SNameInputs[i];
                            res.Add(new PolonInputUCS4000_6000(name, polonUCS4000_6000Object.Nb, polonUCS4000_6000Object.Id, polonUCS4000_6000Object.LoopNb,
                                config6000Elem.ListInputs[i], 0, PolonIOType.Polon6000Input, listInputs6000Modbus[i]));
                        }
                    }
                    else
                    {
                        // With no zone list, the configured zone number is ignored and 0 is passed
                        // instead.
                        if (config6000Elem.SNameInputs[i] == "")
                            name = polonUCS4000_6000Object.Name + "/" + Translation.dictionary.Instance["Input"] + " " + config6000Elem.ListInputs[i];
                        else name = config6000Elem.SNameInputs[i];
                        res.Add(new PolonInputUCS4000_6000(name, polonUCS4000_6000Object.Nb, polonUCS4000_6000Object.Id, polonUCS4000_6000Object.LoopNb,
                                config6000Elem.ListInputs[i], 0, PolonIOType.Polon6000Input, listInputs6000Modbus[i]));
                    }
                }
            }
            // Outputs use the same paired-list guard and naming rule. An empty SNameOutputs entry
            // yields a label such as "UCS-1/Output 3".
            if (config6000Elem.ListOutputs != null && listOutputs6000Modbus != null && config6000Elem.ListOutputs.Count == listOutputs6000Modbus.Count)
            {
                for (int i = 0; i < listOutputs6000Modbus.Count; i++)
                {
                    if (config6000Elem.SNameOutputs[i] == "")
                        name = polonUCS4000_6000Object.Name + "/" + Translation.dictionary.Instance["Output"] + " " + config6000Elem.ListOutputs[i];
                    else
                        name = config6000Elem.SNameOutputs[i];
                    res.Add(new PolonOutputUCS4000_6000(name, polonUCS4000_6000Object.Nb, polonUCS4000_6000Object.Id, polonUCS4000_6000Object.LoopNb,
                        config6000Elem.ListOutputs[i], PolonIOType.Polon6000Output, listOutputs6000Modbus[i]));
                }
            }
                
            return res.ToArray();
        }

        /// <summary>
        /// Replaces the inherited fault table with one text for each code from 0 through 7, without
        /// gaps. The list is rebuilt on every read and is not serialized to XML.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<DamageDescription> PossibleFaultDescriptions
        {
            get
            {
                return new List<DamageDescription>(new List<DamageDescription>(new[]
                {
                    new DamageDescription ("Device doesn't answer", 0),
                    new DamageDescription ("Incorrect configuration", 1),
                    new DamageDescription ("Fault of microprocessor", 2),
                    new DamageDescription ("Fault of power supply", 3),
                    new DamageDescription ("No transmission with uPG", 4),
                    new DamageDescription ("Fault of EEPROM", 5),
                    new DamageDescription ("Fault of insulator", 6),
                    new DamageDescription ("Fault of device", 7)
                }));
            }
        }
    }
}
