/*
 * Builds analog input application objects for one Polon 6000 line element and can link each input
 * to a Polon6000Zone found in the supplied zone list. Both GenerateIOWithZones overloads follow
 * the same decision path. Input number 0 gets a plain object with no zone. A non-zero input looks
 * up its zone by number and, if one is found, carries that zone's Id; otherwise it falls back to
 * an unlinked object. The XML overload reads number, zone, mode and description from each input;
 * the configuration overload pairs lists by index with Modbus settings. No outputs are created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Translation;
using Torlaren.Integrations.Polon.P6000;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PolonEWK4001_6000 : Polon6000LinearElement
    {
        /// <summary>
        /// Empty constructor for serlization
        /// </summary>
        public PolonEWK4001_6000()
        {
        }

        public PolonEWK4001_6000(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param, Config6000ElemModbus config6000ElemModbus) : base(parentId, param, config6000ElemModbus)
        {
        }

        public PolonEWK4001_6000(long parentId, XmlPolonLineElement param) : base(parentId, param) { }

        public AppObject[] GenerateIOWithZones(List<AppObject> zones, PolonEWK4001_6000 polonEWK4001_6000Object, XmlPolonLineElement element)
        {
            string sName = "";
            List<AppObject> listAO = new List<AppObject>();
            if (element.LineElementInputs != null)
            {
                for (int k = 0; k < element.LineElementInputs.Count; k++)
                {
                    // In this method, input number 0 is never matched to a zone, and its name
                    // omits any description. For element E3 it is named E3/Input 0.
                    if (((XmlPolonInput)element.LineElementInputs[k]).InputNumber == 0)
                    {
                        listAO.Add(new PolonInputEWK_6000(string.Concat(new string[] { polonEWK4001_6000Object.Name, "/", Translation.dictionary.Instance["Input"], " ", ((XmlPolonInput)element.LineElementInputs[k]).InputNumber.ToString() }), polonEWK4001_6000Object.Nb, polonEWK4001_6000Object.Id, polonEWK4001_6000Object.LoopNb, PolonIOType.Analog, (XmlPolonInput)element.LineElementInputs[k]));
                    }
                    else
                    {
                        if (zones != null)
                        {
                            // The first zone whose Nb equals the input's ZoneNumber wins. Objects
                            // in the list that are not Polon6000Zone are skipped, and with no
                            // match ao stays null.
                            AppObject ao = zones.Cast<AppObject>().Where(o => o is Polon6000Zone && (o as Polon6000Zone).Nb == ((XmlPolonInput)element.LineElementInputs[k]).ZoneNumber).FirstOrDefault();
                            if (ao != null)
                            {
                                sName = polonEWK4001_6000Object.Name + "/" + Translation.dictionary.Instance["Input"] + " " + ((XmlPolonInput)element.LineElementInputs[k]).InputNumber.ToString();
                                // In mode "3" the zone's name replaces the element's name as the
                                // prefix. For zone Z5 and input 2 this gives Z5/Input 2, before
                                // any description is added.
                                if (((XmlPolonInput)element.LineElementInputs[k]).Mode == "3")
                                {
                                    sName = ao.Name + "/" + Translation.dictionary.Instance["Input"] + " " + ((XmlPolonInput)element.LineElementInputs[k]).InputNumber.ToString();
                                }
                                if (!string.IsNullOrEmpty(((XmlPolonInput)element.LineElementInputs[k]).Description))
                                {
                                    sName += " " + ((XmlPolonInput)element.LineElementInputs[k]).Description;
                                }
                                // The zone Id passed last is what links this input to its zone.
                                // The unmatched branches build the object without it.
                                listAO.Add(new PolonInputEWK_6000(sName, polonEWK4001_6000Object.Nb, polonEWK4001_6000Object.Id, polonEWK4001_6000Object.LoopNb, PolonIOType.Analog, (XmlPolonInput)element.LineElementInputs[k], ao.Id));
                            }
                            else
                            {
                                // No matching zone: the name follows the element-prefixed pattern,
                                // and the object is built without a zone Id.
                                sName = polonEWK4001_6000Object.Name + "/" + Translation.dictionary.Instance["Input"] + " " + ((XmlPolonInput)element.LineElementInputs[k]).InputNumber.ToString();
                                if (!string.IsNullOrEmpty(((XmlPolonInput)element.LineElementInputs[k]).Description))
                                {
                                    sName += " " + ((XmlPolonInput)element.LineElementInputs[k]).Description;
                                }
                                listAO.Add(new PolonInputEWK_6000(sName, polonEWK4001_6000Object.Nb, polonEWK4001_6000Object.Id, polonEWK4001_6000Object.LoopNb, PolonIOType.Analog, (XmlPolonInput)element.LineElementInputs[k]));
                            }
                        }
                        else
                        {
                            // A null zone list is handled like a failed lookup, so each non-zero
                            // input still yields an object.
                            sName = polonEWK4001_6000Object.Name + "/" + Translation.dictionary.Instance["Input"] + " " + ((XmlPolonInput)element.LineElementInputs[k]).InputNumber.ToString();
                            if (!string.IsNullOrEmpty(((XmlPolonInput)element.LineElementInputs[k]).Description))
                            {
                                sName += " " + ((XmlPolonInput)element.LineElementInputs[k]).Description;
                            }
                            listAO.Add(new PolonInputEWK_6000(sName, polonEWK4001_6000Object.Nb, polonEWK4001_6000Object.Id, polonEWK4001_6000Object.LoopNb, PolonIOType.Analog, (XmlPolonInput)element.LineElementInputs[k]));
                        }
                    }
                }
            }
            return listAO.ToArray();
        }

        public AppObject[] GenerateIOWithZones(List<AppObject> zones, PolonEWK4001_6000 polonEWK4001_6000Object, Config6000Elem config6000Elem, List<Config6000ElemModbus> listInputs6000Modbus)
        {
            List<AppObject> listAO = new List<AppObject>();
            // Inputs are created only when ListInputs and the Modbus list both exist with equal
            // counts. ListInputsInZone is read with the same k, so it must be at least as long as
            // ListInputs.
            if (config6000Elem.ListInputs != null && listInputs6000Modbus != null && config6000Elem.ListInputs.Count == listInputs6000Modbus.Count)
            {
                for (int k = 0; k < config6000Elem.ListInputs.Count; k++)
                {
                    if (config6000Elem.ListInputs[k] == 0)
                    {
                        // Input 0 is given zone number 0 and no zone Id, whatever ListInputsInZone
                        // holds for it.
                        listAO.Add(new PolonInputEWK_6000(polonEWK4001_6000Object.Name + "/" + Translation.dictionary.Instance["Input"] + " " + config6000Elem.ListInputs[k].ToString(),
                            polonEWK4001_6000Object.Nb, polonEWK4001_6000Object.Id, polonEWK4001_6000Object.LoopNb, config6000Elem.ListInputs[k], 0,
                            PolonIOType.Analog, listInputs6000Modbus[k]));
                    }
                    else
                    {
                        if (zones != null)
                        {
                            // The zone is chosen by ListInputsInZone[k], not by the input number.
                            // So input 1 configured in zone 7 is matched against a zone whose Nb
                            // is 7.
                            AppObject ao = zones.Cast<AppObject>().Where(o => o is Polon6000Zone && (o as Polon6000Zone).Nb == config6000Elem.ListInputsInZone[k]).FirstOrDefault();
                            if (ao != null)
                            {
                                // Unlike the XML overload, the zone name is appended after a dash
                                // instead of replacing the prefix, for example E3/Input 1 - Z7.
                                // The configured zone number and the zone Id are both passed on.
                                listAO.Add(new PolonInputEWK_6000(polonEWK4001_6000Object.Name + "/" + Translation.dictionary.Instance["Input"] + " " + config6000Elem.ListInputs[k].ToString() + " - " + ao.Name,
                                 polonEWK4001_6000Object.Nb, polonEWK4001_6000Object.Id, polonEWK4001_6000Object.LoopNb, config6000Elem.ListInputs[k], config6000Elem.ListInputsInZone[k], PolonIOType.Analog, listInputs6000Modbus[k], ao.Id));
                            }
                            else
                            {
                                // With no matching zone, the zone number is passed as 0, even if
                                // ListInputsInZone[k] held a value.
                                listAO.Add(new PolonInputEWK_6000(polonEWK4001_6000Object.Name + "/" + Translation.dictionary.Instance["Input"] + " " + config6000Elem.ListInputs[k].ToString(),
                                    polonEWK4001_6000Object.Nb, polonEWK4001_6000Object.Id, polonEWK4001_6000Object.LoopNb, config6000Elem.ListInputs[k], 0, PolonIOType.Analog, listInputs6000Modbus[k]));
                            }
                        }
                        else
                        {
                            listAO.Add(new PolonInputEWK_6000(polonEWK4001_6000Object.Name + "/" + Translation.dictionary.Instance["Input"] + " " + config6000Elem.ListInputs[k].ToString(),
                                    polonEWK4001_6000Object.Nb, polonEWK4001_6000Object.Id, polonEWK4001_6000Object.LoopNb, config6000Elem.ListInputs[k], 0, PolonIOType.Analog, listInputs6000Modbus[k]));
                        }
                    }
                }
            }
            return listAO.ToArray();
        }
    }
}
