/*
 * Turns a parsed setup (XMLPolon6000SetupSystem) into a flat list of AppObject configuration
 * objects. The central object comes first, then a zone group with its zones, then, for each node,
 * its modules with their inputs, outputs and lines, and each line's elements with their generated
 * I/O. Every builder appends to one shared list, newPolon6000AppObjects, and zones are also kept
 * in newPolon6000LogicalZoneParents so later objects can find their zone by number. Zones must
 * therefore exist before anything that looks them up, and a line must be created before its
 * elements, whose parent is the line's Id. While building, the code writes Modbus configurations
 * back onto the setup entries, rewrites element descriptions through ExpandedName, and posts
 * progress text to an optional status label.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Calsavex.NIS.Common;
using Torlaren.Integrations.Polon.P6000;
using Torlaren.Integrations.Polon.Common;
using Calsavex.NIS.Common.P6000.ConfigurationXml;
using Calsavex.NIS.Client.Devices.PolonFactory.P6000;
using Calsavex.NIS.Client.Devices;
using Calsavex.NIS.Common.P6000;
using System.Windows;
using System.Windows.Threading;
using Calsavex.PELSALIA.Client.Devices.PolonFactory.P6000;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Keeps per-run state in fields (the setup, the callback and the two result lists), and
    /// nothing clears it. Use one instance per CreatePolon6000 call: a second call on the same
    /// instance appends to the lists left by the first run.
    /// </summary>
    public class XMLPolon6000Builder
    {
        /// <summary>
        /// Status label that DisplayStatus6000 writes progress into; when it is null, every status
        /// update is skipped.
        /// </summary>
        private ConfigDevices.LabelStatus wslStatus;
        /// <summary>
        /// Chains to the other constructor with null, which builds without any status display.
        /// </summary>
        public XMLPolon6000Builder() : this(null)
        {
        }

        /// <summary>
        /// The label passed here is only read inside the callback that DisplayStatus6000 hands to
        /// Tools.DispatcherBeginInvoke.
        /// </summary>
        public XMLPolon6000Builder(ConfigDevices.LabelStatus lStatus)
        {
            wslStatus = lStatus;
        }


        /// <summary>
        /// Callback supplied by the caller of CreatePolon6000 and invoked between build phases. It
        /// must not be null, because it is invoked right after the central object is added.
        /// </summary>
        private Func<bool> CheckTerminationRequest;
        /// <summary>
        /// Source of every list the build walks (nodes, modules, zones, lines, conventional lines
        /// and line elements), plus the CRC, bus and timer data for the central object. It is set
        /// at the start of CreatePolon6000 and must be set before any other builder method runs.
        /// </summary>
        private XMLPolon6000SetupSystem setupSystem;
        /// <summary>
        /// Accumulates every object built, in creation order. The parent object is added before its
        /// children, and this same list instance is what CreatePolon6000 returns.
        /// </summary>
        private List<AppObject> newPolon6000AppObjects = new List<AppObject>();
        /// <summary>
        /// Holds only zone objects, so that SetLogicalParent and SetNameOnLinearElement can match a
        /// zone number without scanning the whole output list.
        /// </summary>
        private List<Polon6000Zone> newPolon6000LogicalZoneParents = new List<Polon6000Zone>();


        /// <summary>
        /// Runs the build in a fixed order: central object, zones, then nodes with everything below
        /// them. The order matters because inputs, line elements and conventional lines look up
        /// zones that must already exist. Zones, and the nodes built from setup.XMLNodeList (which
        /// carry their modules and everything below them), hang under parentId. The central object
        /// is added as it was passed in. The result is the builder's own list, not a copy.
        /// </summary>
        public List<AppObject> CreatePolon6000(Polon6000 polonToConfigure,
            XMLPolon6000SetupSystem setup, long parentId, Func<bool> check)
        {
            CheckTerminationRequest = check;
            // Must be assigned before CreateAndAddCentralObject, because SetCentralParameters
            // reads the CRC, bus and timer data from setupSystem.
            setupSystem = setup;
            
            CreateAndAddCentralObject(polonToConfigure); //added central Polon
            CheckTerminationRequest();

            // Zones go in before the nodes, so the zone lookups made while creating inputs and
            // line elements can find them.
            CreateAndAddZones(parentId);
            CheckTerminationRequest();
            CreateAndAddPolon6000Nodes(parentId); // added Nodes (PolonNodes and PolonModules)
            CheckTerminationRequest();
            CheckTerminationRequest();

            // Returns the field itself, so any later AddNewPolon6000AppObjects call on this
            // builder also shows up in the list the caller holds.
            return newPolon6000AppObjects;
        }

        /// <summary>
        /// Puts the central object at index 0 of the result list, ahead of all zones and nodes.
        /// </summary>
        private void CreateAndAddCentralObject(Polon6000 polonToConfigure)
        {
            newPolon6000AppObjects.Add(SetCentralParameters(polonToConfigure));
        }

        /// <summary>
        /// Creates one node object per setup node, under the caller's parentId. Right after each
        /// node it builds that node's modules, so every node is followed in the list by its own
        /// module subtree.
        /// </summary>
        private void CreateAndAddPolon6000Nodes(long parentId)
        {
            foreach (XmlPolonNode node in setupSystem.XMLNodeList)
            {
                Polon6000Node elementPolonSlaveNode = new Polon6000Node(node, parentId)
                {
                    ConfigurationDescription = node.Description
                };

                // The name is the description followed by the node number. With an empty
                // description, the translated text for "Polon 6000 Node" is used instead. A null
                // description is not equal to "", so it takes the first branch; the null
                // concatenates as empty, giving a space followed by the number.
                elementPolonSlaveNode.Name = node.Description != "" ? node.Description + " " + elementPolonSlaveNode.NodeNumber : 
                    Translation.dictionary.Instance[("Polon 6000 Node")] + " " + elementPolonSlaveNode.NodeNumber;
                elementPolonSlaveNode.DeviceType = Translation.dictionary.Instance["Polon6000Node"];
                AddNewPolon6000AppObjects(elementPolonSlaveNode);
                // A module belongs to a node when its Node value equals the node's Id. A module
                // whose Node matches no node Id is never built.
                foreach (XmlPolonModule module in setupSystem.XMLmodList.Where(x => x.Node == node.Id).ToList())
                    CreateAddAllModulesWithIO(elementPolonSlaveNode.Id, module);
            }
        }

        /// <summary>
        /// Creates a single Zones group under parentId and then one zone object per setup zone
        /// beneath that group.
        /// </summary>
        private void CreateAndAddZones(long parentId)
        {
            // The group is added before its zones, so it precedes them in the result list.
            Polon6000Group parent = new Polon6000Group(Polon6000GroupType.Zones, parentId);
            AddNewPolon6000AppObjects(parent);
            foreach (XmlPolonZone zone in setupSystem.XMLZoneList)
            {
                long zoneId = 0;
                // The Modbus configuration is derived from the zone's Nr and stored on the setup
                // zone before the Polon6000Zone constructor receives that setup zone.
                zone.ModbusConfiguration = Config6000ElemModbus.CreateModbusForZone(zone.Nr);
                // The zone's parent is the group's Id, not the caller's parentId. Each zone also
                // goes into the zone lookup list inside AddPolon6000Zone.
                AddPolon6000Zone(zone, parent.Id, ref zoneId);
            }
        }

        /// <summary>
        /// Builds every setup line element whose LineNumber equals the line object's Nb, and passes
        /// the line's Id as the parent. The caller must add the line to the result list first, so
        /// each line is followed by its elements.
        /// </summary>
        private void CreateAndAddElementsFromLine(Polon6000Line line)
        {
            foreach (XmlPolonLineElement element in setupSystem.XMLLineElementList.Where(x=>x.LineNumber==line.Nb))
            {
                AddLinearElement(element, line.Id);
            }
        }

        /// <summary>
        /// Builds one module and everything under it, in this order: the module, its inputs, its
        /// outputs, then its lines with their elements. If the module type is not recognised,
        /// CreateCentralModule6000 returns null and the module contributes nothing, including none
        /// of its inputs, outputs or lines.
        /// </summary>
        private void CreateAddAllModulesWithIO(long parentId, XmlPolonModule xx)
        {
            long iModuleId = 0;
            // CreateCentralModule6000 does not assign the id argument, so iModuleId is still 0
            // after this call; it is set from the module's Id below.
            Polon6000CentralModule p600Module = CreateCentralModule6000(parentId, ref iModuleId, xx);
            if (p600Module != null)
            {
                AddNewPolon6000AppObjects(p600Module);

                // From here on, every input, output and line of this module uses the module's Id
                // as its parent.
                iModuleId = p600Module.Id;
                // Each input gets a Modbus configuration built from its input number and Id,
                // stored on the setup input before the input object is made from it.
                foreach (XmlPolonModuleInput input in xx.ModuleInputs)
                {
                    Config6000ElemModbus config6000ElemModbus =
                        Config6000ElemModbus.CreateModbusForInput(input.InputNumber, input.Id);
                    input.ModbusConfiguration = config6000ElemModbus;

                    // The name, zone link and device type are built from the module's Name and
                    // number (see CreateCentralInput6000).
                    Polon6000InputControl newInput6000 = CreateCentralInput6000(input, iModuleId, xx.ModuleNumber, p600Module.Name);
                    if (newInput6000 != null)
                    {
                        // This replaces the input's logical parent with the Id of the zone
                        // matching its ZoneNb, when such a zone exists; otherwise the module's Id
                        // stays.
                        newInput6000.LogicalParentID = SetLogicalParent(newInput6000);
                    }

                    AddNewPolon6000AppObjects(newInput6000);
                    // Status type 1 shows only the object's name in the first status field.
                    DisplayStatus6000(newInput6000.Name, xx.ModuleNumber, 0, 1);
                }

                // Each output gets a Modbus configuration built from its logical output number and
                // Id, stored on the setup output first.
                foreach (XmlPolonModuleOutput output in xx.ModuleOutputs)
                {
                    Config6000ElemModbus config6000ElemModbus =
                        Config6000ElemModbus.CreateModbusForOutput(output.LogicalOutputNumber, output.Id);
                    output.ModbusConfiguration = config6000ElemModbus;

                    GetOutput6000Type(p600Module.Name, output.LogicalOutputNumber.ToString());

                    // Example: module Name "M", ModuleNumber 2, output 5 and description "Door"
                    // give "M 2/<Output> 5 Door", where <Output> is the translated word. An empty
                    // or null description adds nothing.
                    string strName = p600Module.Name + " " + xx.ModuleNumber.ToString() + "/" +
                                        Translation.dictionary.Instance["Output"] + " " +
                                        output.LogicalOutputNumber.ToString();

                    if (!string.IsNullOrEmpty(output.Description))
                    {
                        strName += " " + output.Description;
                    }

                    // Each module output is created with PolonIOType.Relay.
                    Polon6000CentralModuleOutput newOutput =
                        new Polon6000CentralModuleOutput(strName, output.LogicalOutputNumber, iModuleId,
                            xx.ModuleNumber, PolonIOType.Relay, output);
                    // The device type is resolved with the list built so far, which already
                    // contains this module and its inputs.
                    newOutput.DeviceType = Polon6000DeviceConfigurationHelper.GetDeviceType(newOutput, newPolon6000AppObjects);
                    // ConfigurationDescription holds the module's name, not the output's name.
                    newOutput.ConfigurationDescription = p600Module.Name;

                    AddNewPolon6000AppObjects(newOutput);
                    DisplayStatus6000(newOutput.Name, xx.ModuleNumber, 0, 1);
                }

                // Each line number listed on the module is resolved against the setup line lists.
                // Only module types 64/65 and 74/75 (addressed lines) and 79 (conventional lines)
                // produce anything; for other types the numbers are ignored.
                if (xx.ModuleLineNumbers.Any())
                {

                    foreach (int lineNumber in xx.ModuleLineNumbers.Select(x => x.Number))
                    {
                        // Types 64 and 65 yield plain addressed lines; types 74 and 75 below use
                        // the same steps but build the TELSAP variant.
                        if (xx.ModuleType == "64" || xx.ModuleType == "65")
                        {
                            if (setupSystem.XMLLineList.Any())
                            {
                                // The first setup line with a matching LogicalLineNumber is used.
                                // A number with no matching line is skipped silently.
                                XmlPolonLine line = setupSystem.XMLLineList.Where(x => x.LogicalLineNumber == lineNumber)
                                    .ToList().FirstOrDefault();
                                if (line != null)
                                {
                                    // Stores the line's Modbus configuration (second argument 0)
                                    // on the setup entry. The line creator builds its own
                                    // configuration object with the same arguments.
                                    setupSystem.XMLLineList[setupSystem.XMLLineList.IndexOf(line)].ModbusConfiguration = Config6000ElemModbus.CreateModbusForLine(line.LogicalLineNumber, 0);
                                    Polon6000AddressedLine newAddressedLine = CreatePolon6000AddressedLine(line, p600Module);
                                    AddNewPolon6000AppObjects(newAddressedLine);

                                    // The elements are built after the line is added, so each
                                    // element's parent Id is the Id of the line just created.
                                    CreateAndAddElementsFromLine(newAddressedLine); //for ML
                                }
                            }

                        }
                        else if (xx.ModuleType == "74" || xx.ModuleType == "75") // MLT
                        {
                            if (setupSystem.XMLLineList.Any())
                            {
                                XmlPolonLine line = setupSystem.XMLLineList.Where(x => x.LogicalLineNumber == lineNumber)
                                    .ToList().FirstOrDefault();
                                if (line != null)
                                {
                                    setupSystem.XMLLineList[setupSystem.XMLLineList.IndexOf(line)].ModbusConfiguration = Config6000ElemModbus.CreateModbusForLine(line.LogicalLineNumber, 0);
                                    // Same steps as the plain addressed line, but the object is a
                                    // Polon6000AddressedTELSAPLine.
                                    Polon6000AddressedTELSAPLine newAddressedLine = CreatePolon6000TelsapAddressedLine(line, p600Module);
                                    AddNewPolon6000AppObjects(newAddressedLine);
                                    CreateAndAddElementsFromLine(newAddressedLine); //for ML
                                }
                            }
                        }
                        else if (xx.ModuleType == "79") // MLK
                        {
                            // Conventional lines come from their own list, XMLConventionalLines,
                            // not from XMLLineList.
                            if (setupSystem.XMLConventionalLines.Any())
                            {
                                XmlPolonConventionalLine line = setupSystem.XMLConventionalLines.Where(x => x.LogicalLineNumber == lineNumber)
                                    .ToList().FirstOrDefault();
                                if (line != null)
                                {
                                    // Conventional lines pass 1 as the second argument to
                                    // CreateModbusForLine, where addressed lines pass 0.
                                    setupSystem.XMLConventionalLines[setupSystem.XMLConventionalLines.IndexOf(line)].ModbusConfiguration = Config6000ElemModbus.CreateModbusForLine(line.LogicalLineNumber, 1);
                                    Polon6000ConventionalLine newConventionalLine = CreatePolon6000ConventionalLine(line, p600Module);
                                    // No line elements are built for conventional lines; only the
                                    // line object itself is added.
                                    AddNewPolon6000AppObjects(newConventionalLine);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gives the element, and each of its inputs and outputs, a Modbus configuration before the
        /// type-specific builder runs. The builder then creates the element and any I/O it
        /// generates from this same setup element.
        /// </summary>
        private void AddLinearElement(XmlPolonLineElement element, long parentId)
        {
            int iID;
            // Derived from the element's line number and its number on that line.
            Config6000ElemModbus config6000ElemModbus = Config6000ElemModbus.CreateModbusForLinearElement(element.LineNumber, element.ElementNumber);
            element.ModbusConfiguration = config6000ElemModbus;

            // iID is only a staging variable for each input's or output's own Id.
            foreach (XmlPolonLineElementInput elementInput in element.LineElementInputs)
            {
                iID = elementInput.Id;
                Config6000ElemModbus modbusInput =
                    Config6000ElemModbus.CreateModbusForInput(elementInput.InputNumber, iID);
                elementInput.ModbusConfiguration = modbusInput;
            }

            foreach (XmlPolonLineElementOutput elementOutput in element.LineElementOutputs)
            {
                iID = elementOutput.Id;
                Config6000ElemModbus modbusOutput =
                    Config6000ElemModbus.CreateModbusForOutput(elementOutput.LogicalOutputNumber, iID);
                elementOutput.ModbusConfiguration = modbusOutput;
            }


            // Element types not listed in AddElement_6000's switch create no object, but the
            // Modbus configurations set above stay on the setup data.
            AddElement_6000(parentId, element);
            // Status type 0 shows the line number and the element number.
            DisplayStatus6000("", element.LineNumber, element.ElementNumber, 0);
        }

        /// <summary>
        /// Public so callers outside this class can append to the same list that CreatePolon6000
        /// returns.
        /// </summary>
        public void AddNewPolon6000AppObjects(AppObject obj)
        {
            newPolon6000AppObjects.Add(obj);
        }

        /// <summary>
        /// Builds a TELSAP addressed line under module. It has zone number 0, an empty serial
        /// number, a Modbus configuration built from the logical line number with 0, and a
        /// description naming the module and the line.
        /// </summary>
        private Polon6000AddressedTELSAPLine CreatePolon6000TelsapAddressedLine(XmlPolonLine xmlLine,
            Polon6000CentralModule module)
        {
            BasePolonParameters basePolonParameters = new BasePolonParameters();
            // This is a separate configuration object, made with the same arguments as the one
            // stored on the setup line by the caller.
            Config6000ElemModbus config6000ElemModbus = Config6000ElemModbus.CreateModbusForLine(xmlLine.LogicalLineNumber, 0);
            basePolonParameters.Line = xmlLine.LogicalLineNumber;
            // Line and Nr both take the logical line number.
            basePolonParameters.Nr = xmlLine.LogicalLineNumber;
            basePolonParameters.SerialNumber = "";
            basePolonParameters.ZoneNb = 0;
            string description = module.Name + " " + module.Nb.ToString() + "/" +
                                 Translation.dictionary.Instance["Line"] +
                                 " "
                                 + xmlLine.LogicalLineNumber.ToString();
            basePolonParameters.Description = xmlLine.Description == null
                ? description
                : description + " " + xmlLine.Description;

            Polon6000AddressedTELSAPLine polonAddressedLine = new Polon6000AddressedTELSAPLine(module, config6000ElemModbus, basePolonParameters);
            // ConfigurationDescription keeps the raw setup description, even when it is null.
            polonAddressedLine.ConfigurationDescription = xmlLine.Description;
            // The line's Type from the setup becomes the type number, and Replace_detection is
            // copied as it stands.
            polonAddressedLine.AddressedLineTypeNumber = xmlLine.Type;
            polonAddressedLine.replaceDetection = xmlLine.Replace_detection;
            // The device type is resolved from the line alone; null is passed instead of the list
            // built so far.
            polonAddressedLine.DeviceType = Polon6000DeviceConfigurationHelper.GetDeviceType(polonAddressedLine, null);
            return polonAddressedLine;
        }

        /// <summary>
        /// Builds a plain addressed line in the same way as CreatePolon6000TelsapAddressedLine;
        /// only the created type differs.
        /// </summary>
        private Polon6000AddressedLine CreatePolon6000AddressedLine(XmlPolonLine xmlLine,
            Polon6000CentralModule module)
        {
            BasePolonParameters basePolonParameters = new BasePolonParameters();
            Config6000ElemModbus config6000ElemModbus = Config6000ElemModbus.CreateModbusForLine(xmlLine.LogicalLineNumber, 0);
            basePolonParameters.Line = xmlLine.LogicalLineNumber;
            basePolonParameters.Nr = xmlLine.LogicalLineNumber;
            basePolonParameters.SerialNumber = "";
            // Addressed lines carry zone number 0, so SetLogicalParent is not applied to them.
            basePolonParameters.ZoneNb = 0;
            string description = module.Name + " " + module.Nb.ToString() + "/" +
                                 Translation.dictionary.Instance["Line"] +
                                 " "
                                 + xmlLine.LogicalLineNumber;
            basePolonParameters.Description = xmlLine.Description == null
                ? description
                : description + " " + xmlLine.Description;

            Polon6000AddressedLine  polonAddressedLine = new Polon6000AddressedLine(module, config6000ElemModbus, basePolonParameters);
            polonAddressedLine.ConfigurationDescription = xmlLine.Description;
            polonAddressedLine.AddressedLineTypeNumber = xmlLine.Type;
            polonAddressedLine.replaceDetection = xmlLine.Replace_detection;
            polonAddressedLine.DeviceType = Polon6000DeviceConfigurationHelper.GetDeviceType(polonAddressedLine, null);
            return polonAddressedLine;
        }

        /// <summary>
        /// Builds a conventional line that, unlike addressed lines, carries a zone number, active
        /// and pre-reset flags, and a pre-reset delay. Its logical parent is then taken from that
        /// zone.
        /// </summary>
        private Polon6000ConventionalLine CreatePolon6000ConventionalLine(
            XmlPolonConventionalLine xmlLine, Polon6000CentralModule module)
        {
            Polon6000ConventionalLine polonConventionalLine = null;
            BasePolonParameters basePolonParameters = new BasePolonParameters();
            // Second argument 1, matching the value the caller stores on the setup entry.
            Config6000ElemModbus config6000ElemModbus = Config6000ElemModbus.CreateModbusForLine(xmlLine.LogicalLineNumber, 1);
            basePolonParameters.Line = xmlLine.LogicalLineNumber;
            basePolonParameters.Nr = xmlLine.LogicalLineNumber;
            basePolonParameters.SerialNumber = "";
            // The setup zone number is stored so that the logical-parent lookup below can match a
            // zone.
            basePolonParameters.ZoneNb = xmlLine.ZoneNumber;
            string description = module.Name + " " + module.Nb.ToString() + "/" +
                                 Translation.dictionary.Instance["Conventional line"] +
                                 " " + xmlLine.LogicalLineNumber.ToString();
            basePolonParameters.Description = xmlLine.Description == null
                ? description
                : description + " " + xmlLine.Description;

            polonConventionalLine = new Polon6000ConventionalLine(module, config6000ElemModbus, basePolonParameters);
            polonConventionalLine.ConfigurationDescription = xmlLine.Description;
            // Only the value 1 gives true; 0 or any other value gives false. The same holds for
            // isPrereset.
            polonConventionalLine.IsActive = xmlLine.isActive == 1;
            polonConventionalLine.IsPrereset = xmlLine.isPrereset == 1;
            // PreresetTime is read as seconds, so a value of 30 gives a TimeSpan of 30 seconds.
            polonConventionalLine.PreresetTimeSpan = TimeSpan.FromSeconds(xmlLine.PreresetTime);
            // Runs after the constructor, which receives basePolonParameters including the ZoneNb
            // lookup value. If no zone has that number, the line's own ParentId is returned.
            polonConventionalLine.LogicalParentID = SetLogicalParent(polonConventionalLine);
            polonConventionalLine.DeviceType = Polon6000DeviceConfigurationHelper.GetDeviceType(polonConventionalLine, null);

            return polonConventionalLine;
        }

        /// <summary>
        /// Maps a module name and output number, both as strings, to an output type code.
        /// </summary>
        private string GetOutput6000Type(string sName, string sOutputNb)
        {
            // sType: 1 - relay, 2 - potential
            string sType = "1";

            // Examples: "MKS-60" with output "3" or "4" gives "2"; "MKS-60" with output "1" gives
            // "1"; "MWS-60" gives "2" for every output number.
            if ((sName == "MKS-60" && (sOutputNb == "3" || sOutputNb == "4")) || sName == "MWS-60")
            {
                sType = "2";
            }

            return sType;
        }

        /// <summary>
        /// Dispatches one setup line element to its type-specific builder by the string in
        /// element.Type. A type that matches no case creates nothing and raises no error.
        /// </summary>
        private void AddElement_6000(long parentId, XmlPolonLineElement element)
        {
            switch (element.Type)
            {
                // All of these type codes share the generic fire detector builder, which adds the
                // element without any generated I/O.
                case "1":
                case "2":
                case "3":
                case "4":
                case "6":
                case "7":
                case "8":
                case "12":
                case "17":
                case "18":
                case "19":
                case "20":
                case "23":
                case "24":
                case "33":
                case "34":
                case "35":
                case "37":
                case "38":
                case "44":
                    AddPolonFireDetector_6000(parentId, element);
                    break;
                case "22":
                    Add_DUR4047_6000(parentId, element);
                    break;
                case "9":
                    Add_DOP_6001_6000(parentId, element);
                    break;
                case "5": //dodaj za ADC4001 (liniski temp. detektor)
                    AddPolonADC4001_6000(parentId, element);
                    break;
                case "16":
                    AddPolonACR4001_6000(parentId, element);
                    break;
                case "48":
                    AddROP4001_6000(parentId, element);
                    break;
                case "54":
                    AddROP4007_6000(parentId, element);
                    break;
                case "64": //dodaj za EKS4001 (prekin. opticki fasadni)
                    // An empty description is replaced with the translated model text, which the
                    // builder then stores as ConfigurationDescription. A null description is not
                    // equal to "", so it is left null. The same rule applies to each case below.
                    if (element.Description == "")
                        element.Description = Translation.dictionary.Instance["EKS4001"];
                    AddEKS4001_6000(parentId, element);
                    break;
                case "65":
                    if (element.Description == "")
                        element.Description = Translation.dictionary.Instance["EWS4001"];
                    AddEWS_6000(parentId, element);
                    break;
                case "66": //dodaj za EWK4001 (opticki detektor plamena)
                    if (element.Description == "")
                        element.Description = Translation.dictionary.Instance["EWK4001"];
                    AddEWK_6000(parentId, element);
                    break;
                case "67": //dodaj za EKS-6040 (opticki i temp. detektor)
                    if (element.Description == "")
                        element.Description = Translation.dictionary.Instance["EKS-6040"];
                    AddEKS6040(parentId, element);
                    break;
                case "68": //dodaj za EKS-6004 (opticki detektor)
                    if (element.Description == "")
                        element.Description = Translation.dictionary.Instance["EKS-6004"];
                    AddEKS6004(parentId, element);
                    break;
                case "69": //dodaj za EKS-6022 (opticki i temp. detektor, dvostruki senzor)
                    if (element.Description == "")
                        element.Description = Translation.dictionary.Instance["EKS-6022"];
                    AddEKS6022(parentId, element);
                    break;
                case "70": //dodaj za EKS-6044 (opticki i temp. detektor, cetverostruki senzor)
                    if (element.Description == "")
                        element.Description = Translation.dictionary.Instance["EKS-6044"];
                    AddEKS6044(parentId, element);
                    break;
                case "71": //dodaj za EKS-6202 (troelementni opticki i temp. detektor, cetverostruki senzor)
                    if (element.Description == "")
                        element.Description = Translation.dictionary.Instance["EKS-6202"];
                    AddEKS6202(parentId, element);
                    break;
                case "72": //dodaj za EKS-6400 (troelementni opticki i temp. detektor, cetverostruki senzor)
                    if (element.Description == "")
                        element.Description = Translation.dictionary.Instance["EKS-6400"];
                    AddEKS6400(parentId, element);
                    break;
                case "112": //dodaj za EKS-6222P (TELSiAP mode detektor)
                    if (element.Description == "")
                        element.Description = Translation.dictionary.Instance["EKS-6222P"];
                    AddEKS6222P(parentId, element);
                    break;
                case "80": //dodaj za SAL4001 (strujni element)
                    if (element.Description == "")
                        element.Description = Translation.dictionary.Instance["SAL4001"];
                    AddSAL_6000(parentId, element);
                    break;
                case "81": //dodaj za SAW-6001 (strujno zvucna sirena)
                    if (element.Description == "")
                        element.Description = Translation.dictionary.Instance["SAW-6001"];
                    AddSAW6001(parentId, element);
                    break;
                case "82": //dodaj za SAW-6006 (strujno zvucno-optička sirena)
                    if (element.Description == "")
                        element.Description = Translation.dictionary.Instance["SAW-6006"];
                    AddSAW6006(parentId, element);
                    break;
                case "96": //dodaj za UCS4000 (unverzalni strujni element)
                    if (element.Description == "")
                        element.Description = Translation.dictionary.Instance["UCS4000"];
                    AddUCS4000_6000(parentId, element);
                    break;
                case "97": //dodaj za UCS6000 (unverzalni strujni modul)
                    if (element.Description == "")
                        element.Description = Translation.dictionary.Instance["UCS6000"];
                    AddUCS6000_6000(parentId, element);
                    break;
                case "83": //dodaj za SAB6001 (strujna zvucna sirena, bez baterija)
                    if (element.Description == "")
                        element.Description = Translation.dictionary.Instance["SAB6001"];
                    AddSAB6001_6000(parentId, element);
                    break;
                case "84": //dodaj za SAB6006 (strujna zvucno-optička sirena, bez baterija)
                    if (element.Description == "")
                        element.Description = Translation.dictionary.Instance["SAB6006"];
                    AddSAB6006_6000(parentId, element);
                    break;
                case "101": //dodaj za CDG6000(linijski detektor gasa)
                    if (element.Description == "")
                        element.Description = Translation.dictionary.Instance["CDG6000"];
                    AddCDG6000(parentId, element);
                    break;
                case "100": //dodaj za mCDG6000(maliECO detektor gasa)
                    if (element.Description == "")
                        element.Description = Translation.dictionary.Instance["mCDG6000"];
                    AddSmallCDG6000(parentId, element);
                    break;
                case "102": //dodaj za IGNIS-2500 (optički analogni plamenik)
                    if (element.Description == "")
                        element.Description = Translation.dictionary.Instance["IGNIS-2500"];
                    AddIgnis2500_6000(parentId, element);
                    break;
                case "103": //dodaj za PZB-6000 (pozarni zonski blok)
                    if (element.Description == "")
                        element.Description = Translation.dictionary.Instance["PZB-6000"];
                    AddPZB_6000(parentId, element);
                    break;
                case "85": //dodaj za SAW-3001/42 (strujno zvucna sirena)
                    if (element.Description == "")
                        element.Description = "SAW-3001";
                    AddSAW3001(parentId, element);
                    break;
                case "86": //dodaj za SAW-3006/42 (strujno zvucno-optička sirena)
                    if (element.Description == "")
                        element.Description = "SAW-3006";
                    AddSAW3006(parentId, element);
                    break;
                case "87": //dodaj za SAB-3001/42 (strujna zvucna sirena, bez baterija)
                    if (element.Description == "")
                        element.Description = "SAB-3001";
                    AddSAB3001(parentId, element);
                    break;
                case "88": //dodaj za SAB-3006/42 (strujna zvucno-optička sirena, bez baterija)
                    if (element.Description == "")
                        element.Description = "SAB-3006";
                    AddSAB3006(parentId, element);
                    break;
            }
        }

        /// <summary>
        /// Follows the shared builder pattern: save the setup description, replace it with
        /// ExpandedName(), build the object, set its logical parent and device type, name it, then
        /// add the object followed by its zone-linked I/O.
        /// </summary>
        private void AddSAW3001(long parentId, XmlPolonLineElement element)
        {
            string strDescription = element.Description;
            // This overwrites the setup element itself, so anything reading element.Description
            // afterwards, including the constructor below, sees the expanded name.
            element.Description = element.ExpandedName();

            Polon6000_SAW3001 newPolon6000ProtoTypeElement =
                new Polon6000_SAW3001(parentId, element);
            // The description saved before expansion (possibly the default set in AddElement_6000)
            // becomes ConfigurationDescription.
            newPolon6000ProtoTypeElement.ConfigurationDescription = strDescription;
            newPolon6000ProtoTypeElement.LogicalParentID = SetLogicalParent(newPolon6000ProtoTypeElement);
            // The device type must be set before SetNameOnLinearElement, because the generated
            // name includes elem.DeviceType.
            newPolon6000ProtoTypeElement.DeviceType =
                Polon6000DeviceConfigurationHelper.GetDeviceType(newPolon6000ProtoTypeElement, null);

            SetNameOnLinearElement(newPolon6000ProtoTypeElement, element.Description);

            newPolon6000AppObjects.Add(newPolon6000ProtoTypeElement);
            // The I/O is added after the element, so its device types are resolved against a list
            // that already holds the element. UpdateDeviceTypeIO drops any generated entries that
            // are not IPolon6000Element.
            newPolon6000AppObjects.AddRange(
                UpdateDeviceTypeIO(newPolon6000ProtoTypeElement.GenerateIOWithZones(
                    SelectZones(element), newPolon6000ProtoTypeElement, element)));
        }

        /// <summary>
        /// Same steps as AddSAW3001, for the SAW3006 element type.
        /// </summary>
        private void AddSAW3006(long parentId, XmlPolonLineElement element)
        {
            string strDescription = element.Description;
            element.Description = element.ExpandedName();

            Polon6000_SAW3006 newPolon6000ProtoTypeElement =
                new Polon6000_SAW3006(parentId, element);
            newPolon6000ProtoTypeElement.ConfigurationDescription = strDescription;
            newPolon6000ProtoTypeElement.LogicalParentID = SetLogicalParent(newPolon6000ProtoTypeElement);
            newPolon6000ProtoTypeElement.DeviceType =
                Polon6000DeviceConfigurationHelper.GetDeviceType(newPolon6000ProtoTypeElement, null);

            SetNameOnLinearElement(newPolon6000ProtoTypeElement, element.Description);

            newPolon6000AppObjects.Add(newPolon6000ProtoTypeElement);
            newPolon6000AppObjects.AddRange(
                UpdateDeviceTypeIO(newPolon6000ProtoTypeElement.GenerateIOWithZones(
                    SelectZones(element), newPolon6000ProtoTypeElement, element)));
        }

        /// <summary>
        /// Same steps as AddSAW3001, for the SAB3001 element type.
        /// </summary>
        private void AddSAB3001(long parentId, XmlPolonLineElement element)
        {
            string strDescription = element.Description;
            element.Description = element.ExpandedName();
            Polon6000_SAB3001 newPolon6000ProtoTypeElement =
                new Polon6000_SAB3001(parentId, element);
            newPolon6000ProtoTypeElement.ConfigurationDescription = strDescription;
            newPolon6000ProtoTypeElement.LogicalParentID = SetLogicalParent(newPolon6000ProtoTypeElement);
            newPolon6000ProtoTypeElement.DeviceType =
                Polon6000DeviceConfigurationHelper.GetDeviceType(newPolon6000ProtoTypeElement, null);

            SetNameOnLinearElement(newPolon6000ProtoTypeElement, element.Description);

            newPolon6000AppObjects.Add(newPolon6000ProtoTypeElement);
            newPolon6000AppObjects.AddRange(
                UpdateDeviceTypeIO(newPolon6000ProtoTypeElement.GenerateIOWithZones(
                    SelectZones(element), newPolon6000ProtoTypeElement, element)));
        }
        
        /// <summary>
        /// Same steps as AddSAW3001, for the SAB3006 element type.
        /// </summary>
        private void AddSAB3006(long parentId, XmlPolonLineElement element)
        {
            string strDescription = element.Description;
            element.Description = element.ExpandedName();

            Polon6000_SAB3006 newPolon6000ProtoTypeElement =
                new Polon6000_SAB3006(parentId, element);
            newPolon6000ProtoTypeElement.ConfigurationDescription = strDescription;
            newPolon6000ProtoTypeElement.LogicalParentID = SetLogicalParent(newPolon6000ProtoTypeElement);
            newPolon6000ProtoTypeElement.DeviceType =
                Polon6000DeviceConfigurationHelper.GetDeviceType(newPolon6000ProtoTypeElement, null);

            SetNameOnLinearElement(newPolon6000ProtoTypeElement, element.Description);

            newPolon6000AppObjects.Add(newPolon6000ProtoTypeElement);
            newPolon6000AppObjects.AddRange(
                UpdateDeviceTypeIO(newPolon6000ProtoTypeElement.GenerateIOWithZones(
                    SelectZones(element), newPolon6000ProtoTypeElement, element)));
        }

        /// <summary>
        /// Copies the CRC, bus settings and timers from the setup onto the central object and sets
        /// its translated device type. The cast to Polon6000 holds because the only caller passes a
        /// Polon6000.
        /// </summary>
        private Polon6000 SetCentralParameters(AppObject centralPolon6000)
        {
            ((Polon6000) centralPolon6000).CRC = setupSystem.CRCValue;

            Polon6000Bus polonBus =
                new Polon6000Bus(setupSystem.PolonBus); //ovde setuj parametre za polonsktu configuration!
            ((Polon6000) centralPolon6000).PolonBus = polonBus;
            Polon6000Timers polonTimers =
                new Polon6000Timers(setupSystem.PolonTimers); //ovde setuj parametre za timere!
            ((Polon6000) centralPolon6000).PolonTimers = polonTimers;

            ((Polon6000) centralPolon6000).DeviceType = Translation.dictionary.Instance["Polon6000Central"];
            // Returns the same instance it received, now filled in.
            return (Polon6000) centralPolon6000;
        }

        /// <summary>
        /// Creates one zone under parentId, adds it both to the result list and to the zone lookup
        /// list, and reports its Id through zoneId. It always returns true. A zone added through
        /// this public method can be found by every later zone lookup.
        /// </summary>
        public bool AddPolon6000Zone(XmlPolonZone setupZone, long parentId, ref long zoneId)
        {
            Polon6000Zone newZone6000 = new Polon6000Zone(setupZone, parentId);
            newZone6000.DeviceType = Polon6000DeviceConfigurationHelper.GetDeviceType(newZone6000,null);
            newPolon6000AppObjects.Add(newZone6000);
            // Without this second list entry, SetLogicalParent and SetNameOnLinearElement could
            // not find the zone.
            newPolon6000LogicalZoneParents.Add(newZone6000);
            
            zoneId = newZone6000.Id;
            return true;
        }

        /// <summary>
        /// Picks the module class from the setup's ModuleType string and returns null for any type
        /// not listed. Every module is named from the module name and its number, and gets the
        /// Modbus configuration built from the setup module.
        /// </summary>
        private Polon6000CentralModule CreateCentralModule6000(long parentId, ref long id, XmlPolonModule xmlData)
        {
            string moduleName =
                P6000CentralModuleType.GetModuleName(xmlData.ModuleType); //odgovara trenutnoj konfiguraciji Polona
            Config6000ElemModbus config6000ElemModbus =
                Config6000ElemModbus.XMLCreateModbusForCentralModule(xmlData);
            Polon6000CentralModule polon6000CentralModule = null;

            // Example: module name "N" and ModuleNumber 4 give the name and
            // ConfigurationDescription "N 4".
            int modNumber = Convert.ToInt32(xmlData.ModuleNumber);
            switch (xmlData.ModuleType)
            {
                // Type 16 is the only type that also copies the four PSO settings from the setup
                // module.
                case "16": //PS60
                    polon6000CentralModule = new PolonPS60_6000(moduleName + " " + modNumber, parentId, modNumber,
                        config6000ElemModbus);
                    polon6000CentralModule.ModuleType = xmlData.ModuleType;
                    ((PolonPS60_6000) polon6000CentralModule).PSOFilteringStart = xmlData.PSOFilteringStart;
                    ((PolonPS60_6000) polon6000CentralModule).PSOMasterBlock = xmlData.PSOMasterBlock;
                    ((PolonPS60_6000) polon6000CentralModule).PSOMasterCommit = xmlData.PSOMasterCommit;
                    ((PolonPS60_6000) polon6000CentralModule).PSOMasterErase = xmlData.PSOMasterErase;
                    break;
                case "17":
                    polon6000CentralModule = new PolonMSR60_6000(moduleName + " " + modNumber, parentId, modNumber,
                        config6000ElemModbus);
                    break;
                case "18":
                    polon6000CentralModule = new PolonMCS60_6000(moduleName + " " + modNumber, parentId, modNumber,
                        config6000ElemModbus);
                    break;
                case "64":
                    polon6000CentralModule = new PolonMLD61_6000(moduleName + " " + modNumber, parentId, modNumber,
                        config6000ElemModbus);
                    break;
                case "65":
                    polon6000CentralModule = new PolonMLD62_6000(moduleName + " " + modNumber, parentId, modNumber,
                        config6000ElemModbus);
                    break;
                case "79":
                    polon6000CentralModule = new PolonMLK60_6000(moduleName + " " + modNumber, parentId, modNumber,
                        config6000ElemModbus);
                    break;
                case "80":
                    polon6000CentralModule = new PolonMKS60_6000(moduleName + " " + modNumber, parentId, modNumber,
                        config6000ElemModbus);
                    break;
                case "81":
                    polon6000CentralModule = new PolonMWS60_6000(moduleName + " " + modNumber, parentId, modNumber,
                        config6000ElemModbus);
                    break;
                case "82":
                    polon6000CentralModule = new PolonMWK60_6000(moduleName + " " + modNumber, parentId, modNumber,
                        config6000ElemModbus);
                    break;
                case "83":
                    polon6000CentralModule = new PolonMPK60_6000(moduleName + " " + modNumber, parentId, modNumber,
                        config6000ElemModbus);
                    break;
                case "128":
                    polon6000CentralModule = new PolonMPW61_6000(moduleName + " " + modNumber, parentId, modNumber,
                        config6000ElemModbus);
                    break;
                // Types 177, 74 and 75 also receive the whole setup module in their constructors.
                case "177":
                    polon6000CentralModule = new PolonMZP60_6000(moduleName + " " + modNumber, parentId, modNumber,
                        config6000ElemModbus, xmlData);
                    break;
                case "74":
                    polon6000CentralModule = new PolonMLT61_6000(moduleName + " " + modNumber, parentId, modNumber,
                        config6000ElemModbus, xmlData);
                    break;
                case "75":
                    polon6000CentralModule = new PolonMLT62_6000(moduleName + " " + modNumber, parentId, modNumber,
                        config6000ElemModbus, xmlData);
                    break;
            }

            // The common properties are applied only when a module was created. For type 16 this
            // sets ModuleType a second time, to the same value.
            if (polon6000CentralModule != null)
            {
                polon6000CentralModule.DeviceType = P6000CentralModuleType.GetModuleName(xmlData.ModuleType);
                polon6000CentralModule.ModuleType = xmlData.ModuleType;
                polon6000CentralModule.ConfigurationDescription = moduleName + " " + modNumber;
                // The module records its setup Node value, which is also the value that matched it
                // to its parent node.
                polon6000CentralModule.NodeNb = xmlData.Node; //add node number
            }


            return polon6000CentralModule;
        }

        /// <summary>
        /// Builds a module input named from the module and input number plus any description. It is
        /// linked to the first zone in the result list whose Nb equals the input's ZoneNumber, and
        /// gets Id 0 as its zone when no zone matches.
        /// </summary>
        private Polon6000InputControl CreateCentralInput6000(XmlPolonModuleInput moduleInput, long parentId,
            int moduleNumber, string moduleName)
        {
            string strName = moduleName + " " + moduleNumber.ToString() + "/" +
                             Translation.dictionary.Instance["Input"] + " " + moduleInput.InputNumber.ToString();

            if (!string.IsNullOrEmpty(moduleInput.Description))
            {
                strName += " " + moduleInput.Description;
            }

            // Searches the whole result list for Polon6000Zone objects, so every zone must already
            // have been added, which CreatePolon6000 ensures by building zones first.
            AppObject zoneOfInput = newPolon6000AppObjects.Cast<AppObject>()
                .Where(ao => ao is Polon6000Zone && ((ao as Polon6000Zone).Nb == moduleInput.ZoneNumber))
                .FirstOrDefault();

            //if input is in zone add zone description in name
            if (moduleInput.Mode == "3" && zoneOfInput != null)
            {
                // Example: "M 2/<Input> 1 Hall" with Mode "3" and zone name "Z5" becomes "M
                // 2/<Input> 1 Hall-Z5". Other modes never add the zone name.
                strName += "-" + zoneOfInput.Name;
            }

            Polon6000InputControl input6000 = new Polon6000InputControl(strName, moduleInput.InputNumber,
               parentId, moduleNumber, PolonIOType.Input, moduleInput, zoneOfInput != null ? zoneOfInput.Id : 0);
            input6000.DeviceType = Polon6000DeviceConfigurationHelper.GetDeviceType(input6000, newPolon6000AppObjects);
            // ConfigurationDescription receives the full generated name, including any zone
            // suffix.
            input6000.ConfigurationDescription = strName;

            return input6000;
        }

        /// <summary>
        /// sType "1" adds a relay output, "2" a potential output, and any other value adds nothing.
        /// Both kinds pass 0 as the second constructor argument, with loopNb and outNb after the
        /// parent.
        /// </summary>
        private void AddCentralOutput6000(long parentId, int loopNb, int outNb, string sName, string sType, Config6000ElemModbus config6000ElemModbus)
        {
            if (sType == "1")
                newPolon6000AppObjects.Add(new Polon6000CentralOutputRelay(sName, 0, parentId, loopNb, outNb, PolonIOType.Relay, config6000ElemModbus));
            else if (sType == "2")
                newPolon6000AppObjects.Add(new Polon6000CentralOutputPotential(sName, 0, parentId, loopNb, outNb, PolonIOType.Potential, config6000ElemModbus));
        }

        /// <summary>
        /// Returns the Id of the first built zone whose Nb equals the element's ZoneNb, or falls
        /// back to the element's own ParentId. Example: ZoneNb 7 with a zone numbered 7 gives that
        /// zone's Id. ZoneNb 7 with no such zone gives the line or module Id.
        /// </summary>
        private long SetLogicalParent(IInPolon6000Zone linearElement)
        {
            long parentId = linearElement.ParentId;
            Polon6000Zone zone = newPolon6000LogicalZoneParents.Where(x => x.Nb == linearElement.ZoneNb)
                .FirstOrDefault();
            if (zone != null)
            {
                parentId = zone.Id;
            }

            return parentId;
        }

        /// <summary>
        /// Builds the display name from the matching zone's name (when found), DeviceType,
        /// LoopNb/Nb and the description. DeviceType must already be set by the caller.
        /// </summary>
        private void SetNameOnLinearElement(Polon6000BaseLinearElement elem, string desc)
        {
            Polon6000Zone zone = newPolon6000LogicalZoneParents.Where(x => x.Nb == elem.ZoneNb)
                .FirstOrDefault();
            if (zone != null)
            {
                // Example: zone "Hall", DeviceType "T", LoopNb 2, Nb 15 and desc "Door" give "Hall
                // T 2/15 Door". With no matching zone this gives "T 2/15 Door", and an empty desc
                // drops the trailing part.
                elem.Name = zone.Name + " " +
                            elem.DeviceType + " " + elem.LoopNb.ToString() + "/" + elem.Nb.ToString() +
                            (!string.IsNullOrEmpty(desc) ? " " + desc : "");
            }
            else
            {
                elem.Name = "" + elem.DeviceType + " " + elem.LoopNb.ToString() + "/" + elem.Nb.ToString() +
                            (!string.IsNullOrEmpty(desc) ? " " + desc : "");
            }
        }

        /// <summary>
        /// Shared builder for the many detector type codes listed in AddElement_6000. It adds only
        /// the element itself and no generated I/O.
        /// </summary>
        private void AddPolonFireDetector_6000(long parentId, XmlPolonLineElement element)
        {
            string strDecsription = element.Description;
            element.Description = element.ExpandedName();
            
            Polon6000FireDetector newFire6000Detector = new Polon6000FireDetector(parentId, element);
            newFire6000Detector.ConfigurationDescription = strDecsription;
            newFire6000Detector.LogicalParentID = SetLogicalParent(newFire6000Detector);
            newFire6000Detector.DeviceType = Polon6000DeviceConfigurationHelper.GetDeviceType(newFire6000Detector, null);

            SetNameOnLinearElement(newFire6000Detector, element.Description);

            newPolon6000AppObjects.Add(newFire6000Detector);
        }

        /// <summary>
        /// Same steps as the fire detector builder for type 22: no I/O objects are generated.
        /// </summary>
        private void Add_DUR4047_6000(long parentId, XmlPolonLineElement element)
        {
            string strDecsription = element.Description;
            element.Description = element.ExpandedName();

            Polon6000DUR4047 newDUR4047_6000 = new Polon6000DUR4047(parentId, element);
            newDUR4047_6000.ConfigurationDescription = strDecsription;
            newDUR4047_6000.LogicalParentID = SetLogicalParent(newDUR4047_6000);
            newDUR4047_6000.DeviceType = Polon6000DeviceConfigurationHelper.GetDeviceType(newDUR4047_6000, null);

            SetNameOnLinearElement(newDUR4047_6000, element.Description);

            newPolon6000AppObjects.Add(newDUR4047_6000);
        }

        /// <summary>
        /// Same steps for type 9, which also adds only the element.
        /// </summary>
        private void Add_DOP_6001_6000(long parentId, XmlPolonLineElement element)
        {
            string strDecsription = element.Description;
            element.Description = element.ExpandedName();

            Polon6000DOP6001 newDOP_6001_6000 = new Polon6000DOP6001(parentId, element);
            newDOP_6001_6000.ConfigurationDescription = strDecsription;
            newDOP_6001_6000.LogicalParentID = SetLogicalParent(newDOP_6001_6000);
            newDOP_6001_6000.DeviceType = Polon6000DeviceConfigurationHelper.GetDeviceType(newDOP_6001_6000, null);

            SetNameOnLinearElement(newDOP_6001_6000, element.Description);

            newPolon6000AppObjects.Add(newDOP_6001_6000);
        }

        /// <summary>
        /// Same steps for type 5, adding only the element.
        /// </summary>
        private void AddPolonADC4001_6000(long parentId, XmlPolonLineElement element)
        {
            string strDecsription = element.Description;
            element.Description = element.ExpandedName();

            PolonADC4001_6000 newADC4001_6000 = new PolonADC4001_6000(parentId, element);
            newADC4001_6000.ConfigurationDescription = strDecsription;
            newADC4001_6000.LogicalParentID = SetLogicalParent(newADC4001_6000);
            newADC4001_6000.DeviceType = Polon6000DeviceConfigurationHelper.GetDeviceType(newADC4001_6000, null);

            SetNameOnLinearElement(newADC4001_6000, element.Description);

            newPolon6000AppObjects.Add(newADC4001_6000);
        }

        /// <summary>
        /// Same steps for type 16, adding only the element.
        /// </summary>
        private void AddPolonACR4001_6000(long parentId, XmlPolonLineElement element)
        {
            string strDecsription = element.Description;
            element.Description = element.ExpandedName();

            PolonACR4001_6000 newACR4001_6000 = new PolonACR4001_6000(parentId, element);
            newACR4001_6000.ConfigurationDescription = strDecsription;
            newACR4001_6000.LogicalParentID = SetLogicalParent(newACR4001_6000);
            newACR4001_6000.DeviceType = Polon6000DeviceConfigurationHelper.GetDeviceType(newACR4001_6000, null);

            SetNameOnLinearElement(newACR4001_6000, element.Description);

            newPolon6000AppObjects.Add(newACR4001_6000);
        }

        /// <summary>
        /// Same steps for type 48, adding only the element.
        /// </summary>
        private void AddROP4001_6000(long parentId, XmlPolonLineElement element)
        {
            string strDecsription = element.Description;
            element.Description = element.ExpandedName();

            PolonROP4001_6000 newROP4001_6000 = new PolonROP4001_6000(parentId, element);
            newROP4001_6000.ConfigurationDescription = strDecsription;
            newROP4001_6000.LogicalParentID = SetLogicalParent(newROP4001_6000);
            newROP4001_6000.DeviceType = Polon6000DeviceConfigurationHelper.GetDeviceType(newROP4001_6000, null);

            SetNameOnLinearElement(newROP4001_6000, element.Description);

            newPolon6000AppObjects.Add(newROP4001_6000);
        }

        /// <summary>
        /// Same steps for type 54, adding only the element.
        /// </summary>
        private void AddROP4007_6000(long parentId, XmlPolonLineElement element)
        {
            string strDecsription = element.Description;
            element.Description = element.ExpandedName();

            PolonROP4007_6000 newROP4007_6000 = new PolonROP4007_6000(parentId, element);
            newROP4007_6000.ConfigurationDescription = strDecsription;
            newROP4007_6000.LogicalParentID = SetLogicalParent(newROP4007_6000);
            newROP4007_6000.DeviceType = Polon6000DeviceConfigurationHelper.GetDeviceType(newROP4007_6000, null);

            SetNameOnLinearElement(newROP4007_6000, element.Description);

            newPolon6000AppObjects.Add(newROP4007_6000);
        }

        /// <summary>
        /// Sets DeviceType on each generated I/O object and returns those objects as a new array.
        /// Null or empty input gives an empty array, never null, so AddRange at the call sites
        /// always has an array to add.
        /// </summary>
        private AppObject[] UpdateDeviceTypeIO(AppObject[] array)
        {
            List<AppObject> listIO = new List<AppObject>();
            if (array == null)
            {
                return listIO.ToArray();
            }

            if (array.Length == 0)
            {
                return listIO.ToArray();
            }

            for (int ix = 0; ix < array.Length; ix++)
            {
                // Entries that are not IPolon6000Element are left out of the result, so they never
                // reach the output list.
                if (array[ix] is IPolon6000Element)
                {
                    ((IPolon6000Element) array[ix]).DeviceType = Polon6000DeviceConfigurationHelper.GetDeviceType(
                        (IPolon6000Element) array[ix], newPolon6000AppObjects);
                    listIO.Add(array[ix]);
                }
            }

            return listIO.ToArray();
        }

        /// <summary>
        /// Uses GenerateIO without zone selection, unlike most builders with I/O here, and adds
        /// whatever it returns after the element.
        /// </summary>
        private void AddEWS_6000(long parentId, XmlPolonLineElement element)
        {
            string strDescription = element.Description;
            element.Description = element.ExpandedName();

            PolonEWS4001_6000 newEWS4001_6000 = new PolonEWS4001_6000(parentId, element);
            newEWS4001_6000.ConfigurationDescription = strDescription;
            newEWS4001_6000.LogicalParentID = SetLogicalParent(newEWS4001_6000);
            newEWS4001_6000.DeviceType = Polon6000DeviceConfigurationHelper.GetDeviceType(newEWS4001_6000, null);

            SetNameOnLinearElement(newEWS4001_6000, element.Description);

            newPolon6000AppObjects.Add(newEWS4001_6000);
            newPolon6000AppObjects.AddRange(
                UpdateDeviceTypeIO(
                    newEWS4001_6000.GenerateIO(newEWS4001_6000, element)));
        }

        /// <summary>
        /// Same steps as AddEKS4001_6000; the I/O gets the zones matched to the element's inputs.
        /// </summary>
        private void AddEWK_6000(long parentId, XmlPolonLineElement element)
        {
            string strDescription = element.Description;
            element.Description = element.ExpandedName();

            PolonEWK4001_6000 newEWK4001_6000 = new PolonEWK4001_6000(parentId, element);
            newEWK4001_6000.ConfigurationDescription = strDescription;
            newEWK4001_6000.LogicalParentID = SetLogicalParent(newEWK4001_6000);
            newEWK4001_6000.DeviceType = Polon6000DeviceConfigurationHelper.GetDeviceType(newEWK4001_6000, null);

            SetNameOnLinearElement(newEWK4001_6000, element.Description);

            newPolon6000AppObjects.Add(newEWK4001_6000);
            newPolon6000AppObjects.AddRange(
                UpdateDeviceTypeIO(
                    newEWK4001_6000.GenerateIOWithZones(
                        SelectZones(element), newEWK4001_6000, element)));
        }

        /// <summary>
        /// Builds the element for type 64, then its I/O with the zones that SelectZones matches to
        /// the element's inputs.
        /// </summary>
        private void AddEKS4001_6000(long parentId, XmlPolonLineElement element)
        {
            string strDescription = element.Description;
            element.Description = element.ExpandedName();

            PolonEKS4001_6000 newEKS4001_6000 = new PolonEKS4001_6000(parentId, element);
            newEKS4001_6000.ConfigurationDescription = strDescription;
            newEKS4001_6000.LogicalParentID = SetLogicalParent(newEKS4001_6000);
            newEKS4001_6000.DeviceType = Polon6000DeviceConfigurationHelper.GetDeviceType(newEKS4001_6000, null);

            SetNameOnLinearElement(newEKS4001_6000, element.Description);

            newPolon6000AppObjects.Add(newEKS4001_6000);
            newPolon6000AppObjects.AddRange(
                UpdateDeviceTypeIO(
                    newEKS4001_6000.GenerateIOWithZones(
                        SelectZones(element), newEKS4001_6000, element)));
        }

        /// <summary>
        /// Same steps as AddEKS4001_6000, for type 67.
        /// </summary>
        private void AddEKS6040(long parentId, XmlPolonLineElement element)
        {
            string strDescription = element.Description;
            element.Description = element.ExpandedName();

            PolonEKS6040 newEKS6040 = new PolonEKS6040(parentId, element);
            newEKS6040.ConfigurationDescription = strDescription;
            newEKS6040.LogicalParentID = SetLogicalParent(newEKS6040);
            newEKS6040.DeviceType = Polon6000DeviceConfigurationHelper.GetDeviceType(newEKS6040, null);

            SetNameOnLinearElement(newEKS6040, element.Description);

            newPolon6000AppObjects.Add(newEKS6040);
            newPolon6000AppObjects.AddRange(
                UpdateDeviceTypeIO(
                    newEKS6040.GenerateIOWithZones(
                        SelectZones(element), newEKS6040, element)));
        }

        /// <summary>
        /// Same steps, but the I/O comes from GenerateIO without zone selection.
        /// </summary>
        private void AddEKS6004(long parentId, XmlPolonLineElement element)
        {
            string strDescription = element.Description;
            element.Description = element.ExpandedName();

            PolonEKS6004 newEKS6004 = new PolonEKS6004(parentId, element);
            newEKS6004.ConfigurationDescription = strDescription;
            newEKS6004.LogicalParentID = SetLogicalParent(newEKS6004);
            newEKS6004.DeviceType = Polon6000DeviceConfigurationHelper.GetDeviceType(newEKS6004, null);

            SetNameOnLinearElement(newEKS6004, element.Description);

            newPolon6000AppObjects.Add(newEKS6004);
            newPolon6000AppObjects.AddRange(
                UpdateDeviceTypeIO(newEKS6004.GenerateIO(newEKS6004, element)));
        }

        /// <summary>
        /// Same steps as AddEKS4001_6000, for type 69.
        /// </summary>
        private void AddEKS6022(long parentId, XmlPolonLineElement element)
        {
            string strDescription = element.Description;
            element.Description = element.ExpandedName();

            PolonEKS6022 newEKS6022 = new PolonEKS6022(parentId, element);
            newEKS6022.ConfigurationDescription = strDescription;
            newEKS6022.LogicalParentID = SetLogicalParent(newEKS6022);
            newEKS6022.DeviceType = Polon6000DeviceConfigurationHelper.GetDeviceType(newEKS6022, null);

            SetNameOnLinearElement(newEKS6022, element.Description);

            newPolon6000AppObjects.Add(newEKS6022);
            newPolon6000AppObjects.AddRange(
                UpdateDeviceTypeIO(
                    newEKS6022.GenerateIOWithZones(
                        SelectZones(element), newEKS6022, element)));
        }

        /// <summary>
        /// Same steps as AddEKS4001_6000, for type 70.
        /// </summary>
        private void AddEKS6044(long parentId, XmlPolonLineElement element)
        {
            string strDescription = element.Description;
            element.Description = element.ExpandedName();

            PolonEKS6044 newEKS6044 = new PolonEKS6044(parentId, element);
            newEKS6044.ConfigurationDescription = strDescription;
            newEKS6044.LogicalParentID = SetLogicalParent(newEKS6044);
            newEKS6044.DeviceType = Polon6000DeviceConfigurationHelper.GetDeviceType(newEKS6044, null);

            SetNameOnLinearElement(newEKS6044, element.Description);

            newPolon6000AppObjects.Add(newEKS6044);
            newPolon6000AppObjects.AddRange(
                UpdateDeviceTypeIO(
                    newEKS6044.GenerateIOWithZones(
                        SelectZones(element), newEKS6044, element)));
        }

        /// <summary>
        /// Same steps as AddEKS4001_6000, for type 71.
        /// </summary>
        private void AddEKS6202(long parentId, XmlPolonLineElement element)
        {
            string strDescription = element.Description;
            element.Description = element.ExpandedName();

            PolonEKS6202 newEKS6202 = new PolonEKS6202(parentId, element);
            newEKS6202.ConfigurationDescription = strDescription;
            newEKS6202.LogicalParentID = SetLogicalParent(newEKS6202);
            newEKS6202.DeviceType = Polon6000DeviceConfigurationHelper.GetDeviceType(newEKS6202, null);

            SetNameOnLinearElement(newEKS6202, element.Description);

            newPolon6000AppObjects.Add(newEKS6202);
            newPolon6000AppObjects.AddRange(
                UpdateDeviceTypeIO(
                    newEKS6202.GenerateIOWithZones(
                        SelectZones(element), newEKS6202, element)));
        }

        /// <summary>
        /// Same steps as AddEKS4001_6000, for type 72.
        /// </summary>
        private void AddEKS6400(long parentId, XmlPolonLineElement element)
        {
            string strDescription = element.Description;
            element.Description = element.ExpandedName();

            PolonEKS6400 newEKS6400 = new PolonEKS6400(parentId, element);
            newEKS6400.ConfigurationDescription = strDescription;
            newEKS6400.LogicalParentID = SetLogicalParent(newEKS6400);
            newEKS6400.DeviceType = Polon6000DeviceConfigurationHelper.GetDeviceType(newEKS6400, null);

            SetNameOnLinearElement(newEKS6400, element.Description);

            newPolon6000AppObjects.Add(newEKS6400);
            newPolon6000AppObjects.AddRange(
                UpdateDeviceTypeIO(
                    newEKS6400.GenerateIOWithZones(
                        SelectZones(element), newEKS6400, element)));
        }

        /// <summary>
        /// Same steps as AddEKS4001_6000, for type 112.
        /// </summary>
        private void AddEKS6222P(long parentId, XmlPolonLineElement element)
        {
            string strDescription = element.Description;
            element.Description = element.ExpandedName();

            PolonEKS6222P newEKS6222P = new PolonEKS6222P(parentId, element);
            newEKS6222P.ConfigurationDescription = strDescription;
            newEKS6222P.LogicalParentID = SetLogicalParent(newEKS6222P);
            newEKS6222P.DeviceType = Polon6000DeviceConfigurationHelper.GetDeviceType(newEKS6222P, null);

            SetNameOnLinearElement(newEKS6222P, element.Description);

            newPolon6000AppObjects.Add(newEKS6222P);
            newPolon6000AppObjects.AddRange(
                UpdateDeviceTypeIO(
                    newEKS6222P.GenerateIOWithZones(
                        SelectZones(element), newEKS6222P, element)));
        }

        /// <summary>
        /// Same steps, but the I/O comes from GenerateIO without zone selection.
        /// </summary>
        private void AddSAL_6000(long parentId, XmlPolonLineElement element)
        {
            string strDescription = element.Description;
            element.Description = element.ExpandedName();

            PolonSAL4001_6000 newSAL4001_6000 = new PolonSAL4001_6000(parentId, element);
            newSAL4001_6000.ConfigurationDescription = strDescription;
            newSAL4001_6000.LogicalParentID = SetLogicalParent(newSAL4001_6000);
            newSAL4001_6000.DeviceType = Polon6000DeviceConfigurationHelper.GetDeviceType(newSAL4001_6000, null);

            SetNameOnLinearElement(newSAL4001_6000, element.Description);

            newPolon6000AppObjects.Add(newSAL4001_6000);
            newPolon6000AppObjects.AddRange(UpdateDeviceTypeIO(newSAL4001_6000.GenerateIO(newSAL4001_6000, element)));
        }

        /// <summary>
        /// Same steps, with I/O from GenerateIO and no zone selection.
        /// </summary>
        private void AddSAW6001(long parentId, XmlPolonLineElement element)
        {
            string strDescription = element.Description;
            element.Description = element.ExpandedName();

            PolonSAW6001 newSAW6001 = new PolonSAW6001(parentId, element);
            newSAW6001.ConfigurationDescription = strDescription;
            newSAW6001.LogicalParentID = SetLogicalParent(newSAW6001);
            newSAW6001.DeviceType = Polon6000DeviceConfigurationHelper.GetDeviceType(newSAW6001, null);

            SetNameOnLinearElement(newSAW6001, element.Description);

            newPolon6000AppObjects.Add(newSAW6001);
            newPolon6000AppObjects.AddRange(UpdateDeviceTypeIO(newSAW6001.GenerateIO(newSAW6001, element)));
        }

        /// <summary>
        /// Same steps as AddSAW6001, for type 82.
        /// </summary>
        private void AddSAW6006(long parentId, XmlPolonLineElement element)
        {
            string strDescription = element.Description;
            element.Description = element.ExpandedName();

            PolonSAW6006 newSAW6006 = new PolonSAW6006(parentId, element);
            newSAW6006.ConfigurationDescription = strDescription;
            newSAW6006.LogicalParentID = SetLogicalParent(newSAW6006);
            newSAW6006.DeviceType = Polon6000DeviceConfigurationHelper.GetDeviceType(newSAW6006, null);

            SetNameOnLinearElement(newSAW6006, element.Description);

            newPolon6000AppObjects.Add(newSAW6006);
            newPolon6000AppObjects.AddRange(UpdateDeviceTypeIO(newSAW6006.GenerateIO(newSAW6006, element)));
        }

        /// <summary>
        /// Same steps as AddEKS4001_6000, with zone-linked I/O, for type 96.
        /// </summary>
        private void AddUCS4000_6000(long parentId, XmlPolonLineElement element)
        {
            string strDescription = element.Description;
            element.Description = element.ExpandedName();

            PolonUCS4000_6000 newUCS4000_6000 = new PolonUCS4000_6000(parentId, element);
            newUCS4000_6000.ConfigurationDescription = strDescription;
            newUCS4000_6000.LogicalParentID = SetLogicalParent(newUCS4000_6000);
            newUCS4000_6000.DeviceType = Polon6000DeviceConfigurationHelper.GetDeviceType(newUCS4000_6000, null);

            SetNameOnLinearElement(newUCS4000_6000, element.Description);

            newPolon6000AppObjects.Add(newUCS4000_6000);
            newPolon6000AppObjects.AddRange(
                UpdateDeviceTypeIO(
                    newUCS4000_6000.GenerateIOWithZones(
                        SelectZones(element), newUCS4000_6000, element)));
        }

        /// <summary>
        /// Same steps as AddEKS4001_6000, with zone-linked I/O, for type 97.
        /// </summary>
        private void AddUCS6000_6000(long parentId, XmlPolonLineElement element)
        {
            string strDescription = element.Description;
            element.Description = element.ExpandedName();

            PolonUCS6000_6000 newUCS6000_6000 = new PolonUCS6000_6000(parentId, element);
            newUCS6000_6000.ConfigurationDescription = strDescription;
            newUCS6000_6000.LogicalParentID = SetLogicalParent(newUCS6000_6000);
            newUCS6000_6000.DeviceType = Polon6000DeviceConfigurationHelper.GetDeviceType(newUCS6000_6000, null);

            SetNameOnLinearElement(newUCS6000_6000, element.Description);

            newPolon6000AppObjects.Add(newUCS6000_6000);
            newPolon6000AppObjects.AddRange(
                UpdateDeviceTypeIO(
                    newUCS6000_6000.GenerateIOWithZones(
                        SelectZones(element), newUCS6000_6000, element)));
        }

        /// <summary>
        /// Same steps, but the generated objects come from GenerateOutputs, which receives only the
        /// setup element.
        /// </summary>
        private void AddSAB6001_6000(long parentId, XmlPolonLineElement element)
        {
            string strDescription = element.Description;
            element.Description = element.ExpandedName();

            Polon6000SAB6001_6000 newSAB6001_6000 = new Polon6000SAB6001_6000(parentId, element);
            newSAB6001_6000.ConfigurationDescription = strDescription;
            newSAB6001_6000.LogicalParentID = SetLogicalParent(newSAB6001_6000);
            newSAB6001_6000.DeviceType = Polon6000DeviceConfigurationHelper.GetDeviceType(newSAB6001_6000, null);

            SetNameOnLinearElement(newSAB6001_6000, element.Description);

            newPolon6000AppObjects.Add(newSAB6001_6000);
            newPolon6000AppObjects.AddRange(UpdateDeviceTypeIO(
                newSAB6001_6000.GenerateOutputs(element)));
        }

        /// <summary>
        /// Same steps as AddEKS4001_6000, with zone-linked I/O, for type 101.
        /// </summary>
        private void AddCDG6000(long parentId, XmlPolonLineElement element)
        {
            string strDescription = element.Description;
            element.Description = element.ExpandedName();

            Polon6000CDG6000 newCDG6000 = new Polon6000CDG6000(parentId, element);
            newCDG6000.ConfigurationDescription = strDescription;
            newCDG6000.LogicalParentID = SetLogicalParent(newCDG6000);
            newCDG6000.DeviceType = Polon6000DeviceConfigurationHelper.GetDeviceType(newCDG6000, null);

            SetNameOnLinearElement(newCDG6000, element.Description);

            newPolon6000AppObjects.Add(newCDG6000);
            newPolon6000AppObjects.AddRange(UpdateDeviceTypeIO(
                newCDG6000.GenerateIOWithZones(
                    SelectZones(element), newCDG6000, element)));
        }

        /// <summary>
        /// Same steps as AddEKS4001_6000, with zone-linked I/O, for type 102.
        /// </summary>
        private void AddIgnis2500_6000(long parentId, XmlPolonLineElement element)
        {
            string strDescription = element.Description;
            element.Description = element.ExpandedName();

            Polon6000_IGNIS2500 newIgnis2500_Protoype = new Polon6000_IGNIS2500(parentId, element);
            newIgnis2500_Protoype.ConfigurationDescription = strDescription;
            newIgnis2500_Protoype.LogicalParentID = SetLogicalParent(newIgnis2500_Protoype);
            newIgnis2500_Protoype.DeviceType = Polon6000DeviceConfigurationHelper.GetDeviceType(newIgnis2500_Protoype, null);

            SetNameOnLinearElement(newIgnis2500_Protoype, element.Description);

            newPolon6000AppObjects.Add(newIgnis2500_Protoype);
            newPolon6000AppObjects.AddRange(UpdateDeviceTypeIO(
                newIgnis2500_Protoype.GenerateIOWithZones(
                    SelectZones(element), newIgnis2500_Protoype, element)));
        }

        /// <summary>
        /// Same steps as AddEKS4001_6000, with zone-linked I/O, for type 103.
        /// </summary>
        private void AddPZB_6000(long parentId, XmlPolonLineElement element)
        {
            string strDescription = element.Description;
            element.Description = element.ExpandedName();

            Polon6000_PZB6000 newPZB_Protoype = new Polon6000_PZB6000(parentId, element);
            newPZB_Protoype.ConfigurationDescription = strDescription;
            newPZB_Protoype.LogicalParentID = SetLogicalParent(newPZB_Protoype);
            newPZB_Protoype.DeviceType = Polon6000DeviceConfigurationHelper.GetDeviceType(newPZB_Protoype, null);

            SetNameOnLinearElement(newPZB_Protoype, element.Description);

            newPolon6000AppObjects.Add(newPZB_Protoype);
            newPolon6000AppObjects.AddRange(UpdateDeviceTypeIO(
                newPZB_Protoype.GenerateIOWithZones(
                    SelectZones(element), newPZB_Protoype, element)));
        }

        /// <summary>
        /// Same steps as AddEKS4001_6000, with zone-linked I/O, for type 100.
        /// </summary>
        private void AddSmallCDG6000(long parentId, XmlPolonLineElement element)
        {
            string strDescription = element.Description;
            element.Description = element.ExpandedName();

            Polon6000SmallCDG newSmallCDG6000 = new Polon6000SmallCDG(parentId, element);
            newSmallCDG6000.ConfigurationDescription = strDescription;
            newSmallCDG6000.LogicalParentID = SetLogicalParent(newSmallCDG6000);
            newSmallCDG6000.DeviceType = Polon6000DeviceConfigurationHelper.GetDeviceType(newSmallCDG6000, null);

            SetNameOnLinearElement(newSmallCDG6000, element.Description);

            newPolon6000AppObjects.Add(newSmallCDG6000);
            newPolon6000AppObjects.AddRange(
                UpdateDeviceTypeIO(
                    newSmallCDG6000.GenerateIOWithZones(
                        SelectZones(element), newSmallCDG6000, element)));
        }

        /// <summary>
        /// Same steps as AddSAB6001_6000, with outputs from GenerateOutputs, for type 84.
        /// </summary>
        private void AddSAB6006_6000(long parentId, XmlPolonLineElement element)
        {
            string strDescription = element.Description;
            element.Description = element.ExpandedName();

            Polon6000SAB6006_6000 newSAB6006_6000 = new Polon6000SAB6006_6000(parentId, element);
            newSAB6006_6000.ConfigurationDescription = strDescription;
            newSAB6006_6000.LogicalParentID = SetLogicalParent(newSAB6006_6000);
            newSAB6006_6000.DeviceType = Polon6000DeviceConfigurationHelper.GetDeviceType(newSAB6006_6000, null);

            SetNameOnLinearElement(newSAB6006_6000, element.Description);

            newPolon6000AppObjects.Add(newSAB6006_6000);
            newPolon6000AppObjects.AddRange(UpdateDeviceTypeIO(
                newSAB6006_6000.GenerateOutputs(element)));
        }

        /// <summary>
        /// Returns, in input order, the first zone in the result list whose Nb matches each input's
        /// ZoneNumber. Inputs with no matching zone are skipped, so positions need not line up with
        /// the inputs. Example: inputs with zones 4, 4 and 9, where zone 9 does not exist, give
        /// [zone 4, zone 4].
        /// </summary>
        private List<AppObject> SelectZones(XmlPolonLineElement element)
        {
            List<AppObject> zones = new List<AppObject>();
            for (int ix = 0; ix < element.LineElementInputs.Count; ix++)
            {
                AppObject zoneOfInput = newPolon6000AppObjects.Cast<AppObject>()
                    .Where(ao => ao is Polon6000Zone
                                 && ((ao as Polon6000Zone).Nb ==  element.LineElementInputs[ix].ZoneNumber)).FirstOrDefault();
                if (zoneOfInput != null)
                {
                    zones.Add(zoneOfInput);
                }
            }
            return zones;
        }

        /// <summary>
        /// Writes progress into the label's three fields by a lambda handed to
        /// Tools.DispatcherBeginInvoke at Normal priority. type chooses the layout: 0 for line and
        /// element number, 1 for a name, 2 to clear, 3 for zone, line and element, and 4 for a
        /// slave number. Any other type leaves the fields unchanged.
        /// </summary>
        private void DisplayStatus6000(string sZoneName, int loop, int nb, int type)
        {
            // With the parameterless constructor this is null, and progress reporting is skipped
            // entirely.
            if (wslStatus != null)
            {
                Tools.DispatcherBeginInvoke(
                    () =>
                    {
                        switch (type)
                        {
                            // Used by AddLinearElement: loop holds the line number and nb the
                            // element number, and the third field is cleared.
                            case 0:
                                wslStatus.temp2.Content =
                                    Translation.dictionary.Instance["Line"] + ":   " + loop.ToString();
                                wslStatus.temp3.Content =
                                    Translation.dictionary.Instance["Element number"] + ":   " + nb.ToString();
                                wslStatus.temp4.Content = "";
                                break;
                            // Used for module inputs and outputs: the first field shows the passed
                            // name and the other two are cleared.
                            case 1:
                                wslStatus.temp2.Content = sZoneName;
                                wslStatus.temp3.Content = "";
                                wslStatus.temp4.Content = "";
                                break;
                            // Clears all three fields; the arguments are ignored.
                            case 2:
                                wslStatus.temp2.Content = "";
                                wslStatus.temp3.Content = "";
                                wslStatus.temp4.Content = "";
                                break;
                            // Shows zone, line and element number across all three fields.
                            case 3:
                                wslStatus.temp2.Content =
                                    Translation.dictionary.Instance["Zone"] + ": " + sZoneName;
                                wslStatus.temp3.Content =
                                    Translation.dictionary.Instance["Line"] + ":   " + loop.ToString();
                                wslStatus.temp4.Content = Translation.dictionary.Instance["Element number"] +
                                                           ":   " + nb.ToString();
                                break;
                            // Shows nb as a slave number and clears the other two fields.
                            case 4:
                                wslStatus.temp2.Content = "Slave: " + nb.ToString();
                                wslStatus.temp3.Content = "";
                                wslStatus.temp4.Content = "";
                                break;
                        }
                    }, DispatcherPriority.Normal);
            }
        }

    }
}
