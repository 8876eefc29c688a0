/*
 * Builds application input and output objects for an IGNIS2500 line element from its parsed XML
 * description. GenerateIOWithZones goes through the inputs and then the outputs, and wraps each in
 * a PolonInputIGNIS2500_6000 or PolonOutputIGNIS2500_6000 carrying the device's Nb, Id and LoopNb.
 * For inputs that are XmlPolonIgnisElementInput, SetInputNbOnIgnisInput first turns the raw input
 * number into a number counted within its group, and SetNameOnIgnisInput then appends a group
 * label to the name. Inputs with a nonzero number can be tied to a zone from the supplied list, as
 * in the other line element types. The IO type of each input comes from the XML element itself.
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
    /// Line element whose own addition is I/O generation with IGNIS-specific numbering and naming
    /// of inputs.
    /// </summary>
    [Serializable]
    public class Polon6000_IGNIS2500 : Polon6000LinearElement
    {
        /// <summary>
        /// Public parameterless constructor, which XmlSerializer needs in order to create instances
        /// while deserializing.
        /// </summary>
        public Polon6000_IGNIS2500() { }
        public Polon6000_IGNIS2500(long parentId, BasePolonParameters param, Config6000ElemModbus config6000ElemModbus) : base(parentId, param, config6000ElemModbus)
        {
        }

        public Polon6000_IGNIS2500(long parentId, XmlPolonLineElement param)
            : base(parentId, param)
        { }

        /// <summary>
        /// Called for each output that is an XmlPolonIgnisElementOutput; GetFuncDescription is only
        /// reached for function outputs.
        /// </summary>
        private void SetNameOnIgnisOutput(ref string name, XmlPolonIgnisElementOutput ignisOut)
        {
            if (ignisOut.IsFuncOutput)
            {
                ignisOut.GetFuncDescription();
            }
        }

        /// <summary>
        /// Sets inpNb to the input's number within its group, checking function inputs first, then
        /// MSG inputs, then extended-module inputs. MSG inputs 15..30 map to 1..16 and 31..46 map
        /// to 1..16, so 33 gives 3. An MSG number outside both ranges returns without writing, so
        /// inpNb keeps whatever value it held before.
        /// </summary>
        private void SetInputNbOnIgnisInput(ref int inpNb, XmlPolonIgnisElementInput ignisInp)
        {
            if (ignisInp.IsFuncInput)
            {
                inpNb = ignisInp.InputNumber;
                return;
            }
            if (ignisInp.IsMSGInput)
            {
                if (ignisInp.InputNumber >= 15 && ignisInp.InputNumber <= 30)
                {
                    inpNb = ignisInp.InputNumber - 14;
                }
                else if (ignisInp.InputNumber >= 31 && ignisInp.InputNumber < 47)
                {
                    inpNb = ignisInp.InputNumber - 30;
                }
                return;
            }
            // Extended-module inputs up to 52 subtract 46, so 47..52 give 1..6; higher numbers
            // subtract 52, so 53 gives 1.
            if (ignisInp.IsExtendModuleInput)
            {
                if (ignisInp.InputNumber <= 52)
                {
                    inpNb = ignisInp.InputNumber - 46;

                }
                else
                {
                    inpNb = ignisInp.InputNumber - 52;

                }
                return;
            }
            // Any input that is none of the three kinds keeps its raw number.
            inpNb = ignisInp.InputNumber;
        }

        /// <summary>
        /// Appends a group label for MSG and extended-module inputs; function inputs and plain
        /// inputs keep the name unchanged. The ranges match those in SetInputNbOnIgnisInput, so the
        /// label says which group the renumbered input belongs to.
        /// </summary>
        private void SetNameOnIgnisInput(ref string inputName, XmlPolonIgnisElementInput ignisInp)
        {
            if (!ignisInp.IsFuncInput)
            {
                if (ignisInp.IsMSGInput)
                {
                    // The group index is 1 for inputs 15..30, 2 for 31..46, and stays 0 for any
                    // other MSG number. For example, input 33 gets the label " MSG-25 2", and
                    // after renumbering its full name ends "3 MSG-25 2".
                    int m = 0;
                    if (ignisInp.InputNumber >= 15 && ignisInp.InputNumber <= 30)
                    {
                        m = 1;
                    }
                    else if (ignisInp.InputNumber >= 31 && ignisInp.InputNumber < 47)
                    {
                        m = 2;
                    }
                    inputName += " MSG-25 " + m.ToString();

                }
                else
                {
                    if (ignisInp.IsExtendModuleInput)
                    {
                        int m = 0;
                        if (ignisInp.InputNumber <= 52)
                        {
                            m = 1;
                        }
                        else
                        {
                            m = 2;
                        }
                        // The extended-module label is added only when the module name is
                        // non-empty; otherwise the name ends at the renumbered input.
                        if (!string.IsNullOrEmpty(ignisInp.IgnisExtendModule))
                        {
                            inputName += " " + ignisInp.IgnisExtendModule + " " + m.ToString();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns inputs followed by outputs. An input's name is "&lt;prefix&gt;/&lt;Input&gt;
        /// &lt;inpNb&gt;[ &lt;group label&gt;][ &lt;description&gt;]", and the object's InpNb is
        /// set to the same renumbered value that appears in the name.
        /// </summary>
        public AppObject[] GenerateIOWithZones(List<AppObject> zones, Polon6000_IGNIS2500 polon6000Ignis2500Object, XmlPolonLineElement element)
        {
            int nb_out = 0;
            // inpNb is declared once for the whole loop and is only written for Ignis inputs. An
            // input that is not an XmlPolonIgnisElementInput therefore gets no number in its name,
            // but its InpNb is set to the value left over from the previous input, or 0 for the
            // first one.
            int inpNb = 0;
            List<AppObject> newObjects = new List<AppObject>();
            if (element.LineElementInputs != null)
            {
                for (int i = 0; i < element.LineElementInputs.Count; i++)
                {
                    string inputName = "";
                    // Input 0 is never matched to a zone, even when a zone list is given.
                    if (element.LineElementInputs[i].InputNumber == 0)
                    {
                        inputName = polon6000Ignis2500Object.Name + "/" + dictionary.Instance["Input"] + " ";
                        // The input list can hold plain input types; only
                        // XmlPolonIgnisElementInput entries get renumbered and labelled.
                        XmlPolonIgnisElementInput ignisInp = element.LineElementInputs[i] as XmlPolonIgnisElementInput;
                        if (ignisInp != null)
                        {
                            SetInputNbOnIgnisInput(ref inpNb, ignisInp);
                            inputName += inpNb.ToString();
                            SetNameOnIgnisInput(ref inputName, ignisInp);

                        }
                        if (!string.IsNullOrEmpty(element.LineElementInputs[i].Description))
                        {
                            inputName += " " + element.LineElementInputs[i].Description;
                        }
                        PolonInputIGNIS2500_6000 ignisObj = new PolonInputIGNIS2500_6000(inputName, polon6000Ignis2500Object.Nb, polon6000Ignis2500Object.Id, polon6000Ignis2500Object.LoopNb, element.LineElementInputs[i].IOType, element.LineElementInputs[i]);
                        ignisObj.InpNb = inpNb;
                        newObjects.Add(ignisObj);
                    }
                    else
                    {
                        // A null zone list, or a zone number with no match, leads to an input
                        // without a zone id; only a match passes zone.Id.
                        if (zones != null)
                        {
                            // Takes the first Polon6000Zone whose Nb equals the input's
                            // ZoneNumber; other object types in the list are ignored.
                            AppObject zone = zones.Cast<AppObject>().Where((ao) => ao is Polon6000Zone && (ao as Polon6000Zone).Nb == element.LineElementInputs[i].ZoneNumber).FirstOrDefault();

                            if (zone != null)
                            {
                                inputName = polon6000Ignis2500Object.Name + "/" + dictionary.Instance["Input"] + " ";
                                // In mode "3" the zone's name replaces the device name as the
                                // prefix; the renumbering and labels still apply.
                                if (element.LineElementInputs[i].Mode == "3")
                                {
                                    inputName = zone.Name + "/" + dictionary.Instance["Input"] + " ";
                                }
                                XmlPolonIgnisElementInput ignisInp = element.LineElementInputs[i] as XmlPolonIgnisElementInput;
                                if (ignisInp != null)
                                {
                                    SetInputNbOnIgnisInput(ref inpNb, ignisInp);
                                    inputName += inpNb.ToString();

                                    SetNameOnIgnisInput(ref inputName, ignisInp);
                                }
                                if (!string.IsNullOrEmpty(element.LineElementInputs[i].Description))
                                {
                                    inputName += " " + element.LineElementInputs[i].Description;
                                }
                                PolonInputIGNIS2500_6000 ignisObj = new PolonInputIGNIS2500_6000(inputName, polon6000Ignis2500Object.Nb, polon6000Ignis2500Object.Id, polon6000Ignis2500Object.LoopNb, element.LineElementInputs[i].IOType, element.LineElementInputs[i], zone.Id);
                                ignisObj.InpNb = inpNb;
                                newObjects.Add(ignisObj);
                            }
                            else
                            {
                                inputName = polon6000Ignis2500Object.Name + "/" + dictionary.Instance["Input"] + " ";
                                XmlPolonIgnisElementInput ignisInp = element.LineElementInputs[i] as XmlPolonIgnisElementInput;
                                if (ignisInp != null)
                                {
                                    SetInputNbOnIgnisInput(ref inpNb, ignisInp);
                                    inputName += inpNb.ToString();
                                    SetNameOnIgnisInput(ref inputName, ignisInp);
                                }
                                if (!string.IsNullOrEmpty(element.LineElementInputs[i].Description))
                                {
                                    inputName += " " + element.LineElementInputs[i].Description;
                                }
                                PolonInputIGNIS2500_6000 ignisObj = new PolonInputIGNIS2500_6000(inputName, polon6000Ignis2500Object.Nb, polon6000Ignis2500Object.Id, polon6000Ignis2500Object.LoopNb, element.LineElementInputs[i].IOType, element.LineElementInputs[i]);
                                ignisObj.InpNb = inpNb;
                                newObjects.Add(ignisObj);
                            }
                        }
                        else
                        {
                            inputName = polon6000Ignis2500Object.Name + "/" + dictionary.Instance["Input"] + " ";
                            XmlPolonIgnisElementInput ignisInp = element.LineElementInputs[i] as XmlPolonIgnisElementInput;
                            if (ignisInp != null)
                            {
                                SetInputNbOnIgnisInput(ref inpNb, ignisInp);
                                inputName += inpNb.ToString();
                                SetNameOnIgnisInput(ref inputName, ignisInp);
                            }
                            if (!string.IsNullOrEmpty(element.LineElementInputs[i].Description))
                            {
                                inputName += " " + element.LineElementInputs[i].Description;
                            }
                            PolonInputIGNIS2500_6000 ignisObj = new PolonInputIGNIS2500_6000(inputName, polon6000Ignis2500Object.Nb, polon6000Ignis2500Object.Id, polon6000Ignis2500Object.LoopNb, element.LineElementInputs[i].IOType, element.LineElementInputs[i]);
                            ignisObj.InpNb = inpNb;
                            newObjects.Add(ignisObj);
                        }
                    }
                }
            }
            // Outputs are named by LogicalOutputNumber rather than by position.
            if (element.LineElementOutputs != null)
            {
                for (int i = 0; i < element.LineElementOutputs.Count; i++)
                {
                    string outputName = "";
                    nb_out = element.LineElementOutputs[i].LogicalOutputNumber;
                    outputName = polon6000Ignis2500Object.Name + "/" + dictionary.Instance["Output"] + " " + nb_out.ToString();
                    // Outputs that are not XmlPolonIgnisElementOutput skip the Ignis name step and
                    // only get the optional description.
                    XmlPolonIgnisElementOutput ignisOut = element.LineElementOutputs[i] as XmlPolonIgnisElementOutput;
                    if (ignisOut != null)
                    {
                        SetNameOnIgnisOutput(ref outputName, ignisOut);
                    }
                    if (!string.IsNullOrEmpty(element.LineElementOutputs[i].Description))
                    {
                        outputName += " " + element.LineElementOutputs[i].Description;
                    }
                    // The IO type is taken from the input at the same index; an output with no
                    // input at its position gets the default IO type.
                    newObjects.Add(new PolonOutputIGNIS2500_6000(outputName, polon6000Ignis2500Object.Nb, polon6000Ignis2500Object.Id, polon6000Ignis2500Object.LoopNb, nb_out, i < element.LineElementInputs?.Count ? element.LineElementInputs[i].IOType : default(PolonIOType), element.LineElementOutputs[i]));
                }
            }
            // Copies the collected objects into a new array with inputs first, then outputs.
            return newObjects.ToArray();
        }
    }
}
