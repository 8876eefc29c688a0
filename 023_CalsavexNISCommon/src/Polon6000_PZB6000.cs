/*
 * Builds application input and output objects for a PZB6000 line element from its parsed XML
 * description. GenerateIOWithZones goes through the element's inputs and then its outputs, names
 * each from the device name, a translated word and its number plus an optional description, and
 * wraps it in a PolonInputPZB6000 or PolonOutputPZB6000 carrying the device's Nb, Id and LoopNb.
 * Inputs with a nonzero number can be tied to a zone from the supplied list. Unlike the other line
 * element types, it adds no alarm text or group labels.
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
    /// Line element whose own addition is I/O generation; everything else comes from
    /// Polon6000LinearElement.
    /// </summary>
    [Serializable]
    public class Polon6000_PZB6000 : Polon6000LinearElement
    {
        /// <summary>
        /// Public parameterless constructor, which XmlSerializer needs in order to create instances
        /// while deserializing.
        /// </summary>
        public Polon6000_PZB6000() { }
        public Polon6000_PZB6000(long parentId, BasePolonParameters param, Config6000ElemModbus config6000ElemModbus) : base(parentId, param, config6000ElemModbus)
        {
        }

        public Polon6000_PZB6000(long parentId, XmlPolonLineElement param)
            : base(parentId, param)
        { }

        /// <summary>
        /// Returns inputs followed by outputs, each in list order. An input's name is
        /// "&lt;prefix&gt;/&lt;Input&gt; &lt;InputNumber&gt;[ &lt;description&gt;]". For example,
        /// device "PZB1", input 5 with description "Valve" gives "PZB1/&lt;Input&gt; 5 Valve". Null
        /// input or output lists are skipped.
        /// </summary>
        public AppObject[] GenerateIOWithZones(List<AppObject> zones, Polon6000_PZB6000 polon6000PZB6000Object, XmlPolonLineElement element)
        {
            int nb_out = 0;
            List<AppObject> newObjects = new List<AppObject>();
            if (element.LineElementInputs != null)
            {
                for (int i = 0; i < element.LineElementInputs.Count; i++)
                {
                    string inputName = "";
                    // Input 0 is never matched to a zone, even when a zone list is given.
                    if (element.LineElementInputs[i].InputNumber == 0)
                    {
                        inputName = polon6000PZB6000Object.Name + "/" + dictionary.Instance["Input"] + " " + element.LineElementInputs[i].InputNumber;

                        if (!string.IsNullOrEmpty(element.LineElementInputs[i].Description))
                        {
                            inputName += " " + element.LineElementInputs[i].Description;
                        }
                        newObjects.Add(new PolonInputPZB6000(inputName, polon6000PZB6000Object.Nb, polon6000PZB6000Object.Id, polon6000PZB6000Object.LoopNb, element.LineElementInputs[i].IOType, element.LineElementInputs[i]));
                    }
                    else
                    {
                        if (zones != null)
                        {
                            // Takes the first Polon6000Zone whose Nb equals the input's
                            // ZoneNumber; other object types in the list are ignored, and no match
                            // gives null.
                            AppObject zone = zones.Cast<AppObject>().Where((ao) => ao is Polon6000Zone && (ao as Polon6000Zone).Nb == element.LineElementInputs[i].ZoneNumber).FirstOrDefault();

                            if (zone != null)
                            {
                                inputName = polon6000PZB6000Object.Name + "/" + dictionary.Instance["Input"] + " " + element.LineElementInputs[i].InputNumber;
                                // In mode "3" the zone's name replaces the device name as the
                                // prefix.
                                if (element.LineElementInputs[i].Mode == "3")
                                {
                                    inputName = zone.Name + "/" + dictionary.Instance["Input"] + " " + element.LineElementInputs[i].InputNumber;
                                }

                                if (!string.IsNullOrEmpty(element.LineElementInputs[i].Description))
                                {
                                    inputName += " " + element.LineElementInputs[i].Description;
                                }

                                newObjects.Add(new PolonInputPZB6000(inputName, polon6000PZB6000Object.Nb, polon6000PZB6000Object.Id, polon6000PZB6000Object.LoopNb, element.LineElementInputs[i].IOType, element.LineElementInputs[i], zone.Id));
                            }
                            else
                            {
                                // No zone with a matching number: the input is built without a
                                // zone id, the same as when no zone list is given.
                                inputName = polon6000PZB6000Object.Name + "/" + dictionary.Instance["Input"] + " " + element.LineElementInputs[i].InputNumber;

                                if (!string.IsNullOrEmpty(element.LineElementInputs[i].Description))
                                {
                                    inputName += " " + element.LineElementInputs[i].Description;
                                }
                                newObjects.Add(new PolonInputPZB6000(inputName, polon6000PZB6000Object.Nb, polon6000PZB6000Object.Id, polon6000PZB6000Object.LoopNb, element.LineElementInputs[i].IOType, element.LineElementInputs[i]));
                            }
                        }
                        else
                        {
                            inputName = polon6000PZB6000Object.Name + "/" + dictionary.Instance["Input"] + " " + element.LineElementInputs[i].InputNumber;

                            if (!string.IsNullOrEmpty(element.LineElementInputs[i].Description))
                            {
                                inputName += " " + element.LineElementInputs[i].Description;
                            }
                            newObjects.Add(new PolonInputPZB6000(inputName, polon6000PZB6000Object.Nb, polon6000PZB6000Object.Id, polon6000PZB6000Object.LoopNb, element.LineElementInputs[i].IOType, element.LineElementInputs[i]));
                        }
                    }
                }
            }
            if (element.LineElementOutputs != null)
            {
                for (int i = 0; i < element.LineElementOutputs.Count; i++)
                {
                    string outputName = "";
                    // Outputs are named by LogicalOutputNumber rather than by their position in
                    // the list.
                    nb_out = element.LineElementOutputs[i].LogicalOutputNumber;
                    outputName = polon6000PZB6000Object.Name + "/" + dictionary.Instance["Output"] + " " + nb_out.ToString();

                    if (!string.IsNullOrEmpty(element.LineElementOutputs[i].Description))
                    {
                        outputName += " " + element.LineElementOutputs[i].Description;
                    }
                    // The IO type is read from the input at the same index as the output; an
                    // output with no input at that position gets the default IO type.
                    newObjects.Add(new PolonOutputPZB6000(outputName, polon6000PZB6000Object.Nb, polon6000PZB6000Object.Id, polon6000PZB6000Object.LoopNb, nb_out, i < element.LineElementInputs?.Count ? element.LineElementInputs[i].IOType : default(PolonIOType), element.LineElementOutputs[i]));
                }
            }
            // Copies the collected objects into a new array with inputs first, then outputs.
            return newObjects.ToArray();
        }
    }
}
