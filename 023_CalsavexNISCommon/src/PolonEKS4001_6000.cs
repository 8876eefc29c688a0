/*
 * Builds the input and output objects for one PolonEKS4001_6000 element. The two
 * GenerateIOWithZones overloads read either an XML line element or a Config6000Elem with Modbus
 * lists. Inputs come from the inherited GenerateIWithZones with inputType true, so they are
 * PolonInputEKS4001_6000 objects. Each output becomes a PolonOutputEKS_6000 tagged Output6000. The
 * returned array holds all inputs first and then all outputs.
 */
namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Класс блока расширения Polon.
    /// </summary>
    [System.Serializable]
    public class PolonEKS4001_6000 : Polon6000LinearElement
    {
        /// <summary>
        /// The constructors forward to Polon6000LinearElement unchanged.
        /// </summary>
        public PolonEKS4001_6000() { }
        public PolonEKS4001_6000(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param, Config6000ElemModbus config6000ElemModbus) : base(parentId, param, config6000ElemModbus) { }
        public PolonEKS4001_6000(long parentId, Torlaren.Integrations.Polon.P6000.XmlPolonLineElement param) : base(parentId, param) { }

        /// <summary>
        /// Создает входы-выходы объекта.
        /// </summary>
        public AppObject[] GenerateIOWithZones(System.Collections.Generic.List<AppObject> zones,
                                                PolonEKS4001_6000 polonEKS4001_6000Object, Torlaren.Integrations.Polon.P6000.XmlPolonLineElement element)
        {
            string name = "";

            // Список входов
            System.Collections.Generic.List<AppObject> lAppObjects = new System.Collections.Generic.List<AppObject>();
            // With null inputs no input objects are made, but outputs are still built. Inputs are
            // appended before outputs, which fixes the order of the returned array.
            if (element.LineElementInputs != null)
                GenerateIWithZones(ref lAppObjects, zones, polonEKS4001_6000Object, true, element);

            // Список выходов
            if (element.LineElementOutputs!= null)
            {
                for (int counter = 0; counter < element.LineElementOutputs.Count; counter++)
                {
                    // Example: element "E1", translated word "Output", LogicalOutputNumber 4,
                    // Description "Pump" gives "E1/Output 4 Pump"; with no description it is
                    // "E1/Output 4".
                    name = polonEKS4001_6000Object.Name + "/" + Translation.dictionary.Instance["Output"] + " " + (element.LineElementOutputs[counter] as Torlaren.Integrations.Polon.P6000.XmlPolonOutput).LogicalOutputNumber.ToString();
                    if (!string.IsNullOrEmpty((element.LineElementOutputs[counter] as Torlaren.Integrations.Polon.P6000.XmlPolonOutput).Description))
                        name += " " + (element.LineElementOutputs[counter] as Torlaren.Integrations.Polon.P6000.XmlPolonOutput).Description;
                    lAppObjects.Add(new PolonOutputEKS_6000(name,
                        polonEKS4001_6000Object.Nb, polonEKS4001_6000Object.Id, polonEKS4001_6000Object.LoopNb,
                        PolonIOType.Output6000,
                        (Torlaren.Integrations.Polon.P6000.XmlPolonOutput)element.LineElementOutputs[counter]));
                }
            }

            return lAppObjects.ToArray();
        }

        /// <summary>
        /// Создает входы-выходы объекта.
        /// </summary>
        public AppObject[] GenerateIOWithZones(System.Collections.Generic.List<AppObject> zones,
                                                PolonEKS4001_6000 polonEKS4001_6000Object, Config6000Elem config6000Elem,
                                                System.Collections.Generic.List<Config6000ElemModbus> listInputs6000Modbus,
                                                System.Collections.Generic.List<Config6000ElemModbus> listOutputs6000Modbus)
        {
            string name = "";

            // Список входов
            System.Collections.Generic.List<AppObject> lAppObjects = new System.Collections.Generic.List<AppObject>();
            // Inputs are built only when both lists exist and have equal counts. On a mismatch the
            // inputs are skipped without an error, while the output check below still runs.
            if (config6000Elem.ListInputs != null && listInputs6000Modbus != null && config6000Elem.ListInputs.Count == listInputs6000Modbus.Count)
                GenerateIWithZones(ref lAppObjects, zones, polonEKS4001_6000Object, true, config6000Elem, listInputs6000Modbus);

            // Список выходов
            if (config6000Elem.ListOutputs != null && listOutputs6000Modbus != null && config6000Elem.ListOutputs.Count == listOutputs6000Modbus.Count)
            {
                // The guard makes this bound equal to ListOutputs.Count. SNameOutputs is also read
                // at each index and must be at least as long, or indexing throws.
                for (int counter = 0; counter < listOutputs6000Modbus.Count; counter++)
                {
                    // An empty SNameOutputs entry gives a generated name such as "E1/Output 4";
                    // any other entry, null included, becomes the name as it stands.
                    if (config6000Elem.SNameOutputs[counter] == "")
                        name = polonEKS4001_6000Object.Name + "/" + Translation.dictionary.Instance["Output"] + " " + config6000Elem.ListOutputs[counter].ToString();
                    else
                        name = config6000Elem.SNameOutputs[counter];
                    lAppObjects.Add(new PolonOutputEKS_6000(name,
                        polonEKS4001_6000Object.Nb, polonEKS4001_6000Object.Id, polonEKS4001_6000Object.LoopNb,
                        config6000Elem.ListOutputs[counter],
                        PolonIOType.Output6000,
                        listOutputs6000Modbus[counter]));
                }
            }

            // If both guards fail, the array is empty rather than null.
            return lAppObjects.ToArray();
        }
    }
}
