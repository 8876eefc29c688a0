/*
 * Turns POLON 6000 configuration objects into the values the client shows and sends. It recomputes
 * Modbus register addresses from an element's numbers, gives display names for modules, linear
 * elements and input states, and tests whether two objects are of the same broad type.
 * RecalculateModbusRegisters picks a Config6000ElemModbus factory by the runtime type of the
 * wrapped device element and writes the returned addresses back onto that element; for a central
 * module it first gets the module's numeric code from GetModuleType. GetDeviceType first tries
 * GetLinearElementType, then falls back to class checks and translations. For inputs and outputs
 * it finds the parent in the supplied list, names it (recursing if needed) and caches that name in
 * the parent's DeviceType. All members are static and keep no state of their own; most lookups
 * return an empty string for an unmatched input, while GetLinearElementType falls back to "Fire
 * detector".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calsavex.NIS.Client.Devices.PolonModel;
using Calsavex.NIS.Common;
using Torlaren.Integrations.Polon.P6000;
using Translation;

namespace Calsavex.PELSALIA.Client.Devices.PolonFactory.P6000
{
    /// <summary>
    /// A set of stateless static helpers. Every lookup is either a chain of runtime type tests or a
    /// switch on a code string, so a new device model must be added to the chain of each method
    /// that should know about it.
    /// </summary>
    class Polon6000DeviceConfigurationHelper
    {
        /// <summary>
        /// Recomputes the Modbus addressing of element.DeviceElement in place. The branch is chosen
        /// by runtime type in this order: central module, line, linear element, output, input,
        /// zone. An object matching several types takes the first, so Polon6000Line is tested ahead
        /// of Polon6000BaseLinearElement. The ref parameter is never reassigned, and all writes
        /// land on the referenced device object. If no branch matches, nothing is changed.
        /// </summary>
        public static void RecalculateModbusRegisters(ref DataGridPolonConfigurationViewModel element)
        {
            //check if this is central module
            if (element.DeviceElement is Polon6000CentralModule)
            {
                // Central modules get only the damage and main register addresses; their block,
                // test and slave unit fields are left as they were.
                var module = (Polon6000CentralModule)element.DeviceElement;
                // The factory takes the module's type code, as a string from GetModuleType, plus
                // its Nb. A module class not listed in GetModuleType passes an empty string here.
                var modbus = Config6000ElemModbus.CreateModbusForCentralModule(GetModuleType(module), module.Nb);
                ((Polon6000CentralModule)element.DeviceElement).DamageRegisterAddress = modbus.DamageRegisterAddress;
                ((Polon6000CentralModule)element.DeviceElement).RegisterAddress = modbus.RegisterAddress;
            }
            //check if this is line
            else if (element.DeviceElement is Polon6000Line)
            {
                // Addressed and conventional lines use the same factory and receive the same six
                // fields. They are split only because each needs its own concrete cast.
                if (element.DeviceElement is Polon6000AddressedLine)
                {
                    var line = (Polon6000AddressedLine)element.DeviceElement;
                    // LineType is passed as its integer value, together with LineNumber.
                    var modbus = Config6000ElemModbus.CreateModbusForLine(line.LineNumber, (int)line.LineType);
                    ((Polon6000AddressedLine)element.DeviceElement).DamageRegisterAddress = modbus.DamageRegisterAddress;
                    ((Polon6000AddressedLine)element.DeviceElement).RegisterAddress = modbus.RegisterAddress;
                    ((Polon6000AddressedLine)element.DeviceElement).BlockRegisterAddress = modbus.BlockRegisterAddress;
                    ((Polon6000AddressedLine)element.DeviceElement).TestRegisterAddress = modbus.TestRegisterAddress;
                    ((Polon6000AddressedLine)element.DeviceElement).SlaveUnitId = modbus.SlaveUnitId;
                    ((Polon6000AddressedLine)element.DeviceElement).ExtendSlaveUnitId = modbus.ExtendSlaveUnitId;
                }
                else
                {
                    // Any Polon6000Line that is not addressed is expected to be a
                    // Polon6000ConventionalLine; any other subtype makes this cast throw
                    // InvalidCastException.
                    var line = (Polon6000ConventionalLine)element.DeviceElement;
                    var modbus = Config6000ElemModbus.CreateModbusForLine(line.LineNumber, (int)line.LineType);
                    ((Polon6000ConventionalLine)element.DeviceElement).DamageRegisterAddress = modbus.DamageRegisterAddress;
                    ((Polon6000ConventionalLine)element.DeviceElement).RegisterAddress = modbus.RegisterAddress;
                    ((Polon6000ConventionalLine)element.DeviceElement).BlockRegisterAddress = modbus.BlockRegisterAddress;
                    ((Polon6000ConventionalLine)element.DeviceElement).TestRegisterAddress = modbus.TestRegisterAddress;
                    ((Polon6000ConventionalLine)element.DeviceElement).SlaveUnitId = modbus.SlaveUnitId;
                    ((Polon6000ConventionalLine)element.DeviceElement).ExtendSlaveUnitId = modbus.ExtendSlaveUnitId;
                }
            }
            //check if this is linear elem
            else if (element.DeviceElement is Polon6000BaseLinearElement)
            {
                var linearElem = (Polon6000BaseLinearElement)element.DeviceElement;
                // Linear elements are addressed from LoopNb and Nb, and receive the full set of
                // six fields, like lines.
                var modbus = Config6000ElemModbus.CreateModbusForLinearElement(linearElem.LoopNb, linearElem.Nb);
                ((Polon6000BaseLinearElement)element.DeviceElement).DamageRegisterAddress = modbus.DamageRegisterAddress;
                ((Polon6000BaseLinearElement)element.DeviceElement).RegisterAddress = modbus.RegisterAddress;
                ((Polon6000BaseLinearElement)element.DeviceElement).BlockRegisterAddress = modbus.BlockRegisterAddress;
                ((Polon6000BaseLinearElement)element.DeviceElement).TestRegisterAddress = modbus.TestRegisterAddress;
                ((Polon6000BaseLinearElement)element.DeviceElement).SlaveUnitId = modbus.SlaveUnitId;
                ((Polon6000BaseLinearElement)element.DeviceElement).ExtendSlaveUnitId = modbus.ExtendSlaveUnitId;
            }
            else if (element.DeviceElement is Polon6000Output)
            {
                var outItem = (Polon6000Output)element.DeviceElement;
                // Outputs are keyed by OutNb together with OutputPolonId.
                var modbus = Config6000ElemModbus.CreateModbusForOutput(outItem.OutNb, outItem.OutputPolonId);
                ((Polon6000Output)element.DeviceElement).DamageRegisterAddress = modbus.DamageRegisterAddress;
                ((Polon6000Output)element.DeviceElement).RegisterAddress = modbus.RegisterAddress;
                ((Polon6000Output)element.DeviceElement).BlockRegisterAddress = modbus.BlockRegisterAddress;
                ((Polon6000Output)element.DeviceElement).TestRegisterAddress = modbus.TestRegisterAddress;
                ((Polon6000Output)element.DeviceElement).SlaveUnitId = modbus.SlaveUnitId;
                ((Polon6000Output)element.DeviceElement).ExtendSlaveUnitId = modbus.ExtendSlaveUnitId;
            }
            else if (element.DeviceElement is Polon6000Input)
            {
                // The local is named outItem but holds an input; it is keyed by InpNb and
                // InputPolonId.
                var outItem = (Polon6000Input)element.DeviceElement;
                var modbus = Config6000ElemModbus.CreateModbusForInput(outItem.InpNb, outItem.InputPolonId);
                ((Polon6000Input)element.DeviceElement).DamageRegisterAddress = modbus.DamageRegisterAddress;
                ((Polon6000Input)element.DeviceElement).RegisterAddress = modbus.RegisterAddress;
                ((Polon6000Input)element.DeviceElement).BlockRegisterAddress = modbus.BlockRegisterAddress;
                ((Polon6000Input)element.DeviceElement).TestRegisterAddress = modbus.TestRegisterAddress;
                ((Polon6000Input)element.DeviceElement).SlaveUnitId = modbus.SlaveUnitId;
                ((Polon6000Input)element.DeviceElement).ExtendSlaveUnitId = modbus.ExtendSlaveUnitId;
            }
            //check if this is zone
            else if (element.DeviceElement is Polon6000Zone)
            {
                // Zones receive only the damage address, main register address and slave unit id.
                // Their block, test and extended slave fields are not touched here.
                var modbus = Config6000ElemModbus.CreateModbusForZone(((Polon6000Zone)element.DeviceElement).Nb);
                ((Polon6000Zone)element.DeviceElement).DamageRegisterAddress = modbus.DamageRegisterAddress;
                ((Polon6000Zone)element.DeviceElement).RegisterAddress = modbus.RegisterAddress;
                ((Polon6000Zone)element.DeviceElement).SlaveUnitId = modbus.SlaveUnitId;
            }
        }

        /// <summary>
        /// Maps an input state code to translated text. Only the values 0 to 3 consult the
        /// dictionary; any other value, including negatives, returns an empty string.
        /// </summary>
        public static string GetInputStateDescription(int val)
        {
            var result = "";
            if (val == 0)
            {
                result = dictionary.Instance["Inactive Input"];
            }
            else if (val == 1)
            {
                result = dictionary.Instance["Activation control"];
            }
            else if (val == 2)
            {
                result = dictionary.Instance["State control"];
            }
            else if (val == 3)
            {
                result = dictionary.Instance["Fire alarm"];
            }
            return result;
        }

        /// <summary>
        /// Returns the model label of a module object, chosen by its runtime class. The labels are
        /// fixed literals and are not translated. Null or any unlisted class returns an empty
        /// string. GetDeviceType uses this to name the parent module of an input or output.
        /// GetModuleType keeps the parallel list of numeric codes, so a new module class belongs in
        /// both methods.
        /// </summary>
        public static string GetModuleTypeDescription(AppObject ob)
        {
            var result = "";
            if (ob is PolonPS60_6000)
            {
                result = "PSO-60";
            }
            else if (ob is PolonMSR60_6000)
            {
                result = "MSR-60";
            }
            else if (ob is PolonMCS60_6000)
            {
                result = "MCS-60";
            }
            else if (ob is PolonMLD61_6000)
            {
                result = "MLD-61";
            }
            else if (ob is PolonMLD62_6000)
            {
                result = "MLD-62";
            }
            else if (ob is PolonMLK60_6000)
            {
                result = "MLK-60";
            }
            else if (ob is PolonMKS60_6000)
            {
                result = "MKS-60";
            }
            else if (ob is PolonMWS60_6000)
            {
                result = "MWS-60";
            }
            else if (ob is PolonMWK60_6000)
            {
                result = "MWK-60";
            }
            else if (ob is PolonMPK60_6000)
            {
                result = "MPK-60";
            }
            else if (ob is PolonMPW61_6000)
            {
                result = "MPW-61";
            }
            else if (ob is PolonMZP60_6000)
            {
                result = "MZP-60";
            }
            else if (ob is PolonMLT61_6000)
            {
                result = "MLT-61";
            }
            else if (ob is PolonMLT62_6000)
            {
                result = "MLT-62";
            }
            return result;
        }

        /// <summary>
        /// Comparing obj types
        /// </summary>
        public static bool IsTheSameTypes(AppObject Obj1, AppObject obj2)
        {
            // Checks family membership, not exact class. The result is true when both objects
            // belong to at least one of the eight listed base types, so two different subclasses
            // of Polon6000Line compare equal. No check ever resets result to false, so the order
            // of checks does not matter. A null argument fails every is test and yields false, as
            // does any pair outside these families.
            bool result = false;
            if (Obj1 is Polon6000 && obj2 is Polon6000)
            {
                result = true;
            }
            if (Obj1 is Polon6000Node && obj2 is Polon6000Node)
            {
                result = true;
            }
            if (Obj1 is Polon6000Zone && obj2 is Polon6000Zone)
            {
                result = true;
            }
            if (Obj1 is Polon6000CentralModule && obj2 is Polon6000CentralModule)
            {
                result = true;
            }
            if (Obj1 is Polon6000Input && obj2 is Polon6000Input)
            {
                result = true;
            }
            if (Obj1 is Polon6000Output && obj2 is Polon6000Output)
            {
                result = true;
            }
            if (Obj1 is Polon6000Line && obj2 is Polon6000Line)
            {
                result = true;
            }
            if (Obj1 is Polon6000BaseLinearElement && obj2 is Polon6000BaseLinearElement)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Returns the numeric module type code, as a decimal string, that
        /// RecalculateModbusRegisters passes to CreateModbusForCentralModule. The class list
        /// mirrors GetModuleTypeDescription, and an unmatched or null object returns an empty
        /// string. The codes are not contiguous, so each must be listed explicitly.
        /// </summary>
        public static string GetModuleType(AppObject ob)
        {
            string result = "";
            if (ob is PolonPS60_6000)
            {
                result = "16";
            }
            else if (ob is PolonMSR60_6000)
            {
                result = "17";
            }
            else if (ob is PolonMCS60_6000)
            {
                result = "18";
            }
            else if (ob is PolonMLD61_6000)
            {
                result = "64";
            }
            else if (ob is PolonMLD62_6000)
            {
                result = "65";
            }
            else if (ob is PolonMLK60_6000)
            {
                result = "79";
            }
            else if (ob is PolonMKS60_6000)
            {
                result = "80";
            }
            else if (ob is PolonMWS60_6000)
            {
                result = "81";
            }
            else if (ob is PolonMWK60_6000)
            {
                result = "82";
            }
            else if (ob is PolonMPK60_6000)
            {
                result = "83";
            }
            else if (ob is PolonMPW61_6000)
            {
                result = "128";
            }
            else if (ob is PolonMZP60_6000)
            {
                result = "177";
            }
            else if (ob is PolonMLT61_6000)
            {
                result = "74";
            }
            else if (ob is PolonMLT62_6000)
            {
                result = "75";
            }
            return result;
        }

        /// <summary>
        /// Maps a linear element type code, held as a decimal string, to its model name. Matching
        /// is exact string comparison, so "044" or " 44" fall to the default. The default is also
        /// taken for null, because a switch on a null string matches no case label here. It returns
        /// the literal "Fire detector", which GetDeviceType treats as the mark of an unknown code
        /// rather than as a final name.
        /// </summary>
        public static string GetLinearElementType(string t)
        {
            var result = "";
            // Several codes here (22, 9, 5, 16, 48 and 54, for example) also have class checks in
            // GetDeviceType; those checks are reached only when the element's Type code is not
            // found in this table.
            switch (t)
            {
                case "44":
                    result = "DOT-6043";
                    break;
                case "12":
                    result = "DOT-6046";
                    break;
                case "37":
                    result = "TUN-6043";
                    break;
                case "85":
                    result = "SAW-3001";
                    break;
                case "86":
                    result = "SAW-3006";
                    break;
                case "87":
                    result = "SAB-3001";
                    break;
                case "88":
                    result = "SAB-3006";
                    break;
                case "103":
                    result = "PZB-6000";
                    break;
                case "102":
                    result = "IGNIS-2500";
                    break;
                case "101":
                    result = "CDG-6000";
                    break;
                case "100":
                    result = "mCDG-6000";
                    break;
                case "1":
                    result = "DIO-4046";
                    break;
                case "2":
                    result = "DOR-4046";
                    break;
                case "3":
                    result = "TUN-4046";
                    break;
                case "4":
                    result = "DOT-4046";
                    break;
                case "6":
                    result = "DUR-4046";
                    break;
                case "7":
                    result = "DPR-4046";
                    break;
                case "8":
                    result = "DUT-6046";
                    break;
                case "24":
                    result = "DUT-6046AD";
                    break;
                case "17":
                    result = "DUO-6046";
                    break;
                case "18":
                    result = "DUO-6046AD";
                    break;
                case "23":
                    result = "DUO-6646";
                    break;
                case "19":
                    result = "TUN-6046";
                    break;
                case "20":
                    result = "DTC-6046";
                    break;
                case "33":
                    result = "DIO-4043";
                    break;
                case "34":
                    result = "DOR-4043";
                    break;
                case "35":
                    result = "TUN-4043";
                    break;
                case "38":
                    result = "DUR-4043";
                    break;
                case "22":
                    result = "DUR-4047";
                    break;
                case "9":
                    result = "DOP-6001";
                    break;
                case "5":
                    result = "ADC-4001";
                    break;
                case "16":
                    result = "ACR-4001";
                    break;
                case "48":
                    result = "ROP-4001";
                    break;
                case "54":
                    result = "ROP-4007";
                    break;
                case "64":
                    result = "EKS-4001";
                    break;
                case "65":
                    result = "EWS-4001";
                    break;
                case "66":
                    result = "EWK-4001";
                    break;
                case "67":
                    result = "EKS-6040";
                    break;
                case "68":
                    result = "EKS-6004";
                    break;
                case "69":
                    result = "EKS-6022";
                    break;
                case "70":
                    result = "EKS-6044";
                    break;
                case "71":
                    result = "EKS-6202";
                    break;
                case "72":
                    result = "EKS-6400";
                    break;
                case "112":
                    result = "EKS-6222P";
                    break;
                case "80":
                    result = "SAL-4001";
                    break;
                case "81":
                    result = "SAW-6001";
                    break;
                case "83":
                    result = "SAB-6001";
                    break;
                case "84":
                    result = "SAB-6006";
                    break;
                case "82":
                    result = "SAW-6006";
                    break;
                case "96":
                    result = "UCS-4000";
                    break;
                case "97":
                    result = "UCS-6000";
                    break;
                default:
                    result = "Fire detector";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Builds the display name of any POLON 6000 element. A linear element tries its Type code
        /// first, then class checks, then its stored DeviceType, then a translated fire-detector
        /// label. Nodes, central units and zones return translated labels. Inputs and outputs are
        /// named after their parent, found by ParentId in list. When list is null or lacks the
        /// parent, only the plain translated Input or Output label is returned.
        /// </summary>
        public static string GetDeviceType(IPolon6000Element element, List<AppObject> list = null)
        {
            string result = "";
            var polonLinearElement = element as Polon6000BaseLinearElement;
            if (polonLinearElement != null)
            {
                // A code found in the table wins over every class check below. For example, an
                // element whose Type is "5" is named ADC-4001 whatever its class.
                var deviceType = GetLinearElementType(polonLinearElement.Type);
                // This compares against the untranslated default of GetLinearElementType, so it
                // must match that literal exactly.
                if (deviceType != "Fire detector")
                {
                    result = deviceType;
                    return result;
                }

                // Reached only when the Type code was unknown. Some classes return fixed literals,
                // others look up dictionary keys whose spelling differs from the model name, such
                // as "EWS4001".
                if (element is Polon6000AddressedLine)
                {
                    result = dictionary.Instance["SuperviseAddressedLine"];
                    return result;
                }
                if (element is Polon6000ConventionalLine)
                {
                    result = dictionary.Instance["Conventional Line"];
                    return result;
                }
                if (element is Polon6000DUR4047)
                {
                    result = "DUR-4047";
                    return result;
                }
                if (element is Polon6000DOP6001)
                {
                    result = "DOP-6001";
                    return result;
                }

                if (element is PolonADC4001_6000)
                {
                    result = "ADC-4001";
                    return result;
                }

                if (element is PolonACR4001_6000)
                {
                    result = "ACR-4001";
                    return result;
                }

                if (element is PolonROP4001_6000)
                {
                    result = "ROP-4001";
                    return result;
                }

                if (element is PolonROP4007_6000)
                {
                    result = "ROP-4007";
                    return result;
                }

                if (element is PolonEWS4001_6000)
                {
                    result = dictionary.Instance["EWS4001"];
                    return result;
                }

                if (element is PolonEWK4001_6000)
                {
                    result = dictionary.Instance["EWK4001"];
                    return result;
                }

                if (element is PolonEKS4001_6000)
                {
                    result = dictionary.Instance["EKS4001"];
                    return result;
                }

                if (element is PolonEKS6004)
                {
                    result = dictionary.Instance["EKS-6004"];
                    return result;
                }

                if (element is PolonEKS6040)
                {
                    result = dictionary.Instance["EKS-6040"];
                    return result;
                }

                if (element is PolonEKS6022)
                {
                    result = dictionary.Instance["EKS-6022"];
                    return result;
                }

                if (element is PolonEKS6044)
                {
                    result = dictionary.Instance["EKS-6044"];
                    return result;
                }

                if (element is PolonEKS6202)
                {
                    result = dictionary.Instance["EKS-6202"];
                    return result;
                }

                if (element is PolonEKS6222P)
                {
                    result = dictionary.Instance["EKS-6222P"];
                    return result;
                }

                if (element is PolonEKS6400)
                {
                    result = dictionary.Instance["EKS-6400"];
                    return result;
                }
                if (element is PolonSAL4001_6000)
                {
                    result = dictionary.Instance["SAL4001"];
                    return result;
                }
                if (element is PolonSAW6001)
                {
                    result = dictionary.Instance["SAW-6001"];
                    return result;
                }
                if (element is PolonSAW6006)
                {
                    result = dictionary.Instance["SAW-6006"];
                    return result;
                }
                if (element is Polon6000SAB6001_6000)
                {
                    result = dictionary.Instance["SAB-6001"];
                    return result;
                }
                if (element is Polon6000SAB6006_6000)
                {
                    result = dictionary.Instance["SAB-6006"];
                    return result;
                }

                if (element is PolonUCS6000)
                {
                    result = dictionary.Instance["UCS4000"];
                    return result;
                }

                // The else-if chain hangs only on this last class test. Every earlier test
                // returns, so reaching the else-if means none of the classes above matched.
                if (element is PolonUCS6000_6000)
                {
                    result = dictionary.Instance["UCS6000"];
                    return result;
                }

                else if (!string.IsNullOrEmpty(element.DeviceType))
                {
                    // A DeviceType already stored on the element is used before the generic
                    // fallback. It may have been cached there when the element was named as the
                    // parent of an input or output.
                    result = element.DeviceType;
                }
                else
                {
                    // Only when no name is stored does the element's class decide between the
                    // translated fire-detector label and an empty string.
                    if (element is Polon6000FireDetector)
                    {
                        result = dictionary.Instance["Fire detector"];
                    }
                    else
                    {
                        result = "";
                    }
                }
            }
            else
            {
                // Non-linear elements: a node, central unit or zone returns a translated label.
                // Anything else goes on to the input and output checks with result still empty.
                if (element is Polon6000Node)
                {
                    result = dictionary.Instance["Polon6000Node"];
                    return result;
                }
                if (element is Polon6000)
                {
                    result = dictionary.Instance["Polon6000Central"];
                    return result;
                }
                if (element is Polon6000Zone)
                {
                    result = dictionary.Instance["Polon6000Zone"];
                    return result;
                }
            }

            // Linear elements that reached the fallbacks above also fall through to here. An
            // element that is also an output or input has its result replaced by the parent-based
            // name.
            if (element is Polon6000Output)
            {
                // With list null, the ?. operator yields null and the parent branch is skipped.
                // The explicit cast needs the matched AppObject to implement IPolon6000Element, or
                // it throws. If several objects share the Id, FirstOrDefault takes the first.
                var parent = (IPolon6000Element)list?.Where(x => x.Id == ((Polon6000Output)element).ParentId).FirstOrDefault();
                if (parent != null)
                {
                    // Runs the same query again to get the parent typed as AppObject for
                    // GetModuleTypeDescription; it finds the same object as parent.
                    var module = list.Where(x => x.Id == ((Polon6000Output)element).ParentId).FirstOrDefault();
                    // A parent's name is computed once and cached on the parent, so later calls
                    // for its other inputs and outputs reuse it. Example: for an output whose
                    // parent is a Polon6000CentralModule of class PolonMSR60_6000 with an empty
                    // DeviceType, the parent's DeviceType becomes "MSR-60". The call then returns
                    // "MSR-60, " followed by the translated Output label.
                    if (string.IsNullOrEmpty(parent.DeviceType))
                    {
                        if (parent is Polon6000CentralModule)
                        {
                            parent.DeviceType = Polon6000DeviceConfigurationHelper.GetModuleTypeDescription(module);
                        }
                        else
                        {
                            // A parent that is not a module is named by a recursive call with the
                            // same list. If that parent is itself an input or output, the
                            // recursion continues up the ParentId chain.
                            parent.DeviceType = Polon6000DeviceConfigurationHelper.GetDeviceType(parent, list);
                        }
                    }
                    // If the parent's name resolves to an empty string, as for an unlisted module
                    // class, the result begins with a comma and a space.
                    result = parent.DeviceType + ", " + dictionary.Instance["Output"];
                    return result;
                }

                result = dictionary.Instance["Output"];
                return result;
            }
            // Inputs use the same parent lookup, caching and formatting as outputs. They differ
            // only in where ParentId is read and in the Input label.
            if (element is Polon6000Input)
            {
                var parent = (IPolon6000Element)list?.Where(x => x.Id == ((Polon6000Input)element).ParentId).FirstOrDefault();
                if (parent != null)
                {
                    var module = list.Where(x => x.Id == ((Polon6000Input)element).ParentId).FirstOrDefault();
                    if (string.IsNullOrEmpty(parent.DeviceType))
                    {
                        if (parent is Polon6000CentralModule)
                        {
                            parent.DeviceType = Polon6000DeviceConfigurationHelper.GetModuleTypeDescription(module);
                        }
                        else
                        {
                            parent.DeviceType = Polon6000DeviceConfigurationHelper.GetDeviceType(parent, list);
                        }
                    }
                    result = parent.DeviceType + ", " + dictionary.Instance["Input"];
                    return result;
                }

                result = dictionary.Instance["Input"];
                return result;
            }
            // Non-linear elements other than a node, central unit, zone, input or output reach
            // this point with an empty string. Linear elements that are not inputs or outputs
            // return the name resolved above.
            return result;
        }
    }
}
