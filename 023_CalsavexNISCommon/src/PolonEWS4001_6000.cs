/*
 * Describes the PolonEWS4001_6000 element and builds its output objects. PossibleStates and
 * PossibleLogTypes start from the base class lists and remove entries this element does not use.
 * The two GenerateIO overloads create only PolonOutputEWS_6000 objects tagged Output6000, from
 * either an XML line element or a Config6000Elem with one Config6000ElemModbus per output. No
 * inputs are made here.
 */
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Класс блока расширения Polon.
    /// </summary>
    [System.Serializable]
    public class PolonEWS4001_6000 : Polon6000LinearElement
    {
        /// <summary>
        /// The constructors forward to Polon6000LinearElement unchanged.
        /// </summary>
        public PolonEWS4001_6000() { }
        public PolonEWS4001_6000(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param, Config6000ElemModbus config6000ElemModbus) : base(parentId, param, config6000ElemModbus) { }
        public PolonEWS4001_6000(long parentId, Torlaren.Integrations.Polon.P6000.XmlPolonLineElement param) : base(parentId, param) { }

        /// <summary>
        /// Возможные состояния.
        /// </summary>
        [IgnorePropertyOnComparasion]
        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> states = new List<State>();
                // The base states are copied into a new list, so the removal below only affects
                // this copy.
                states.AddRange(base.PossibleStates);
                // List.Remove drops only the first State.alarm and does nothing if the base list
                // has none.
                states.Remove(State.alarm);
                return states;
            }
        }

        /// <summary>
        /// Возможные типы событий, которые может генерировать объект.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<Logs.Enum.LogType> PossibleLogTypes
        {
            get
            {
                List<Logs.Enum.LogType> types = new List<Logs.Enum.LogType>();
                // Copied first so the two removals below leave the base sequence untouched.
                types.AddRange(base.PossibleLogTypes);
                // Each Remove drops one occurrence of that log type and does nothing if the type
                // is absent from the base list.
                types.Remove(Logs.Enum.LogType.POLON6000_BlokRasshireniyaOtvetCommandyNeVypolnen);
                types.Remove(Logs.Enum.LogType.polon_bre_autoconfigurationState_waiting);
                return types;
            }
        }

        /// <summary>
        /// Создает входы-выходы объекта.
        /// </summary>
        public AppObject[] GenerateIO(PolonEWS4001_6000 polonEWS4001_6000Object,
                                      Torlaren.Integrations.Polon.P6000.XmlPolonLineElement element)
        {
            string name = "";

            // Список выходов
            System.Collections.Generic.List<AppObject> lAppObjects = new System.Collections.Generic.List<AppObject>();
            // Only outputs are read; any LineElementInputs are ignored. A null outputs list yields
            // an empty array.
            if (element.LineElementOutputs!= null)
            {
                for (int counter = 0; counter < element.LineElementOutputs.Count; counter++)
                {
                    // Output naming: element "W1", LogicalOutputNumber 2, Description "Siren"
                    // gives "W1/Output 2 Siren".
                    name = polonEWS4001_6000Object.Name + "/" + Translation.dictionary.Instance["Output"] + " " + (element.LineElementOutputs[counter] as Torlaren.Integrations.Polon.P6000.XmlPolonOutput).LogicalOutputNumber.ToString();
                    if (!string.IsNullOrEmpty((element.LineElementOutputs[counter] as Torlaren.Integrations.Polon.P6000.XmlPolonOutput).Description))
                        name += " " + (element.LineElementOutputs[counter] as Torlaren.Integrations.Polon.P6000.XmlPolonOutput).Description;
                    // Each output becomes a PolonOutputEWS_6000 that carries the element's Nb, Id
                    // and LoopNb.
                    lAppObjects.Add(new PolonOutputEWS_6000(name,
                        polonEWS4001_6000Object.Nb, polonEWS4001_6000Object.Id, polonEWS4001_6000Object.LoopNb,
                        PolonIOType.Output6000,
                        (Torlaren.Integrations.Polon.P6000.XmlPolonOutput)element.LineElementOutputs[counter]));
                }
            }

            return lAppObjects.ToArray();
        }

        /// <summary>
        /// Создает входы-выходы объекта.
        /// </summary>
        public AppObject[] GenerateIO(PolonEWS4001_6000 polonEWS4001_6000Object,
                                                Config6000Elem config6000Elem,
                                                List<Config6000ElemModbus> listOutputs6000Modbus)
        {
            string name = "";

            // Список выходов
            System.Collections.Generic.List<AppObject> lAppObjects = new System.Collections.Generic.List<AppObject>();
            // Outputs are built only when ListOutputs and listOutputs6000Modbus both exist and
            // have equal counts; otherwise the result is empty and no error is raised.
            if (config6000Elem.ListOutputs != null && listOutputs6000Modbus != null && listOutputs6000Modbus.Count == config6000Elem.ListOutputs.Count)
            {
                for (int counter = 0; counter < listOutputs6000Modbus.Count; counter++)
                {
                    // SNameOutputs is read at the same index and must be at least as long as the
                    // Modbus list. An empty entry gives the generated "{element}/Output N" name,
                    // and any other entry replaces it.
                    if (config6000Elem.SNameOutputs[counter] == "")
                        name = polonEWS4001_6000Object.Name + "/" + Translation.dictionary.Instance["Output"] + " " + config6000Elem.ListOutputs[counter].ToString();
                    else
                        name = config6000Elem.SNameOutputs[counter];
                    lAppObjects.Add(new PolonOutputEWS_6000(name,
                        polonEWS4001_6000Object.Nb, polonEWS4001_6000Object.Id, polonEWS4001_6000Object.LoopNb,
                        config6000Elem.ListOutputs[counter], 
                        PolonIOType.Output6000,
                        listOutputs6000Modbus[counter]));
                }
            }

            // The array holds one output object per Modbus entry, in list order.
            return lAppObjects.ToArray();
        }
    }
}
