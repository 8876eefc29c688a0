/*
 * Builds the application objects for one Polon 6000 line element that has both inputs and outputs,
 * with inputs tied to zones. Each GenerateIOWithZones overload first passes a shared list by ref
 * to the inherited GenerateIWithZones for inputs. It then appends a Sirena-typed
 * PolonOutputEKS_6000 for each output. One overload reads an XML line element; the other pairs
 * configuration lists with Modbus settings by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Translation;
using Torlaren.Integrations.Polon.P6000;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PolonEKS6022 : Polon6000LinearElement
    {
        /// <summary>
        /// Empty constructor for serlization
        /// </summary>
        public PolonEKS6022()
        {
        }

        public PolonEKS6022(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param, Config6000ElemModbus config6000ElemModbus) : base(parentId, param, config6000ElemModbus)
        {
        }

        public PolonEKS6022(long parentId, XmlPolonLineElement param): base(parentId, param) { }

        public AppObject[] GenerateIOWithZones(List<AppObject> zones, PolonEKS6022 polonEKS6022Object, Config6000Elem config6000Elem, List<Config6000ElemModbus> listInputs6000Modbus, List<Config6000ElemModbus> listOutputs6000Modbus)
        {
            List<AppObject> listAO = new List<AppObject>();
            string sName = "";
            // Inputs go to the inherited helper only when the configured input numbers and the
            // Modbus entries both exist and match in count. Otherwise only outputs can appear in
            // the result.
            if (config6000Elem.ListInputs != null && listInputs6000Modbus != null && config6000Elem.ListInputs.Count == listInputs6000Modbus.Count)
            {
                GenerateIWithZones(ref listAO, zones, polonEKS6022Object , false, config6000Elem, listInputs6000Modbus);                
            }
            if (config6000Elem.ListOutputs != null && listOutputs6000Modbus != null && config6000Elem.ListOutputs.Count == listOutputs6000Modbus.Count)
            {
                for (int k = 0; k < listOutputs6000Modbus.Count; k++)
                {
                    // A blank entry in SNameOutputs yields Name/Output n, for example E2/Output 4.
                    // A set entry is used as it stands. The test compares against the empty string
                    // only.
                    if (config6000Elem.SNameOutputs[k] == "")
                    {
                        sName = polonEKS6022Object.Name + "/" + Translation.dictionary.Instance["Output"] + " " + config6000Elem.ListOutputs[k].ToString();
                    }
                    else
                    {
                        sName = config6000Elem.SNameOutputs[k];
                    }
                    listAO.Add(new PolonOutputEKS_6000(sName,
                        polonEKS6022Object.Nb, polonEKS6022Object.Id, polonEKS6022Object.LoopNb, config6000Elem.ListOutputs[k], PolonIOType.Sirena, listOutputs6000Modbus[k]));
                }
            }
            return listAO.ToArray();
        }

        public AppObject[] GenerateIOWithZones(List<AppObject> zones,PolonEKS6022 polonEKS6022Object, XmlPolonLineElement element)
        {
            string sName = "";
            List<AppObject> listAO = new List<AppObject>();
            if (element.LineElementInputs != null)
            {
                // listAO is passed by ref, so whatever the helper places in it stays ahead of the
                // outputs appended below.
                GenerateIWithZones(ref listAO, zones, polonEKS6022Object, false, element);                
            }
            if (element.LineElementOutputs != null)
            {
                for (int k = 0; k < element.LineElementOutputs.Count; k++)
                {
                    sName = polonEKS6022Object.Name + "/" + Translation.dictionary.Instance["Output"] + " " + ((XmlPolonOutput)element.LineElementOutputs[k]).LogicalOutputNumber.ToString();
                    // A present description is appended after a space rather than replacing the
                    // generated name. For example, E2/Output 1 with description Door becomes
                    // E2/Output 1 Door.
                    if (!string.IsNullOrEmpty(((XmlPolonOutput)element.LineElementOutputs[k]).Description))
                    {
                        sName += " " + ((XmlPolonOutput)element.LineElementOutputs[k]).Description;
                    }
                    listAO.Add(new PolonOutputEKS_6000(sName, polonEKS6022Object.Nb, polonEKS6022Object.Id, polonEKS6022Object.LoopNb, PolonIOType.Sirena, (XmlPolonOutput)element.LineElementOutputs[k]));
                }
            }
            return listAO.ToArray();
        }
    }
}
