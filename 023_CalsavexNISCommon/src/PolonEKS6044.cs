/*
 * Creates zone-aware input objects and Sirena-typed output objects for one Polon 6000 line
 * element. Both GenerateIOWithZones overloads fill a single list in the same order: first the
 * inherited GenerateIWithZones adds inputs through a ref parameter, then one PolonOutputEKS_6000
 * is appended for each output. The XML overload names outputs from their logical number and
 * description. The configuration overload pairs output numbers with Modbus entries by index and
 * can take names from SNameOutputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Translation;
using Torlaren.Integrations.Polon.P6000;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PolonEKS6044 : Polon6000LinearElement
    {
        /// <summary>
        /// Empty constructor for serlization
        /// </summary>
        public PolonEKS6044()
        {
        }

        public PolonEKS6044(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param, Config6000ElemModbus config6000ElemModbus) : base(parentId, param,config6000ElemModbus)
        {
        }

        public PolonEKS6044(long parentId, XmlPolonLineElement param): base(parentId, param) { }

        public AppObject[] GenerateIOWithZones(List<AppObject> zones, PolonEKS6044 polonEKS6044Object, XmlPolonLineElement element)
        {
            string sName = "";
            List<AppObject> listAO = new List<AppObject>();
            // A null input list only skips input generation; outputs below are still built from
            // their own list.
            if (element.LineElementInputs != null)
            {
                GenerateIWithZones(ref listAO, zones, polonEKS6044Object, false, element);                
            }
            if (element.LineElementOutputs != null)
            {
                for (int k = 0; k < element.LineElementOutputs.Count; k++)
                {
                    // Output 3 of element E4 with description Stairs is named E4/Output 3 Stairs.
                    // Without a description the name ends at the number.
                    sName = polonEKS6044Object.Name + "/" + Translation.dictionary.Instance["Output"] + " " + ((XmlPolonOutput)element.LineElementOutputs[k]).LogicalOutputNumber.ToString();
                    if (!string.IsNullOrEmpty(((XmlPolonOutput)element.LineElementOutputs[k]).Description))
                    {
                        sName += " " + ((XmlPolonOutput)element.LineElementOutputs[k]).Description;
                    }
                    listAO.Add(new PolonOutputEKS_6000(sName, polonEKS6044Object.Nb, polonEKS6044Object.Id , polonEKS6044Object.LoopNb, PolonIOType.Sirena, (XmlPolonOutput)element.LineElementOutputs[k]));
                }
            }
            return listAO.ToArray();
        }

        public AppObject[] GenerateIOWithZones(List<AppObject> zones,PolonEKS6044 polonEKS6044Object, Config6000Elem config6000Elem, List<Config6000ElemModbus> listInputs6000Modbus, List<Config6000ElemModbus> listOutputs6000Modbus)
        {
            string sName = "";
            List<AppObject> listAO = new List<AppObject>();
            // Input and Modbus lists must both be present and equally long, or the inherited
            // helper is skipped and the array holds outputs only.
            if (config6000Elem.ListInputs != null && listInputs6000Modbus != null && config6000Elem.ListInputs.Count == listInputs6000Modbus.Count)
            {
                GenerateIWithZones(ref listAO, zones, polonEKS6044Object, false, config6000Elem, listInputs6000Modbus);                
            }
            if (config6000Elem.ListOutputs != null && listOutputs6000Modbus != null && config6000Elem.ListOutputs.Count == listOutputs6000Modbus.Count)
            {
                for (int k = 0; k < listOutputs6000Modbus.Count; k++)
                {
                    // When SNameOutputs[k] is empty, the name is composed from the element name
                    // and ListOutputs[k]. Otherwise the stored name is used unchanged.
                    // SNameOutputs must cover every output index.
                    if (config6000Elem.SNameOutputs[k] == "")
                    {
                        sName = polonEKS6044Object.Name + "/" + Translation.dictionary.Instance["Output"] + " " + config6000Elem.ListOutputs[k].ToString();
                    }
                    else
                    {
                        sName = config6000Elem.SNameOutputs[k];
                    }
                    listAO.Add(new PolonOutputEKS_6000(sName,
                        polonEKS6044Object.Nb, polonEKS6044Object.Id, polonEKS6044Object.LoopNb, config6000Elem.ListOutputs[k], PolonIOType.Sirena, listOutputs6000Modbus[k]));
                }
            }
            return listAO.ToArray();
        }
    }
}
