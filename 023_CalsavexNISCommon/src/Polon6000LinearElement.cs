/*
 * Builds input objects for one Polon 6000 line element from its input definitions and appends them
 * to a list the caller owns. The two GenerateIWithZones overloads read the inputs either from an
 * XML line element or from a Config6000Elem whose lists run in parallel with one
 * Config6000ElemModbus per input. In both, inputType picks the class created:
 * PolonInputEKS4001_6000 when true, PolonInputEKS_6000 when false. Input number 0 is never looked
 * up in the zones. Any other input is matched against the zones list by zone number, and a match
 * passes that zone's Id to the new input. PolonEKS4001_6000 calls both overloads with inputType
 * true.
 */
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Класс объекта "Линия/элемент Polon 6000".
    /// </summary>
    [System.Serializable]
    public class Polon6000LinearElement : Polon6000BaseLinearElement
    {
        /// <summary>
        /// All three constructors hand their arguments to the base class unchanged; this class
        /// declares no fields of its own.
        /// </summary>
        public Polon6000LinearElement() { }
        public Polon6000LinearElement(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param, Config6000ElemModbus config6000ElemModbus) : base(parentId, param, config6000ElemModbus) { }
        public Polon6000LinearElement(long parentId, Torlaren.Integrations.Polon.P6000.XmlPolonLineElement param) : base(parentId, param) { }

        /// <summary>
        /// Создает входы объекта (с помощью полученных из БД списка зон и самого объекта).
        /// </summary>
        public void GenerateIWithZones(ref List<AppObject> lAppObjects, List<AppObject> zones, Polon6000LinearElement polon6000LinearElement, bool inputType, Torlaren.Integrations.Polon.P6000.XmlPolonLineElement element)
        {
            // Each entry of LineElementInputs produces exactly one appended object, in list order,
            // so the list grows by LineElementInputs.Count. Every entry is read through an `as
            // XmlPolonInput` cast, so an entry of another type gives null and the member access
            // throws. A null LineElementInputs also throws here, which is why the caller checks it
            // first.
            for (int counter = 0; counter < element.LineElementInputs.Count; counter++)
            {
                #region Не EKS4001/6000
                // The inputType branches differ only in the class constructed and its constructor
                // overload; naming, zone lookup and fallbacks are the same. Both tag the object
                // with PolonIOType.EKS4001_6000.
                if (inputType)
                {
                    // Входы EWS 4001/6000 и EKS 6000
                    if ((element.LineElementInputs[counter] as Torlaren.Integrations.Polon.P6000.XmlPolonInput).InputNumber == 0)
                    {
                        // Example: element Name "L1", translated word "Input", InputNumber 0,
                        // Description "Door" gives "L1/Input 0 Door"; with an empty or null
                        // Description it stays "L1/Input 0".
                        string name = polon6000LinearElement.Name + "/" + Translation.dictionary.Instance["Input"] + " " + (element.LineElementInputs[counter] as Torlaren.Integrations.Polon.P6000.XmlPolonInput).InputNumber;
                        if (!string.IsNullOrEmpty((element.LineElementInputs[counter] as Torlaren.Integrations.Polon.P6000.XmlPolonInput).Description))
                            name += " " + (element.LineElementInputs[counter] as Torlaren.Integrations.Polon.P6000.XmlPolonInput).Description;
                        // Input 0 takes the overload without a zone Id, so it is never linked to a
                        // zone, even when zones holds one with a matching number.
                        lAppObjects.Add(new PolonInputEKS4001_6000(name, polon6000LinearElement.Nb, polon6000LinearElement.Id, polon6000LinearElement.LoopNb, (Torlaren.Integrations.Polon.P6000.XmlPolonInput)element.LineElementInputs[counter], PolonIOType.EKS4001_6000));
                    }
                    else
                    {
                        // A null zones list skips the lookup and takes the same no-zone path as an
                        // unmatched zone number.
                        if (zones != null)
                        {
                            // Only Polon6000Zone objects in zones are considered, and other
                            // AppObject types are skipped. The first zone whose Nb equals the
                            // input's ZoneNumber wins, so a duplicate zone number later in the
                            // list is never used.
                            AppObject zone = zones.Cast<AppObject>().Where(ao => (ao is Polon6000Zone) && ((ao as Polon6000Zone).Nb == ((Torlaren.Integrations.Polon.P6000.XmlPolonInput)element.LineElementInputs[counter]).ZoneNumber)).FirstOrDefault();
                            if (zone != null)
                            {
                                string name = polon6000LinearElement.Name + "/" + Translation.dictionary.Instance["Input"] + " " + (element.LineElementInputs[counter] as Torlaren.Integrations.Polon.P6000.XmlPolonInput).InputNumber;
                                // Mode "3" swaps the element-name prefix for the zone's name: with
                                // zone Name "Z2", input 5 and Description "Door", the result is
                                // "Z2/Input 5 Door" rather than "L1/Input 5 Door". Any other Mode
                                // keeps the element name.
                                if ((element.LineElementInputs[counter] as Torlaren.Integrations.Polon.P6000.XmlPolonInput).Mode == "3")
                                    name = zone.Name + "/" + Translation.dictionary.Instance["Input"] + " " + (element.LineElementInputs[counter] as Torlaren.Integrations.Polon.P6000.XmlPolonInput).InputNumber;
                                if (!string.IsNullOrEmpty((element.LineElementInputs[counter] as Torlaren.Integrations.Polon.P6000.XmlPolonInput).Description))
                                    name += " " + (element.LineElementInputs[counter] as Torlaren.Integrations.Polon.P6000.XmlPolonInput).Description;
                                // This overload passes zone.Id as well, so the input is linked to
                                // the matched zone.
                                lAppObjects.Add(new PolonInputEKS4001_6000(name, polon6000LinearElement.Nb, polon6000LinearElement.Id, polon6000LinearElement.LoopNb, PolonIOType.EKS4001_6000, (Torlaren.Integrations.Polon.P6000.XmlPolonInput)element.LineElementInputs[counter], zone.Id));
                            }
                            else
                            {
                                // An unmatched zone number falls back to the element-name form and
                                // the zone-less constructor, so the result matches the input-0
                                // case.
                                string name = polon6000LinearElement.Name + "/" + Translation.dictionary.Instance["Input"] + " " + (element.LineElementInputs[counter] as Torlaren.Integrations.Polon.P6000.XmlPolonInput).InputNumber;
                                if (!string.IsNullOrEmpty((element.LineElementInputs[counter] as Torlaren.Integrations.Polon.P6000.XmlPolonInput).Description))
                                    name += " " + (element.LineElementInputs[counter] as Torlaren.Integrations.Polon.P6000.XmlPolonInput).Description;
                                lAppObjects.Add(new PolonInputEKS4001_6000(name, polon6000LinearElement.Nb, polon6000LinearElement.Id, polon6000LinearElement.LoopNb, (Torlaren.Integrations.Polon.P6000.XmlPolonInput)element.LineElementInputs[counter], PolonIOType.EKS4001_6000));
                            }
                        }
                        else
                        {
                            string name = polon6000LinearElement.Name + "/" + Translation.dictionary.Instance["Input"] + " " + (element.LineElementInputs[counter] as Torlaren.Integrations.Polon.P6000.XmlPolonInput).InputNumber;
                            if (!string.IsNullOrEmpty((element.LineElementInputs[counter] as Torlaren.Integrations.Polon.P6000.XmlPolonInput).Description))
                                name += " " + (element.LineElementInputs[counter] as Torlaren.Integrations.Polon.P6000.XmlPolonInput).Description;
                            lAppObjects.Add(new PolonInputEKS4001_6000(name, polon6000LinearElement.Nb, polon6000LinearElement.Id, polon6000LinearElement.LoopNb, (Torlaren.Integrations.Polon.P6000.XmlPolonInput)element.LineElementInputs[counter], PolonIOType.EKS4001_6000));
                        }
                    }
                }
                else
                {
                    // Входы EKS 4001
                    if ((element.LineElementInputs[counter] as Torlaren.Integrations.Polon.P6000.XmlPolonInput).InputNumber == 0)
                    {
                        string name = polon6000LinearElement.Name + "/" + Translation.dictionary.Instance["Input"] + " " + (element.LineElementInputs[counter] as Torlaren.Integrations.Polon.P6000.XmlPolonInput).InputNumber;
                        if (!string.IsNullOrEmpty((element.LineElementInputs[counter] as Torlaren.Integrations.Polon.P6000.XmlPolonInput).Description))
                            name += " " + (element.LineElementInputs[counter] as Torlaren.Integrations.Polon.P6000.XmlPolonInput).Description;
                        // PolonInputEKS_6000 is given the IO type before the XML input, unlike the
                        // zone-less PolonInputEKS4001_6000 call in the other branch.
                        lAppObjects.Add(new PolonInputEKS_6000(name, polon6000LinearElement.Nb, polon6000LinearElement.Id, polon6000LinearElement.LoopNb, PolonIOType.EKS4001_6000, (Torlaren.Integrations.Polon.P6000.XmlPolonInput)element.LineElementInputs[counter]));
                    }
                    else
                    {
                        if (zones != null)
                        {
                            // Same lookup rule as the other branch: only Polon6000Zone objects
                            // count, and the first match on ZoneNumber wins.
                            AppObject zone = zones.Cast<AppObject>().Where(ao => (ao is Polon6000Zone) && ((ao as Polon6000Zone).Nb == ((Torlaren.Integrations.Polon.P6000.XmlPolonInput)element.LineElementInputs[counter]).ZoneNumber)).FirstOrDefault();
                            if (zone != null)
                            {
                                string name = polon6000LinearElement.Name + "/" + Translation.dictionary.Instance["Input"] + " " + (element.LineElementInputs[counter] as Torlaren.Integrations.Polon.P6000.XmlPolonInput).InputNumber;
                                // As above, Mode "3" names the input after the zone instead of the
                                // element.
                                if ((element.LineElementInputs[counter] as Torlaren.Integrations.Polon.P6000.XmlPolonInput).Mode == "3")
                                    name = zone.Name + "/" + Translation.dictionary.Instance["Input"] + " " + (element.LineElementInputs[counter] as Torlaren.Integrations.Polon.P6000.XmlPolonInput).InputNumber;
                                if (!string.IsNullOrEmpty((element.LineElementInputs[counter] as Torlaren.Integrations.Polon.P6000.XmlPolonInput).Description))
                                    name += " " + (element.LineElementInputs[counter] as Torlaren.Integrations.Polon.P6000.XmlPolonInput).Description;
                                // A matched zone's Id is passed through so the created
                                // PolonInputEKS_6000 is linked to that zone.
                                lAppObjects.Add(new PolonInputEKS_6000(name, polon6000LinearElement.Nb, polon6000LinearElement.Id, polon6000LinearElement.LoopNb, PolonIOType.EKS4001_6000, (Torlaren.Integrations.Polon.P6000.XmlPolonInput)element.LineElementInputs[counter], zone.Id));
                            }
                            else
                            {
                                string name = polon6000LinearElement.Name + "/" + Translation.dictionary.Instance["Input"] + " " + (element.LineElementInputs[counter] as Torlaren.Integrations.Polon.P6000.XmlPolonInput).InputNumber;
                                if (!string.IsNullOrEmpty((element.LineElementInputs[counter] as Torlaren.Integrations.Polon.P6000.XmlPolonInput).Description))
                                    name += " " + (element.LineElementInputs[counter] as Torlaren.Integrations.Polon.P6000.XmlPolonInput).Description;
                                lAppObjects.Add(new PolonInputEKS_6000(name, polon6000LinearElement.Nb, polon6000LinearElement.Id, polon6000LinearElement.LoopNb, PolonIOType.EKS4001_6000, (Torlaren.Integrations.Polon.P6000.XmlPolonInput)element.LineElementInputs[counter]));
                            }
                        }
                        else
                        {
                            string name = polon6000LinearElement.Name + "/" + Translation.dictionary.Instance["Input"] + " " + (element.LineElementInputs[counter] as Torlaren.Integrations.Polon.P6000.XmlPolonInput).InputNumber;
                            if (!string.IsNullOrEmpty((element.LineElementInputs[counter] as Torlaren.Integrations.Polon.P6000.XmlPolonInput).Description))
                                name += " " + (element.LineElementInputs[counter] as Torlaren.Integrations.Polon.P6000.XmlPolonInput).Description;
                            lAppObjects.Add(new PolonInputEKS_6000(name, polon6000LinearElement.Nb, polon6000LinearElement.Id, polon6000LinearElement.LoopNb, PolonIOType.EKS4001_6000, (Torlaren.Integrations.Polon.P6000.XmlPolonInput)element.LineElementInputs[counter]));
                        }
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Создает входы объекта (с помощью полученных из БД списка зон и самого объекта).
        /// </summary>
        public void GenerateIWithZones(ref List<AppObject> lAppObjects, List<AppObject> zones, Polon6000LinearElement polon6000LinearElement, bool inputType, Config6000Elem config6000Elem, List<Config6000ElemModbus> listInputs6000Modbus)
        {
            // ListInputs, SNameInputs, ListInputsInZone and listInputs6000Modbus are all read at
            // the same index, so the last three must hold at least ListInputs.Count entries or
            // indexing throws. PolonEKS4001_6000 checks only ListInputs against
            // listInputs6000Modbus. Each index appends exactly one object.
            for (int counter = 0; counter < config6000Elem.ListInputs.Count; counter++)
            {
                // Assigned in every branch that reads it; the inputType, input-0 branch builds its
                // name inline instead.
                string name;
                #region Не EKS4001/6000
                if (inputType)
                {
                    // Входы EWS 4001/6000 и EKS 6000
                    if (config6000Elem.ListInputs[counter] == 0)
                    {
                        // For input 0 in this branch the name is always generated as
                        // "{element}/Input 0", SNameInputs is not read, and 0 is passed as the
                        // zone number with no zone Id.
                        lAppObjects.Add(new PolonInputEKS4001_6000(
                            $"{polon6000LinearElement.Name}/{Translation.dictionary.Instance["Input"]} {config6000Elem.ListInputs[counter]}",
                            polon6000LinearElement.Nb, polon6000LinearElement.Id, polon6000LinearElement.LoopNb,
                            config6000Elem.ListInputs[counter], 0,
                            PolonIOType.EKS4001_6000,
                            listInputs6000Modbus[counter]));
                    }
                    else
                    {
                        if (zones != null)
                        {
                            // The lookup key here is ListInputsInZone at the same index, not the
                            // input number. The first Polon6000Zone with that Nb wins.
                            AppObject zone = zones.Cast<AppObject>().Where(ao => (ao is Polon6000Zone) && ((ao as Polon6000Zone).Nb == config6000Elem.ListInputsInZone[counter])).FirstOrDefault();
                            if (zone != null)
                            {
                                // Example: element "L1", ListInputs 7, zone named "Hall" gives
                                // "L1/Input 7 - Hall". A non-empty SNameInputs entry replaces the
                                // whole name. A null entry is not equal to "" and so is used as
                                // the name as it stands.
                                if (config6000Elem.SNameInputs[counter] == "")
                                    name = $"{polon6000LinearElement.Name}/{Translation.dictionary.Instance["Input"]} {config6000Elem.ListInputs[counter]} - {zone.Name}";
                                else
                                    name = config6000Elem.SNameInputs[counter];
                                // With a match, the real zone number from ListInputsInZone and the
                                // zone's Id are both passed on.
                                lAppObjects.Add(new PolonInputEKS4001_6000(name,
                                    polon6000LinearElement.Nb, polon6000LinearElement.Id, polon6000LinearElement.LoopNb,
                                    config6000Elem.ListInputs[counter], config6000Elem.ListInputsInZone[counter],
                                    PolonIOType.EKS4001_6000,
                                    listInputs6000Modbus[counter], zone.Id));
                            }
                            else
                            {
                                // Without a match, the " - zone" suffix is dropped and 0 is passed
                                // as the zone number, even if ListInputsInZone held a nonzero
                                // value.
                                if (config6000Elem.SNameInputs[counter] == "")
                                    name = $"{polon6000LinearElement.Name}/{Translation.dictionary.Instance["Input"]} {config6000Elem.ListInputs[counter]}";
                                else
                                    name = config6000Elem.SNameInputs[counter];
                                lAppObjects.Add(new PolonInputEKS4001_6000(name,
                                    polon6000LinearElement.Nb, polon6000LinearElement.Id, polon6000LinearElement.LoopNb,
                                    config6000Elem.ListInputs[counter], 0,
                                    PolonIOType.EKS4001_6000,
                                    listInputs6000Modbus[counter]));
                            }
                        }
                        else
                        {
                            // A null zones list behaves exactly like an unmatched zone: generated
                            // or custom name, zone number 0, no zone Id.
                            if (config6000Elem.SNameInputs[counter] == "")
                                name = $"{polon6000LinearElement.Name}/{Translation.dictionary.Instance["Input"]} {config6000Elem.ListInputs[counter]}";
                            else
                                name = config6000Elem.SNameInputs[counter];
                            lAppObjects.Add(new PolonInputEKS4001_6000(name,
                                polon6000LinearElement.Nb, polon6000LinearElement.Id, polon6000LinearElement.LoopNb,
                                config6000Elem.ListInputs[counter], 0,
                                PolonIOType.EKS4001_6000,
                                listInputs6000Modbus[counter]));
                        }
                    }
                }
                else
                {
                    // Входы EKS 4001
                    if (config6000Elem.ListInputs[counter] == 0)
                    {
                        // In this branch a non-empty SNameInputs entry does replace the name of
                        // input 0, which the inputType branch does not do.
                        if (config6000Elem.SNameInputs[counter] == "")
                            name = $"{polon6000LinearElement.Name}/{Translation.dictionary.Instance["Input"]} {config6000Elem.ListInputs[counter]}";
                        else
                            name = config6000Elem.SNameInputs[counter];
                        // Input 0 gets zone number 0 and no zone Id, whatever ListInputsInZone
                        // holds at this index.
                        lAppObjects.Add(new PolonInputEKS_6000(name,
                            polon6000LinearElement.Nb, polon6000LinearElement.Id, polon6000LinearElement.LoopNb,
                            config6000Elem.ListInputs[counter], 0,
                            PolonIOType.EKS4001_6000,
                            listInputs6000Modbus[counter]));
                    }
                    else
                    {
                        if (zones != null)
                        {
                            // Same lookup as the inputType branch: the first Polon6000Zone whose
                            // Nb equals ListInputsInZone at this index.
                            AppObject zone = zones.Cast<AppObject>().Where(ao => (ao is Polon6000Zone) && ((ao as Polon6000Zone).Nb == config6000Elem.ListInputsInZone[counter])).FirstOrDefault();
                            if (zone != null)
                            {
                                if (config6000Elem.SNameInputs[counter] == "")
                                    name = $"{polon6000LinearElement.Name}/{Translation.dictionary.Instance["Input"]} {config6000Elem.ListInputs[counter]} - {zone.Name}";
                                else
                                    name = config6000Elem.SNameInputs[counter];
                                // The matched zone's number and Id go to PolonInputEKS_6000, whose
                                // default name carries the " - zone" suffix.
                                lAppObjects.Add(new PolonInputEKS_6000(name,
                                    polon6000LinearElement.Nb, polon6000LinearElement.Id, polon6000LinearElement.LoopNb,
                                    config6000Elem.ListInputs[counter], config6000Elem.ListInputsInZone[counter],
                                    PolonIOType.EKS4001_6000,
                                    listInputs6000Modbus[counter], zone.Id));
                            }
                            else
                            {
                                if (config6000Elem.SNameInputs[counter] == "")
                                    name = $"{polon6000LinearElement.Name}/{Translation.dictionary.Instance["Input"]} {config6000Elem.ListInputs[counter]}";
                                else
                                    name = config6000Elem.SNameInputs[counter];
                                // No zone was found, so zone number 0 is passed and there is no
                                // zone Id.
                                lAppObjects.Add(new PolonInputEKS_6000(name,
                                    polon6000LinearElement.Nb, polon6000LinearElement.Id, polon6000LinearElement.LoopNb,
                                    config6000Elem.ListInputs[counter], 0,
                                    PolonIOType.EKS4001_6000,
                                    listInputs6000Modbus[counter]));
                            }
                        }
                        else
                        {
                            if (config6000Elem.SNameInputs[counter] == "")
                                name = $"{polon6000LinearElement.Name}/{Translation.dictionary.Instance["Input"]} {config6000Elem.ListInputs[counter]}";
                            else
                                name = config6000Elem.SNameInputs[counter];
                            lAppObjects.Add(new PolonInputEKS_6000(name,
                                polon6000LinearElement.Nb, polon6000LinearElement.Id, polon6000LinearElement.LoopNb,
                                config6000Elem.ListInputs[counter], 0,
                                PolonIOType.EKS4001_6000,
                                listInputs6000Modbus[counter]));
                        }
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Возможные типы команд, которые могут быть выполнены объектом.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<Order> PossibleOrders { get { return base.PossibleOrders; } }
    }
}
