/*
 * Reads a JSON project file and an SNMP MIB file, then merges the project's devices into an
 * application object tree under a selected central unit. LoadConfigurationFromFile must run first:
 * it deserializes the JSON into JSONStructure, parses the MIB into MibStructure, and records any
 * failure in Error, ErrorMessage and FilesLoadedOk. updateConfiguration then walks the JSON
 * central units through the Add* helpers. Each helper finds an existing object by its parent group
 * and number or creates one, copies JSON values onto it, gives it an OID built by walking MIB
 * parent names, and rebuilds its SNMP data list. Created and updated tree objects are collected in
 * NewElements, and new ones are appended to the shared object list, while IO devices are stored on
 * the central unit instead.
 */
using Obvaria;
using Obvaria.Configuration;
using Obvaria.Events;
using Obvaria.Interfaces;
using Newtonsoft.Json;
using Calsavex.NIS.Common.Essential.Integrations;
using Lextm.SharpSnmpLib.Mib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Translation;
using Utilities;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Keeps state between two calls: fields filled by LoadConfigurationFromFile are read by
    /// updateConfiguration and its helpers. It relies on inherited members AppObjects,
    /// SelectedElement, NewElements, Error, ErrorMessage and FilesLoadedOk, which the helpers read
    /// and extend while merging.
    /// </summary>
    public class ObvariaConfigurationUpdater:DeviceFileConfiguration
    {
        /// <summary>
        /// Filled by LoadConfigurationFromFile and read by every Add* helper. While it is null,
        /// updateConfiguration leaves the tree untouched and returns false without setting Error.
        /// </summary>
        public ObvariaJSONFile JSONStructure;

        /// <summary>
        /// Holds the JSON-stage failure of the last load, and also any non-MIB exception caught
        /// during it, such as a missing file. It is cleared at the start of each load.
        /// </summary>
        private Exception ObvariaJSONException;

        /// <summary>
        /// Holds the first MIB parse error of the last load, or a MibException thrown during it. It
        /// is cleared at the start of each load.
        /// </summary>
        private MibException ObvariaMIBException;

        /// <summary>
        /// Object tree that IfModuleContainsElement searches when a parent name is not defined in
        /// the parsed module itself.
        /// </summary>
        public IObjectTree SNMPModules { get; set; }

        public Parser MibParser;

        /// <summary>
        /// Result of parsing the MIB file. Every lookup below reads only the module at index 0.
        /// </summary>
        public IEnumerable<IModule> MibStructure;

        private string _error = "";

        private void HandleFileLoadError()
        {
            
        }

        /// <summary>
        /// Loads two files in a fixed order: filename[0] is the JSON project and filename[1] is the
        /// MIB module. With only one name, filename[1] throws IndexOutOfRangeException, which the
        /// general catch turns into a false result stored as a JSON-stage error. The method returns
        /// true only when both stages finish without error, and FilesLoadedOk mirrors that outcome.
        /// </summary>
        public override bool LoadConfigurationFromFile(params string[] filename)
        {
            // res is captured by the JSON error callback below. It is set false only on paths that
            // then throw, so reaching the final return always yields true.
            bool res = true;
            try
            {
                var reg = DefaultObjectRegistry.Instance;
                // Both error slots are reset so that a failure left from an earlier load cannot
                // make this load fail.
                ObvariaJSONException = null;
                ObvariaMIBException = null;

                // The Error callback marks each deserialization error as handled, so Json.NET goes
                // on instead of throwing. Each call overwrites ObvariaJSONException, so after
                // several errors only the last one is kept. Null and default values are included
                // rather than skipped.
                this.JSONStructure = JsonConvert.DeserializeObject<ObvariaJSONFile>(File.ReadAllText(filename[0]),new JsonSerializerSettings() {NullValueHandling= NullValueHandling.Include,DefaultValueHandling=DefaultValueHandling.Include,Error = delegate (object sender, Newtonsoft.Json.Serialization.ErrorEventArgs args)
                {
                    var error = args.ErrorContext.Error;
                    res = false;
                    args.ErrorContext.Handled = true;
                    if (!res)
                    {
                        ObvariaJSONException = error;
                    }
                }
                });

                // A recorded JSON error is rethrown so the general catch logs it and returns
                // false. The MIB file is then not parsed, and MibStructure keeps its value from
                // any earlier load.
                if(ObvariaJSONException != null)
                {
                    Error = ObvariaJSONException;
                    FilesLoadedOk = false;
                    throw ObvariaJSONException;
                }

                // Taken from the default registry so that parent names defined in other modules
                // can be resolved while OIDs are built.
                SNMPModules = ObjectRegistry.Default.Tree;
                MibParser = new Parser();
                // The empty list only gives the variable a value. ParseToModules replaces it
                // through the out parameter.
                IEnumerable<Lextm.SharpSnmpLib.Mib.MibException> res2 = new List<Lextm.SharpSnmpLib.Mib.MibException>();
                // Parse errors come back in res2 rather than as exceptions. Only the single MIB
                // path is passed, and later lookups read module index 0 of the result.
                MibStructure= MibParser.ParseToModules(new List<string>() { filename[1] }, out res2);
                
                
                // Only the first reported MIB error is kept, whatever the number of errors.
                // FilesLoadedOk becomes true only on this path, after both files parsed cleanly.
                if (res2.Any())
                {
                    res = false;
                    ObvariaMIBException = res2.First();
                    FilesLoadedOk = false;
                }
                else
                {
                    FilesLoadedOk = true;
                }
                
                // Rethrowing sends the MIB error to the MibException catch, which logs it and
                // returns false. MibStructure still holds whatever modules the parser returned.
                if(ObvariaMIBException != null)
                {
                    Error = ObvariaMIBException;
                    FilesLoadedOk = false;
                    throw ObvariaMIBException;
                }
            }
            catch (MibException e)
            {
                // Both catches set the same shared state: a translated Error message,
                // FilesLoadedOk false, Error holding the exception, and a log entry with inner
                // exceptions. They differ only in which error field receives the exception.
                ErrorMessage = Translation.dictionary.Instance["Error"];
                ObvariaMIBException = e;
                FilesLoadedOk = false;
                Error = e;
                LogsTools.AddErrorToFileWithInnerExceptions("Obvaria configuration update error: ", e);
                return false;
            }
            catch (Exception ex)
            {
                ErrorMessage = Translation.dictionary.Instance["Error"];
                // Every non-MIB failure lands here, including file access errors, JSON errors
                // rethrown above and a missing second file name.
                ObvariaJSONException = ex;
                FilesLoadedOk = false;
                Error = ex;
                LogsTools.AddErrorToFileWithInnerExceptions("Obvaria configuration update error: ", ex);
                return false;
            }
            

            return res;
        }

        /// <summary>
        /// Rebuilds or refreshes the device tree under the selected central unit from the loaded
        /// project. selectedObject must be an ObvariaCentralUnit, otherwise the cast throws and the
        /// update fails. If no JSON has been loaded, nothing is changed and false is returned.
        /// </summary>
        public override bool updateConfiguration(List<AppObject> appObjectsList, AppObject selectedObject, progressTextPercentReportDel progressReporter)
        {
            bool res = false;
            try
            {
                // Stored in AppObjects so that helpers searching AppObjects, such as the area and
                // sector group lookups, work on the same list instance that the other helpers
                // receive as appObjectsList.
                AppObjects = appObjectsList;
                SelectedElement = (ObvariaCentralUnit)selectedObject;
                // Progress is reported at 100 before any work starts and again with Complete after
                // success. Failures report 0.
                progressReporter(Translation.dictionary.Instance["Working"], 100);
               
                // With no loaded JSON, res stays false, and neither Error nor progress is touched.
                if (JSONStructure != null)
                {
                    if(CheckIsObvariaProject(JSONStructure))
                    {
                        // Creates or updates the whole subtree and fills NewElements. Any
                        // exception raised inside reaches the catch below, such as a selected unit
                        // missing from the list or a null MIB structure.
                        AddCentralUnits(appObjectsList);

                        // Runs after AddCentralUnits, so AppObjects already holds every object
                        // created above when the children of the selected unit are gathered and
                        // handed to RemoveElements.
                        var toRemove = GetAllChildren(AppObjects, SelectedElement.Id);
                        RemoveElements(toRemove);

                        progressReporter(Translation.dictionary.Instance["Complete"], 100);
                        res = true;
                    }
                    else
                    {
                        // A project that fails the mode check is reported without throwing. Error
                        // gets a new exception carrying the translated Wrong central type text,
                        // progress drops to 0, and the tree is left unchanged.
                        ErrorMessage = Translation.dictionary.Instance["Error"];

                        var err1 = Translation.dictionary.Instance["Wrong central type"];

                        Exception wc = new Exception(Translation.dictionary.Instance["Wrong central type"]);

                        res = false;

                        Error = wc;

                        progressReporter(Translation.dictionary.Instance["Error"], 0);

                        LogsTools.AddErrorToFileWithInnerExceptions("Obvaria configuration update error: ", wc);
                    }
                   
                }
               
            }
            catch(Exception e)
            {
                // Catches everything raised while building the tree and turns it into a false
                // result. This includes a failed cast of selectedObject, the exception thrown by
                // AddCentralUnits, and the null-MIB exception from GetOIDForElement.
                ErrorMessage = Translation.dictionary.Instance["Error"];
                res = false;
                Error = e;
                progressReporter(Translation.dictionary.Instance["Error"], 0);
                LogsTools.AddErrorToFileWithInnerExceptions("Obvaria configuration update error: ", e);
            }
            return res;
        }

        /// <summary>
        /// The project counts as an Obvaria project only when the first monitoring unit of the first
        /// central unit has FlmMode 5; no other units are checked. With an empty central-unit or
        /// monitoring-unit list, FirstOrDefault returns null and the member access throws, which
        /// the catch in updateConfiguration turns into a failed update.
        /// </summary>
        private bool CheckIsObvariaProject(ObvariaJSONFile obvariaJSON)
        {
            if (obvariaJSON.project.UnitsCentral.FirstOrDefault().MonitoringUnits.FirstOrDefault().FlmMode == 5)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the entity of the first parsed module whose Name equals name exactly, cast to
        /// ObjectType. The cast uses as, so if the first entity with that name is some other kind
        /// of entity, the result is null even when a later entity of that name is an ObjectType. It
        /// also returns null when no MIB is loaded or no name matches.
        /// </summary>
        private ObjectType GetValueFromObjectProperty(string name)
        {
            ObjectType val = null;
            if (MibStructure!=null &&  MibStructure.Any())
            {
                var obj=MibStructure.ToList()[0].Entities.Where(x=>x.Name==name).Select((x) => x as ObjectType).FirstOrDefault();
                if(obj != null)
                {
                    val = obj;
                }
            }
            return val;
        }

        /// <summary>
        /// Searches the shared object tree for the trimmed element name under each module name
        /// listed in Dependents of the first parsed module, in list order. On the first hit it
        /// stores the definition in parent and returns true. Otherwise parent is left unchanged and
        /// false is returned. Callers must ensure that MibStructure holds at least one module.
        /// </summary>
        private bool IfModuleContainsElement(string element,ref IDefinition parent)
        {
            bool res = false;
            foreach (string dep in MibStructure.ToList()[0].Dependents)
            {
                var j=SNMPModules.Find(dep, element.Trim());
                if (j != null)
                {
                    res = true;
                    parent = j;
                    return res;
                }
            }
            return res;
        }

        /// <summary>
        /// Builds a dotted OID for name: it starts from the entity's own value and prepends each
        /// ancestor's value while following Parent names. A dot goes in front of a part only when a
        /// further parent name exists, so a fully resolved chain has no leading dot.
        /// </summary>
        private string GetOIDForElement(string name)
        {
            var oidval = "";
            // Throws rather than returning empty when no load has set MibStructure. The catch in
            // updateConfiguration turns this into a failed update.
            if (MibStructure == null)
            {
                throw new Exception("cannot load mib file");
            }
            if (MibStructure != null &&  MibStructure.Any())
            {
                // An unknown name, or an empty module list, gives the empty string as the OID.
                var obj = MibStructure.ToList()[0].Entities.Where(x => x.Name == name).FirstOrDefault();
                if (obj != null)
                {
                    // Example with made-up values: sector07 has value 7 and parent sectors,
                    // sectors has value 3 and parent root, and root has value 1 and no parent. The
                    // string grows as 7, .7, 3.7, .3.7, 1.3.7, so the result is 1.3.7.
                    var parent = obj.Parent;
                    oidval = obj.Value.ToString();
                    if (!string.IsNullOrEmpty(parent))
                    {
                        oidval = "." + oidval;
                    }
                    if (obj != null)
                    {
                        while (!string.IsNullOrEmpty(parent))
                        {
                            // Parents are looked up first in the same module. Only a name missing
                            // there sends the search to the shared tree.
                            var par = MibStructure.ToList()[0].Entities.Where(x => x.Name == parent).FirstOrDefault();
                            if (par != null)
                            {
                                oidval = oidval.Insert(0, par.Value.ToString());
                                parent = par.Parent;
                                if (!string.IsNullOrEmpty(parent))
                                {
                                    oidval = "." + oidval;
                                }
                            }
                            else
                            {
                                // A parent found in the shared tree supplies its value and its own
                                // Parent name, so the walk can go on across modules.
                                IDefinition res = null;
                                var fnd = IfModuleContainsElement(parent, ref res);
                                if (fnd)
                                {
                                    oidval = oidval.Insert(0, res.Value.ToString());
                                    parent = res.Parent;
                                    if (!string.IsNullOrEmpty(parent))
                                    {
                                        oidval = "." + oidval;
                                    }
                                }
                                else
                                {
                                    // An unresolvable parent ends the walk, but the dot already
                                    // added for it stays. In the example above, a missing root
                                    // would leave .3.7.
                                    parent = "";
                                }
                            }
                        }
                    }
                }
            }
            return oidval;
        }

        /// <summary>
        /// Rebuilds the element's SNMP data list from scratch on every call. It adds one entry per
        /// name in PossibleSNMPObjects, in that order, with the name as Description.
        /// </summary>
        private void SetSNMPDataToAppObjects(IObvariaElement el)
        {
            el.ObvariaSNMPData = new List<ObvariaOID>();
            foreach (string val in el.PossibleSNMPObjects)
            {
                ObvariaOID tempItem = new ObvariaOID();
                tempItem.Description = val;
                var res = GetValueFromObjectProperty(val);
                if (res != null)
                {
                    // Uses only the entity's own value with a leading dot, not the full path built
                    // by GetOIDForElement. For example, an entity with value 4 gives .4.
                    tempItem.Value = "." + res.Value.ToString();
                    // The data type follows the syntax class: integer syntax maps to Integer32,
                    // octet-string syntax maps to Octet, and any other syntax maps to DefVal. Each
                    // is stored as the symbol's string form.
                    if (res.Syntax is IntegerType)
                    {
                        tempItem.DataType = Symbol.Integer32.ToString();
                    }
                    else if (res.Syntax is OctetStringType)
                    {
                        tempItem.DataType = Symbol.Octet.ToString();
                    }
                    else
                    {
                        tempItem.DataType = Symbol.DefVal.ToString();
                    }
                }
                // A name with no matching ObjectType is still added, carrying only its
                // Description, with Value and DataType left unset.
                el.ObvariaSNMPData.Add(tempItem);
            }
        }

        /// <summary>
        /// Merges the JSON sectors into the list. A sector is matched by Nb equal to SectorId
        /// anywhere in the list, not only under the given group, so an existing sector keeps its
        /// current parent.
        /// </summary>
        private void AddSectors(List<AppObject> appObjectsList, ObvariaSectorGroup ObvariaSectorGroupItem)
        {
            if (JSONStructure != null)
            {
                foreach (var item in JSONStructure.project.Sectors)
                {

                    ObvariaSector anarSector = appObjectsList.Where(x => x is ObvariaSector && ((ObvariaSector)x).Nb == item.SectorId).Select((a) => a as ObvariaSector).FirstOrDefault();
                    if (anarSector == null)
                    {
                        // A new sector takes its data from the JSON item through the constructor.
                        // Its OID name uses the Nb the constructor assigned, padded to two digits:
                        // Nb 7 gives sector07, and Nb 12 gives sector12.
                        anarSector = new ObvariaSector(ObvariaSectorGroupItem.Id, item);
                        anarSector.ObvariaElement = ObvariaElementType.Sector;
                        anarSector.ObvariaDeviceId =  item.SectorId;
                        anarSector.OID = GetOIDForElement("sector" + anarSector.Nb.ToString("D2"));
                        SetSNMPDataToAppObjects(anarSector);
                        // Only newly created sectors are appended to the list, but both paths add
                        // to NewElements. AddDetectors later searches NewElements to fill a
                        // detector's partition from its sector.
                        NewElements.Add(anarSector);
                        appObjectsList.Add(anarSector);
                    }
                    else
                    {
                        
                        // On update, a missing area number becomes 0, and the flm id, ordinal
                        // number and name are copied from the JSON sector.
                        anarSector.AreaNb = item.AreaNb.HasValue ? item.AreaNb.Value : 0;
                        anarSector.MonitoringUnitFlmId = item.FlmId;
                        anarSector.SectorOrdinalNumber = item.SectorNb;
                        anarSector.ObvariaElement = ObvariaElementType.Sector;
                        anarSector.ObvariaDeviceId = item.SectorId;
                        anarSector.Name = item.SectorName;
                        anarSector.OID = GetOIDForElement("sector" + anarSector.Nb.ToString("D2"));
                        SetSNMPDataToAppObjects(anarSector);
                        NewElements.Add(anarSector);
                    }


                }
            }
        }

        /// <summary>
        /// Applies the same create-or-update merge as AddSectors to the JSON areas. An area is
        /// matched by PartitionNb equal to AreaId anywhere in the list, and its OID name is area
        /// plus the two-digit partition number, such as area03.
        /// </summary>
        private void AddAreas(List<AppObject> appObjectsList, ObvariaAreaGroup obvariaSectorGroupItem)
        {
            if (JSONStructure != null)
            {
                foreach (var item in JSONStructure.project.Areas)
                {
                    ObvariaArea area = appObjectsList.Where(x => x is ObvariaArea && ((ObvariaArea)x).PartitionNb == item.AreaId).Select((a) => a as ObvariaArea).FirstOrDefault();
                    if (area == null)
                    {
                        area = new ObvariaArea(obvariaSectorGroupItem.Id, item);
                        area.ObvariaElement = ObvariaElementType.Area;
                        area.ObvariaDeviceId = item.AreaId;
                        area.OID = GetOIDForElement("area" + area.PartitionNb.ToString("D2"));
                        SetSNMPDataToAppObjects(area);
                        NewElements.Add(area);
                        appObjectsList.Add(area);
                    }
                    else
                    {
                        // Updating copies the type, description, enabled flag, name and ordinal
                        // number. The parent group is not changed.
                        area.AreaType = item.Type;
                        area.Description = item.Description;
                        area.ObvariaElement = ObvariaElementType.Area;
                        area.ObvariaDeviceId = item.AreaId;
                        area.IsEnabled = item.IsEnabled;
                        area.Name = item.Name;
                        area.AreaOrdinalNb = item.AreaNb;
                        
                        area.OID = GetOIDForElement("area" + area.PartitionNb.ToString("D2"));
                        SetSNMPDataToAppObjects(area);
                        NewElements.Add(area);
                    }


                }
            }
        }

        /// <summary>
        /// Applies each JSON central unit to the selected unit and then builds its child groups in
        /// a fixed order: areas, sectors, inputs, outputs, relays, monitoring units, central-level
        /// detectors, IO devices and expanders. Sectors and monitoring units must come before
        /// detectors, because AddDetectors finds partitions and monitoring-unit links by searching
        /// NewElements.
        /// </summary>
        private void AddCentralUnits(List<AppObject> appObjectsList)
        {
            if (JSONStructure != null)
            {
                foreach (var item in JSONStructure.project.UnitsCentral)
                {

                    // For example, FluId 2 in a project named Plant gives Central unit 2 Plant,
                    // with the leading words translated.
                    string name = Translation.dictionary.Instance["Central unit"] + " " + item.FluId + " " + JSONStructure.project.Name;

                    // The unit is always the selected element, looked up by Id, and no JSON field
                    // takes part in the match. With several JSON central units, each one writes to
                    // the same unit, so the later values remain.
                    ObvariaCentralUnit unit = appObjectsList.Where(x => x is ObvariaCentralUnit && x.Id == SelectedElement.Id).Select((a) => a as ObvariaCentralUnit).FirstOrDefault();
                    if (unit != null)
                    {
                        unit.Name = name;
                        unit.CentralUnitId = item.FluId;
                        unit.ObvariaDeviceId = item.FluId;
                        unit.ObvariaElement = ObvariaElementType.CentralUnit;
                        unit.DeviceType = ObvariaHelper.GetDeviceType(unit);
                        unit.SerialNumber = item.FluSerialNumber;
                        unit.CentralUnitAccessCode = item.FluAccessCode;
                        unit.CentralUnitExternIp = item.FluExternIP.ToString();
                        unit.CentralUnitExternPort = item.FluExternPort;
                        unit.CentralUnitbypass = item.FluBypass;
                        // FluId 2 gives the OID name FLU02. A number of 100 or more keeps all its
                        // digits.
                        unit.OID = GetOIDForElement("FLU"+ unit.CentralUnitId.ToString("D2"));
                        SetSNMPDataToAppObjects(unit);
                        NewElements.Add(unit);

                        // Area and sector groups are created only when the project lists at least
                        // one area or sector. An existing group for this unit is reused and still
                        // recorded in NewElements.
                        if (JSONStructure.project.Areas.Any())
                        {


                            // AppObjects is the same list as appObjectsList, since
                            // updateConfiguration assigned it before this call.
                            ObvariaAreaGroup obvariaSectorGroupItem = AppObjects.Where(x => x is ObvariaAreaGroup && ((ObvariaAreaGroup)x).ParentId == unit.Id).Select((a) => a as ObvariaAreaGroup).FirstOrDefault();
                            if (obvariaSectorGroupItem == null)
                            {
                                obvariaSectorGroupItem = new ObvariaAreaGroup(Translation.dictionary.Instance["Areas"], unit.Id);
                                NewElements.Add(obvariaSectorGroupItem);
                                AppObjects.Add(obvariaSectorGroupItem);
                            }
                            else
                            {
                                NewElements.Add(obvariaSectorGroupItem);
                            }
                            AddAreas(AppObjects, obvariaSectorGroupItem);
                        }

                        if (JSONStructure.project.Sectors.Any())
                        {
                            ObvariaSectorGroup obvariaSectorGroupItem = AppObjects.Where(x => x is ObvariaSectorGroup && ((ObvariaSectorGroup)x).ParentId == unit.Id).Select((a) => a as ObvariaSectorGroup).FirstOrDefault();
                            if (obvariaSectorGroupItem == null)
                            {
                                obvariaSectorGroupItem = new ObvariaSectorGroup(Translation.dictionary.Instance["Sectors"], unit.Id);
                                NewElements.Add(obvariaSectorGroupItem);
                                AppObjects.Add(obvariaSectorGroupItem);
                            }
                            else
                            {
                                NewElements.Add(obvariaSectorGroupItem);
                            }
                            AddSectors(AppObjects, obvariaSectorGroupItem);
                        }

                        AddCentralUnitInputs(appObjectsList, unit, item);
                        AddCentralUnitOutputs(appObjectsList, unit, item);
                        AddCentralUnitRelays(appObjectsList, unit, item);
                        AddMonitoringUnits(appObjectsList, unit, item);

                        // Central-level detectors share one detector group with monitoring-unit
                        // detectors, because both lookups key on the selected element's Id.
                        // AddMonitoringUnits has already run, so the group may already exist.
                        if (item.Detectors.Any())
                        {
                            ObvariaDetectorGroup obvariaDetectorGroup = appObjectsList.Where(x => x is ObvariaDetectorGroup && ((ObvariaDetectorGroup)x).ParentId == SelectedElement.Id).Select((a) => a as ObvariaDetectorGroup).FirstOrDefault();
                            if (obvariaDetectorGroup == null)
                            {
                                obvariaDetectorGroup = new ObvariaDetectorGroup(Translation.dictionary.Instance["Detectors"], SelectedElement.Id);
                                NewElements.Add(obvariaDetectorGroup);
                                appObjectsList.Add(obvariaDetectorGroup);
                            }
                            else
                            {
                                NewElements.Add(obvariaDetectorGroup);
                            }
                            foreach (var obvariaDetector in item.Detectors)
                            {
                                // These detectors record the central unit's device type and number
                                // as their parent device.
                                AddDetectors(appObjectsList, obvariaDetector, obvariaDetectorGroup.Id, unit.DeviceType, unit.CentralUnitId);
                            }
                        }

                        // IO devices are not added to the object list. They replace the unit's
                        // SNMPDevices collection.
                        AddIODevices(unit, item);
                        AddExpanders(appObjectsList, item, unit);
                    }
                    else
                    {
                        // Reached when the selected element's Id is not in the passed list. The
                        // thrown message is the translated Invalid network credentials text, and
                        // the catch in updateConfiguration reports it.
                        throw new Exception(Translation.dictionary.Instance["Invalid network credentials"]);
                    }
                }
            }
        }

        /// <summary>
        /// Merges the central unit's JSON inputs into an Inputs group under the unit, creating the
        /// group on first use. Each input is matched by group and by Nb equal to InputNumber, so
        /// inputs of different units stay apart.
        /// </summary>
        private void AddCentralUnitInputs(List<AppObject> appObjectsList, ObvariaCentralUnit centralUnit, ObvariaJSONCentral jsonCentral)
        {
            if (JSONStructure != null)
            {
                if (jsonCentral.FluInputs.Any())
                {
                    ObvariaInputGroup inputGroup = appObjectsList.Where(x => x is ObvariaInputGroup && ((ObvariaInputGroup)x).ParentId == centralUnit.Id).Select((a) => a as ObvariaInputGroup).FirstOrDefault();
                    if (inputGroup == null)
                    {
                        inputGroup = new ObvariaInputGroup(Translation.dictionary.Instance["Inputs"], centralUnit.Id);
                        appObjectsList.Add(inputGroup);
                        NewElements.Add(inputGroup);
                    }
                    else
                    {
                        NewElements.Add(inputGroup);
                    }
                    foreach (var inp in jsonCentral.FluInputs)
                    {
                        // The name is used only for a new input, for example Central unit 2
                        // Plant/Input 3. An existing input keeps its name.
                        string inpName = centralUnit.Name + "/" + Translation.dictionary.Instance["Input"] + " " + inp.InputNumber;
                        ObvariaCentralUnitInput obvariaCentralUnitInput = appObjectsList.Where(x => x is ObvariaCentralUnitInput && ((ObvariaCentralUnitInput)x).ParentId == inputGroup.Id && ((ObvariaCentralUnitInput)x).Nb == inp.InputNumber).Select((a) => a as ObvariaCentralUnitInput).FirstOrDefault();
                        if (obvariaCentralUnitInput == null)
                        {
                            obvariaCentralUnitInput = new ObvariaCentralUnitInput(inpName, inputGroup.Id, inp);
                            obvariaCentralUnitInput.ParentDeviceNumber = centralUnit.CentralUnitId;
                            obvariaCentralUnitInput.ObvariaElement = ObvariaElementType.CentralUnitInput;
                            obvariaCentralUnitInput.ObvariaDeviceId = inp.InputNumber;
                            obvariaCentralUnitInput.ParentDeviceType = "FLU";
                            // The OID name joins the unit and input numbers: unit 2, input 3 gives
                            // FLU02_inp03.
                            obvariaCentralUnitInput.OID = GetOIDForElement("FLU"+ centralUnit.CentralUnitId.ToString("D2") + "_inp" + obvariaCentralUnitInput.Nb.ToString("D2"));
                            SetSNMPDataToAppObjects(obvariaCentralUnitInput);
                            NewElements.Add(obvariaCentralUnitInput);
                            appObjectsList.Add(obvariaCentralUnitInput);
                        }
                        else
                        {
                            // On update, a missing area or event number becomes 0, and Nb and
                            // negation are copied from the JSON input.
                            obvariaCentralUnitInput.AreaNumber = inp.AreaNumber.HasValue ? inp.AreaNumber.Value : 0;
                            obvariaCentralUnitInput.EventNumber = inp.EventNumber.HasValue ? inp.EventNumber.Value : 0;
                            obvariaCentralUnitInput.ParentDeviceNumber = centralUnit.CentralUnitId;
                            obvariaCentralUnitInput.ParentDeviceType = "FLU";
                            obvariaCentralUnitInput.Nb = inp.InputNumber;
                            obvariaCentralUnitInput.Negation = inp.Negation;
                            obvariaCentralUnitInput.ObvariaElement = ObvariaElementType.CentralUnitInput;
                            obvariaCentralUnitInput.ObvariaDeviceId = inp.InputNumber;
                            obvariaCentralUnitInput.OID = GetOIDForElement("FLU" + centralUnit.CentralUnitId.ToString("D2") + "_inp" + obvariaCentralUnitInput.Nb.ToString("D2"));
                            SetSNMPDataToAppObjects(obvariaCentralUnitInput);
                            NewElements.Add(obvariaCentralUnitInput);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same merge as AddCentralUnitInputs to outputs. It uses an Outputs group
        /// under the unit, matches on OutputNumber and builds OID names with the _out suffix, such
        /// as FLU02_out01.
        /// </summary>
        private void AddCentralUnitOutputs(List<AppObject> appObjectsList, ObvariaCentralUnit centralUnit, ObvariaJSONCentral jsonCentral)
        {
            if (JSONStructure != null)
            {
                if (jsonCentral.FluOutputs.Any())
                {
                    ObvariaOutputGroup outputGroup = appObjectsList.Where(x => x is ObvariaOutputGroup && ((ObvariaOutputGroup)x).ParentId == centralUnit.Id).Select((a) => a as ObvariaOutputGroup).FirstOrDefault();
                    if (outputGroup == null)
                    {
                        outputGroup = new ObvariaOutputGroup(Translation.dictionary.Instance["Outputs"], centralUnit.Id);
                        NewElements.Add(outputGroup);
                        appObjectsList.Add(outputGroup);
                    }
                    else
                    {
                        NewElements.Add(outputGroup);
                    }
                    foreach (var outp in jsonCentral.FluOutputs)
                    {

                        ObvariaCentralUnitOutput obvariaCentralUnitOutput = appObjectsList.Where(x => x is ObvariaCentralUnitOutput && ((ObvariaCentralUnitOutput)x).ParentId == outputGroup.Id && ((ObvariaCentralUnitOutput)x).Nb == outp.OutputNumber).Select((a) => a as ObvariaCentralUnitOutput).FirstOrDefault();
                        if (obvariaCentralUnitOutput == null)
                        {
                            // Only a new output gets a name, for example Central unit 2
                            // Plant/Output 1.
                            obvariaCentralUnitOutput = new ObvariaCentralUnitOutput(centralUnit.Name + "/" + Translation.dictionary.Instance["Output"] + " " + outp.OutputNumber, outputGroup.Id, outp);
                            obvariaCentralUnitOutput.ParentDeviceNumber = centralUnit.CentralUnitId;
                            obvariaCentralUnitOutput.ParentDeviceType = "FLU";
                            obvariaCentralUnitOutput.ObvariaElement = ObvariaElementType.CentralUnitOutput;
                            obvariaCentralUnitOutput.ObvariaDeviceId = outp.OutputNumber;
                            obvariaCentralUnitOutput.OID = GetOIDForElement("FLU" + centralUnit.CentralUnitId.ToString("D2") + "_out" + obvariaCentralUnitOutput.Nb.ToString("D2"));
                            SetSNMPDataToAppObjects(obvariaCentralUnitOutput);
                            NewElements.Add(obvariaCentralUnitOutput);
                            appObjectsList.Add(obvariaCentralUnitOutput);
                        }
                        else
                        {
                            // On update, a missing area or event number becomes 0.
                            obvariaCentralUnitOutput.AreaNumber = outp.AreaNumber.HasValue ? outp.AreaNumber.Value : 0;
                            obvariaCentralUnitOutput.EventNumber = outp.EventNumber.HasValue ? outp.EventNumber.Value : 0;
                            obvariaCentralUnitOutput.Nb = outp.OutputNumber;
                            obvariaCentralUnitOutput.ParentDeviceNumber = centralUnit.CentralUnitId;
                            obvariaCentralUnitOutput.ParentDeviceType = "FLU";
                            obvariaCentralUnitOutput.Negation = outp.Negation;
                            obvariaCentralUnitOutput.ObvariaElement = ObvariaElementType.CentralUnitOutput;
                            obvariaCentralUnitOutput.ObvariaDeviceId = outp.OutputNumber;
                            obvariaCentralUnitOutput.OID = GetOIDForElement("FLU" + centralUnit.CentralUnitId.ToString("D2") + "_out" + obvariaCentralUnitOutput.Nb.ToString("D2"));
                            SetSNMPDataToAppObjects(obvariaCentralUnitOutput);
                            NewElements.Add(obvariaCentralUnitOutput);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same merge to relays. It uses a Relays group under the unit, matches on
        /// RelayNumber and builds OID names with the _rel suffix, such as FLU02_rel04.
        /// </summary>
        private void AddCentralUnitRelays(List<AppObject> appObjectsList, ObvariaCentralUnit centralUnit, ObvariaJSONCentral jsonCentral)
        {
            if (JSONStructure != null)
            {
                if (jsonCentral.FluRelays.Any())
                {
                    ObvariaRelayGroup relayGroup = appObjectsList.Where(x => x is ObvariaRelayGroup && ((ObvariaRelayGroup)x).ParentId == centralUnit.Id).Select((a) => a as ObvariaRelayGroup).FirstOrDefault();
                    if (relayGroup == null)
                    {
                        relayGroup = new ObvariaRelayGroup(Translation.dictionary.Instance["Relays"], centralUnit.Id);
                        appObjectsList.Add(relayGroup);
                        NewElements.Add(relayGroup);
                    }
                    else
                    {
                        NewElements.Add(relayGroup);
                    }
                    foreach (var rel in jsonCentral.FluRelays)
                    {
                        string relName = centralUnit.Name + "/" + Translation.dictionary.Instance["Relay"] + " " + rel.RelayNumber;
                        ObvariaCentralUnitRelay obvariaCentralUnitRelay = appObjectsList.Where(x => x is ObvariaCentralUnitRelay && ((ObvariaCentralUnitRelay)x).ParentId == relayGroup.Id && ((ObvariaCentralUnitRelay)x).Nb == rel.RelayNumber).Select((a) => a as ObvariaCentralUnitRelay).FirstOrDefault();
                        if (obvariaCentralUnitRelay == null)
                        {
                            obvariaCentralUnitRelay = new ObvariaCentralUnitRelay(relName, relayGroup.Id, rel);
                            obvariaCentralUnitRelay.ParentDeviceNumber = centralUnit.CentralUnitId;
                            obvariaCentralUnitRelay.ParentDeviceType = "FLU";
                            obvariaCentralUnitRelay.ObvariaElement = ObvariaElementType.CentralUnitRelay;
                            obvariaCentralUnitRelay.ObvariaDeviceId = rel.RelayNumber;
                            obvariaCentralUnitRelay.OID = GetOIDForElement("FLU" + centralUnit.CentralUnitId.ToString("D2") + "_rel" + obvariaCentralUnitRelay.Nb.ToString("D2"));
                            SetSNMPDataToAppObjects(obvariaCentralUnitRelay);
                            appObjectsList.Add(obvariaCentralUnitRelay);
                            NewElements.Add(obvariaCentralUnitRelay);
                        }
                        else
                        {
                            // On update, a missing area or event number becomes 0, and negation is
                            // copied from the JSON relay.
                            obvariaCentralUnitRelay.AreaNumber = rel.AreaNumber.HasValue ? rel.AreaNumber.Value : 0;
                            obvariaCentralUnitRelay.EventNumber = rel.EventNumber.HasValue ? rel.EventNumber.Value : 0;
                            obvariaCentralUnitRelay.ParentDeviceNumber = centralUnit.CentralUnitId;
                            obvariaCentralUnitRelay.ParentDeviceType = "FLU";
                            obvariaCentralUnitRelay.Nb = rel.RelayNumber;
                            obvariaCentralUnitRelay.Negation = rel.Negation;
                            obvariaCentralUnitRelay.ObvariaElement = ObvariaElementType.CentralUnitRelay;
                            obvariaCentralUnitRelay.ObvariaDeviceId = rel.RelayNumber;
                            obvariaCentralUnitRelay.OID = GetOIDForElement("FLU" + centralUnit.CentralUnitId.ToString("D2") + "_rel" + obvariaCentralUnitRelay.Nb.ToString("D2"));
                            SetSNMPDataToAppObjects(obvariaCentralUnitRelay);
                            NewElements.Add(obvariaCentralUnitRelay);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Merges the JSON monitoring units into one group under the selected element, matching
        /// each by group and by MonitoringUnitId equal to FlmId. The detectors of each unit are
        /// merged right after that unit, so a detector can link only to monitoring units already
        /// present in NewElements.
        /// </summary>
        private void AddMonitoringUnits(List<AppObject> appObjectsList, ObvariaCentralUnit centralUnit, ObvariaJSONCentral jsonCentral)
        {
            if (jsonCentral.MonitoringUnits.Any())
            {
                ObvariaMonitoringUnitFLMGroup monitoringGroup = appObjectsList.Where(x => x is ObvariaMonitoringUnitFLMGroup && ((ObvariaMonitoringUnitFLMGroup)x).ParentId == SelectedElement.Id).Select((a) => a as ObvariaMonitoringUnitFLMGroup).FirstOrDefault();
                if (monitoringGroup == null)
                {
                    monitoringGroup = new ObvariaMonitoringUnitFLMGroup(Translation.dictionary.Instance["Monitoring units"], SelectedElement.Id);
                    appObjectsList.Add(monitoringGroup);
                    NewElements.Add(monitoringGroup);
                }
                else
                {
                    NewElements.Add(monitoringGroup);
                }
                foreach (var jsonMonitoringUnit in jsonCentral.MonitoringUnits)
                {

                    ObvariaMonitoringUnit monUnit = appObjectsList.Where(x => x is ObvariaMonitoringUnit && ((ObvariaMonitoringUnit)x).ParentId == monitoringGroup.Id && ((ObvariaMonitoringUnit)x).MonitoringUnitId == jsonMonitoringUnit.FlmId).Select((a) => a as ObvariaMonitoringUnit).FirstOrDefault();
                    if (monUnit == null)
                    {
                        // A new unit is named from the translated label and FlmId, for example
                        // Monitoring unit 4. It gets the OID name FLM04 from the MonitoringUnitId
                        // the constructor assigned.
                        monUnit = new ObvariaMonitoringUnit(Translation.dictionary.Instance["Monitoring unit"] + " " + jsonMonitoringUnit.FlmId, monitoringGroup.Id, jsonMonitoringUnit);
                        monUnit.DeviceType = ObvariaHelper.GetDeviceType(monUnit);
                        monUnit.OID = GetOIDForElement("FLM"+monUnit.MonitoringUnitId.ToString("D2"));
                        if (centralUnit != null)
                        {
                            monUnit.FluNumber = centralUnit.CentralUnitId;
                        }
                        monUnit.ObvariaElement = ObvariaElementType.MonitoringUnit;
                        monUnit.ObvariaDeviceId = jsonMonitoringUnit.FlmId;
                        SetSNMPDataToAppObjects(monUnit);
                        appObjectsList.Add(monUnit);
                        NewElements.Add(monUnit);
                    }
                    else
                    {
                        if (centralUnit != null)
                        {
                            monUnit.FluNumber = centralUnit.CentralUnitId;
                        }
                        // Updating copies bypass, id, IP, mode, port, preferred communication,
                        // receive flag, RS485 address and serial number from the JSON unit.
                        monUnit.MonitoringUnitBypass = jsonMonitoringUnit.FlmBypass;
                        monUnit.DeviceType = ObvariaHelper.GetDeviceType(monUnit);
                        monUnit.MonitoringUnitId = jsonMonitoringUnit.FlmId;
                        monUnit.IP = jsonMonitoringUnit.FlmIP.ToString();
                        monUnit.MonitoringUnitMode = jsonMonitoringUnit.FlmMode;
                        monUnit.Port = jsonMonitoringUnit.FlmPort;
                        monUnit.MonitoringUnitPreferedCom = jsonMonitoringUnit.FlmPreferedCom;
                        monUnit.MonitoringUnitReceive = jsonMonitoringUnit.Flmreceive;
                        monUnit.MonitoringUnitRS485Address = jsonMonitoringUnit.FlmRS485Address;
                        monUnit.SerialNumber = jsonMonitoringUnit.FlmSerialNumber;
                        monUnit.ObvariaElement = ObvariaElementType.MonitoringUnit;
                        monUnit.ObvariaDeviceId = jsonMonitoringUnit.FlmId;
                        monUnit.OID = GetOIDForElement("FLM"+monUnit.MonitoringUnitId.ToString("D2"));
                        SetSNMPDataToAppObjects(monUnit);
                        NewElements.Add(monUnit);
                    }

                    // This unit's detectors go into the shared detector group and record the
                    // monitoring unit's device type and id as their parent device.
                    if (jsonMonitoringUnit.Detectors.Any())
                    {
                        ObvariaDetectorGroup obvariaDetectorGroup = appObjectsList.Where(x => x is ObvariaDetectorGroup && ((ObvariaDetectorGroup)x).ParentId == SelectedElement.Id).Select((a) => a as ObvariaDetectorGroup).FirstOrDefault();
                        if (obvariaDetectorGroup == null)
                        {
                            obvariaDetectorGroup = new ObvariaDetectorGroup(Translation.dictionary.Instance["Detectors"], SelectedElement.Id);
                            NewElements.Add(obvariaDetectorGroup);
                            appObjectsList.Add(obvariaDetectorGroup);
                        }
                        else
                        {
                            NewElements.Add(obvariaDetectorGroup);
                        }
                        foreach (var obvariaDetector in jsonMonitoringUnit.Detectors)
                        {
                            AddDetectors(appObjectsList, obvariaDetector, obvariaDetectorGroup.Id, monUnit.DeviceType, monUnit.MonitoringUnitId);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Maps the detector type code to its specific class. Any code not listed falls back to the
        /// base ObvariaDetector.
        /// </summary>
        private ObvariaDetector InitializeDetector(string detectorName, long parentId, ObvariaJSONDetector jsonDetector)
        {
            ObvariaDetector detector = null;
            if (jsonDetector.DetectorType == 30)
            {
                detector = new ObvariaDetectorFLA05Perimeter(detectorName, parentId, jsonDetector);
            }
            else if (jsonDetector.DetectorType == 33)
            {
                detector = new ObvariaDetectorFLA06ObjectProtection(detectorName, parentId, jsonDetector);
            }
            else if (jsonDetector.DetectorType == 34)
            {
                detector = new ObvariaDetectorFLG06GateDetector(detectorName, parentId, jsonDetector);
            }
            else if (jsonDetector.DetectorType == 35)
            {
                detector = new ObvariaDetectorFLG06ObjectProtection(detectorName, parentId, jsonDetector);
            }
            else if (jsonDetector.DetectorType == 38)
            {
                detector = new ObvariaDetectorFLA07Perimeter(detectorName, parentId, jsonDetector);
            }
            else if (jsonDetector.DetectorType == 39)
            {
                detector = new ObvariaDetectorFLA07Wall(detectorName, parentId, jsonDetector);
            }
            else if (jsonDetector.DetectorType == 40)
            {
                detector = new ObvariaDetectorFLC06ObjectProtection(detectorName, parentId, jsonDetector);
            }
            else if (jsonDetector.DetectorType == 64)
            {
                detector = new ObvariaDetectorFLG07Gate(detectorName, parentId, jsonDetector);
            }
            else if (jsonDetector.DetectorType == 65)
            {
                detector = new ObvariaDetectorFLA07I_LogicalInput(detectorName, parentId, jsonDetector);
            }
            else if (jsonDetector.DetectorType == 66)
            {
                detector = new ObvariaDetectorFLA07I_EOLInput(detectorName, parentId, jsonDetector);
            }
            else if (jsonDetector.DetectorType == 67)
            {
                detector = new ObvariaDetectorFLA07I_ObjectProtectionLogicalInput(detectorName, parentId, jsonDetector);
            }
            else if (jsonDetector.DetectorType == 68)
            {
                detector = new ObvariaDetectorFLA07I_ObjectProtectionEOLInput(detectorName, parentId, jsonDetector);
            }
            else if (jsonDetector.DetectorType == 69)
            {
                detector = new ObvariaDetectorFLA07N_ObjectProtectionInclinometer(detectorName, parentId, jsonDetector);
            }
            else if (jsonDetector.DetectorType == 31)
            {
                detector = new ObvariaDetectorFLA06_Perimeter(detectorName, parentId, jsonDetector);
            }
            else if (jsonDetector.DetectorType == 44)
            {
                detector = new ObvariaDetectorRLS03_RTLS(detectorName, parentId, jsonDetector);
            }
            else if (jsonDetector.DetectorType == 45)
            {
                detector = new ObvariaDetectorRLT03_RTLS_Repeater(detectorName, parentId, jsonDetector);
            }
            else if (jsonDetector.DetectorType == 50)
            {
                detector = new ObvariaDetectorRLD03_RTLS_Bar(detectorName, parentId, jsonDetector);
            }
            else if (jsonDetector.DetectorType == 51)
            {
                detector = new ObvariaDetectorRLW03_RTLS_Wiegand(detectorName, parentId, jsonDetector);
            }
            else if (jsonDetector.DetectorType == 52)
            {
                detector = new ObvariaDetectorRLR02_RTLS_Reader(detectorName, parentId, jsonDetector);
            }
            else if (jsonDetector.DetectorType == 56)
            {
                detector = new ObvariaDetectorRBT01_RTLS_Beacon_BT(detectorName, parentId, jsonDetector);
            }
            else if (jsonDetector.DetectorType == 58)
            {
                detector = new ObvariaDetectorRLS05_RTLS(detectorName, parentId, jsonDetector);
            }
            else if (jsonDetector.DetectorType == 59)
            {
                detector = new ObvariaDetectorRLS05A_RTLS_SMA(detectorName, parentId, jsonDetector);
            }
            else if (jsonDetector.DetectorType == 60)
            {
                detector = new ObvariaDetectorRLS05B_RTLS_Big(detectorName, parentId, jsonDetector);
            }
            else if (jsonDetector.DetectorType == 61)
            {
                detector = new ObvariaDetectorRLS05BA_RTLS_Big_SMA(detectorName, parentId, jsonDetector);
            }
            else if (jsonDetector.DetectorType == 62)
            {
                detector = new ObvariaDetectorRLS05W_RTLS_Wiegand(detectorName, parentId, jsonDetector);
            }
            else if (jsonDetector.DetectorType == 63)
            {
                detector = new ObvariaDetectorVIR00_Virtual(detectorName, parentId, jsonDetector);
            }
            else if (jsonDetector.DetectorType == 70)
            {
                detector = new ObvariaDetectorRBT02_Beacon_BT_WiredPower(detectorName, parentId, jsonDetector);
            }
            else if (jsonDetector.DetectorType == 71)
            {
                detector = new ObvariaDetectorRBT03_Beacon_BT_BatteryPower(detectorName, parentId, jsonDetector);
            }
            else if (jsonDetector.DetectorType == 72)
            {
                detector = new ObvariaDetectorNFC00(detectorName, parentId, jsonDetector);
            }
            else
            {
                detector = new ObvariaDetector(detectorName, parentId, jsonDetector);
            }
            return detector;
        }

        /// <summary>
        /// Maps the expander type code to its specific class. Unlisted codes fall back to the base
        /// ObvariaExpander.
        /// </summary>
        private ObvariaExpander InitializeExpander(string ExpanderName, long parentId, ObvariaJSONExpander jsonExpander)
        {
            ObvariaExpander expander = null;
            if (jsonExpander.ExpanderType == 8)
            {
                expander = new ObvariaExpanderFLE08(ExpanderName, parentId, jsonExpander);
            }
            else if (jsonExpander.ExpanderType == 7)
            {
                expander = new ObvariaExpanderFLE07(ExpanderName, parentId, jsonExpander);
            }
            else if (jsonExpander.ExpanderType == 6)
            {
                expander = new ObvariaExpanderFLE06(ExpanderName, parentId, jsonExpander);
            }
            else if (jsonExpander.ExpanderType == 3)
            {
                expander = new ObvariaExpanderFLE03(ExpanderName, parentId, jsonExpander);
            }
            else
            {
                expander = new ObvariaExpander(ExpanderName, parentId, jsonExpander);
            }
            return expander;
        }

        /// <summary>
        /// Merges one JSON detector into the group given by parentId, matched by DetectorNb equal
        /// to DetectorId. Both paths set the passed parent device type and number and add the
        /// detector to NewElements. Only a new detector is appended to the list.
        /// </summary>
        private void AddDetectors(List<AppObject> appObjectsList, ObvariaJSONDetector jsonDetector, long parentId, string parentDeviceType, int parentDeviceNumber)
        {
            ObvariaDetector det = appObjectsList.Where(x => x is ObvariaDetector && ((ObvariaDetector)x).ParentId == parentId && ((ObvariaDetector)x).DetectorNb == jsonDetector.DetectorId).Select((a) => a as ObvariaDetector).FirstOrDefault();
            if (det == null)
            {
                // New detectors are created as the base ObvariaDetector type.
                det = new ObvariaDetector(Translation.dictionary.Instance["Detector"] + " " + jsonDetector.DetectorId, parentId, jsonDetector);
                det.DeviceType = ObvariaHelper.GetDeviceType(det);

                // A partition of 0 falls back to the area number of the sector in NewElements
                // whose Nb equals SectorId. For example, SectorId 5 on a sector with AreaNb 2
                // gives partition 2. If that sector is not yet merged, the partition stays 0.
                if(det.PartitionNb == 0)
                {
                    var anaSector=NewElements.Where(x => x is ObvariaSector && ((ObvariaSector)x).Nb == jsonDetector.SectorId).Select(x => x as ObvariaSector).FirstOrDefault();
                    if(anaSector != null)
                    {
                        det.PartitionNb = anaSector.AreaNb;
                    }
                }

                // A non-zero monitoring-unit number links the detector to the tree object.
                // MonitoringUnitId receives the Id of the monitoring unit in NewElements whose
                // MonitoringUnitId equals FlmId.
                if (det.MonitoringUnitNumber != 0)
                {
                    var anaUnit = NewElements.Where(x => x is ObvariaMonitoringUnit && ((ObvariaMonitoringUnit)x).MonitoringUnitId == jsonDetector.FlmId).Select(x => x as ObvariaMonitoringUnit).FirstOrDefault();
                    if (anaUnit != null)
                    {
                        det.MonitoringUnitId = anaUnit.Id;
                    }
                }

                det.ParentDeviceType = parentDeviceType;
                det.ParentDeviceNumber = parentDeviceNumber;
                det.ObvariaElement = ObvariaElementType.Detector;
                det.ObvariaDeviceId = jsonDetector.DetectorId;
                // The OID name uses the detector number only, such as FLA07, without the central
                // or monitoring-unit number.
                det.OID = GetOIDForElement("FLA" + det.DetectorNb.ToString("D2"));
                SetSNMPDataToAppObjects(det);
                NewElements.Add(det);
                appObjectsList.Add(det);
            }
            else
            {
                det.ParentDeviceType = parentDeviceType;
                det.ParentDeviceNumber = parentDeviceNumber;
                // On update, the partition is taken from AreaId first, so an AreaId of 0 triggers
                // the same sector fallback.
                det.PartitionNb = jsonDetector.AreaId;
                if (det.PartitionNb == 0)
                {
                    var anaSector = NewElements.Where(x => x is ObvariaSector && ((ObvariaSector)x).Nb == jsonDetector.SectorId).Select(x => x as ObvariaSector).FirstOrDefault();
                    if (anaSector != null)
                    {
                        det.PartitionNb = anaSector.AreaNb;
                    }
                }
                det.DeviceType = ObvariaHelper.GetDeviceType(det);
                det.Bypass = jsonDetector.Bypass;
                det.DetectorType = jsonDetector.DetectorType;
                det.SectorId = jsonDetector.SectorId;
                // The monitoring-unit number is refreshed from FlmId before the link lookup, so a
                // change in the JSON moves the link.
                det.MonitoringUnitNumber = jsonDetector.FlmId;
                if (det.MonitoringUnitNumber!=0)
                {
                    var anaUnit = NewElements.Where(x => x is ObvariaMonitoringUnit && ((ObvariaMonitoringUnit)x).MonitoringUnitId== jsonDetector.FlmId).Select(x => x as ObvariaMonitoringUnit).FirstOrDefault();
                    if(anaUnit != null)
                    {
                        det.MonitoringUnitId = anaUnit.Id;
                    }
                }
                det.ObvariaElement = ObvariaElementType.Detector;
                det.ObvariaDeviceId = jsonDetector.DetectorId;
                det.OID = GetOIDForElement("FLA" + det.DetectorNb.ToString("D2"));
                SetSNMPDataToAppObjects(det);
                NewElements.Add(det);
            }
        }

        /// <summary>
        /// Merges the JSON expanders into one group under the selected element, matching each by
        /// ExpanderId. It then merges each expander's inputs, outputs and relays into groups keyed
        /// by that expander's Id, so two expanders never share such a group.
        /// </summary>
        private void AddExpanders(List<AppObject> appObjectsList, ObvariaJSONCentral jsonCentral, ObvariaCentralUnit centralUnit)
        {
            if (jsonCentral.Expanders.Any())
            {
                ObvariaExpanderGroup expanderGroup = appObjectsList.Where(x => x is ObvariaExpanderGroup && ((ObvariaExpanderGroup)x).ParentId == SelectedElement.Id).Select((a) => a as ObvariaExpanderGroup).FirstOrDefault();
                if (expanderGroup == null)
                {
                    expanderGroup = new ObvariaExpanderGroup(Translation.dictionary.Instance["Expanders"], SelectedElement.Id);
                    appObjectsList.Add(expanderGroup);
                    NewElements.Add(expanderGroup);
                }
                else
                {
                    NewElements.Add(expanderGroup);
                }
                foreach (var jsonExpander in jsonCentral.Expanders)
                {
                    string ExpanderName = Translation.dictionary.Instance["Expander"] + " " + jsonExpander.ExpanderId;

                    ObvariaExpander expander = appObjectsList.Where(x => x is ObvariaExpander && ((ObvariaExpander)x).ParentId == expanderGroup.Id && ((ObvariaExpander)x).ExpanderId == jsonExpander.ExpanderId).Select((a) => a as ObvariaExpander).FirstOrDefault();
                    if (expander == null)
                    {
                        // A new expander gets FluNumber from the central unit and an OID name of
                        // FLE plus its two-digit ExpanderId, such as FLE03.
                        expander = new ObvariaExpander(ExpanderName, expanderGroup.Id, jsonExpander);

                        if (centralUnit != null)
                        {
                            expander.FluNumber = centralUnit.CentralUnitId;
                        }
                        expander.ObvariaElement = ObvariaElementType.Expander;
                        expander.ObvariaDeviceId = jsonExpander.ExpanderId;
                        expander.DeviceType = ObvariaHelper.GetDeviceType(expander);
                        expander.OID = GetOIDForElement("FLE" + expander.ExpanderId.ToString("D2"));
                        SetSNMPDataToAppObjects(expander);
                        appObjectsList.Add(expander);
                        NewElements.Add(expander);
                    }
                    else
                    {
                        if (centralUnit != null)
                        {
                            expander.FluNumber = centralUnit.CentralUnitId;
                        }
                        // Updating copies id, type, serial number and bypass from the JSON
                        // expander before the device type is recomputed.
                        expander.ExpanderId = jsonExpander.ExpanderId;
                        expander.ExpanderType = jsonExpander.ExpanderType;
                        expander.SerialNumber = jsonExpander.ExpanderSerialNumber;
                        expander.ObvariaElement = ObvariaElementType.Expander;
                        expander.ObvariaDeviceId = jsonExpander.ExpanderId;
                        expander.DeviceType = ObvariaHelper.GetDeviceType(expander);
                        expander.Bypass = jsonExpander.Bypass;
                        expander.OID = GetOIDForElement("FLE" + expander.ExpanderId.ToString("D2"));
                        SetSNMPDataToAppObjects(expander);
                        NewElements.Add(expander);
                    }

                    // Input, output and relay groups are created only when the expander lists at
                    // least one item of that kind. An existing group is reused and still recorded
                    // in NewElements.
                    if (jsonExpander.ExpanderInputs.Any())
                    {
                        ObvariaInputGroup inpGroup = appObjectsList.Where(x => x is ObvariaInputGroup && ((ObvariaInputGroup)x).ParentId == expander.Id).Select((a) => a as ObvariaInputGroup).FirstOrDefault();
                        if (inpGroup == null)
                        {
                            inpGroup = new ObvariaInputGroup(Translation.dictionary.Instance["Inputs"], expander.Id);
                            appObjectsList.Add(inpGroup);
                            NewElements.Add(inpGroup);
                        }
                        else
                        {
                            NewElements.Add(inpGroup);
                        }
                        foreach (var inp in jsonExpander.ExpanderInputs)
                        {
                            string inpName = ExpanderName + Translation.dictionary.Instance["Input"] + " " + inp.InputNumber;


                            ObvariaExpanderInput obvariaExpanderInput = appObjectsList.Where(x => x is ObvariaExpanderInput && ((ObvariaExpanderInput)x).ParentId == inpGroup.Id && ((ObvariaExpanderInput)x).Nb == inp.InputNumber).Select((a) => a as ObvariaExpanderInput).FirstOrDefault();
                            if (obvariaExpanderInput == null)
                            {
                                obvariaExpanderInput = new ObvariaExpanderInput(inpName, inpGroup.Id, inp);
                                obvariaExpanderInput.ParentDeviceNumber = expander.ExpanderId;
                                obvariaExpanderInput.ParentDeviceType = "FLE";
                                obvariaExpanderInput.ObvariaElement = ObvariaElementType.ExpanderInput;
                                obvariaExpanderInput.ObvariaDeviceId = inp.InputNumber;
                                // The OID name combines the expander and input numbers: expander
                                // 3, input 1 gives FLE03_inp01.
                                obvariaExpanderInput.OID = GetOIDForElement("FLE" + expander.ExpanderId.ToString("D2") + "_inp" + obvariaExpanderInput.Nb.ToString("D2"));
                                SetSNMPDataToAppObjects(obvariaExpanderInput);
                                appObjectsList.Add(obvariaExpanderInput);
                                NewElements.Add(obvariaExpanderInput);
                            }
                            else
                            {
                                // On update, a missing event or area number becomes 0, and the
                                // parent device is set to this expander as an FLE device.
                                obvariaExpanderInput.EventNumber = inp.EventNumber.HasValue ? inp.EventNumber.Value : 0;
                                obvariaExpanderInput.AreaNumber = inp.AreaNumber.HasValue ? inp.AreaNumber.Value : 0;
                                obvariaExpanderInput.Negation = inp.Negation;
                                obvariaExpanderInput.ParentDeviceNumber = expander.ExpanderId;
                                obvariaExpanderInput.ParentDeviceType = "FLE";
                                obvariaExpanderInput.Nb = inp.InputNumber;
                                obvariaExpanderInput.ObvariaElement = ObvariaElementType.ExpanderInput;
                                obvariaExpanderInput.ObvariaDeviceId = inp.InputNumber;
                                obvariaExpanderInput.OID = GetOIDForElement("FLE" + expander.ExpanderId.ToString("D2") + "_inp" + obvariaExpanderInput.Nb.ToString("D2"));
                                SetSNMPDataToAppObjects(obvariaExpanderInput);
                                NewElements.Add(obvariaExpanderInput);
                            }
                        }
                    }

                    if (jsonExpander.ExpanderOutputs.Any())
                    {
                        ObvariaOutputGroup outGroup = appObjectsList.Where(x => x is ObvariaOutputGroup && ((ObvariaOutputGroup)x).ParentId == expander.Id).Select((a) => a as ObvariaOutputGroup).FirstOrDefault();
                        if (outGroup == null)
                        {
                            outGroup = new ObvariaOutputGroup(Translation.dictionary.Instance["Outputs"], expander.Id);
                            appObjectsList.Add(outGroup);
                            NewElements.Add(outGroup);
                        }
                        else
                        {
                            NewElements.Add(outGroup);
                        }
                        foreach (var outp in jsonExpander.ExpanderOutputs)
                        {
                            string outpName = ExpanderName + Translation.dictionary.Instance["Output"] + " " + outp.OutputNumber;


                            ObvariaExpanderOutput obvariaExpanderOutput = appObjectsList.Where(x => x is ObvariaExpanderOutput && ((ObvariaExpanderOutput)x).ParentId == outGroup.Id && ((ObvariaExpanderOutput)x).Nb == outp.OutputNumber).Select((a) => a as ObvariaExpanderOutput).FirstOrDefault();
                            if (obvariaExpanderOutput == null)
                            {
                                obvariaExpanderOutput = new ObvariaExpanderOutput(outpName, outGroup.Id, outp);
                                obvariaExpanderOutput.ParentDeviceNumber = expander.ExpanderId;
                                obvariaExpanderOutput.ParentDeviceType = "FLE";
                                obvariaExpanderOutput.ObvariaElement = ObvariaElementType.ExpanderOutput;
                                obvariaExpanderOutput.ObvariaDeviceId = outp.OutputNumber;
                                // Output OID names use the _out suffix, such as FLE03_out02.
                                obvariaExpanderOutput.OID = GetOIDForElement("FLE" + expander.ExpanderId.ToString("D2") + "_out" + obvariaExpanderOutput.Nb.ToString("D2"));
                                SetSNMPDataToAppObjects(obvariaExpanderOutput);
                                appObjectsList.Add(obvariaExpanderOutput);
                                NewElements.Add(obvariaExpanderOutput);
                            }
                            else
                            {
                                // On update, a missing event or area number becomes 0.
                                obvariaExpanderOutput.EventNumber = outp.EventNumber.HasValue ? outp.EventNumber.Value : 0;
                                obvariaExpanderOutput.AreaNumber = outp.AreaNumber.HasValue ? outp.AreaNumber.Value : 0;
                                obvariaExpanderOutput.Negation = outp.Negation;
                                obvariaExpanderOutput.ParentDeviceNumber = expander.ExpanderId;
                                obvariaExpanderOutput.ParentDeviceType = "FLE";
                                obvariaExpanderOutput.ObvariaElement = ObvariaElementType.ExpanderOutput;
                                obvariaExpanderOutput.ObvariaDeviceId = outp.OutputNumber;
                                obvariaExpanderOutput.Nb = outp.OutputNumber;
                                obvariaExpanderOutput.OID = GetOIDForElement("FLE" + expander.ExpanderId.ToString("D2") + "_out" + obvariaExpanderOutput.Nb.ToString("D2"));
                                SetSNMPDataToAppObjects(obvariaExpanderOutput);
                                NewElements.Add(obvariaExpanderOutput);
                            }
                        }
                    }

                    if (jsonExpander.ExpanderRelays.Any())
                    {
                        ObvariaRelayGroup relGroup = appObjectsList.Where(x => x is ObvariaRelayGroup && ((ObvariaRelayGroup)x).ParentId == expander.Id).Select((a) => a as ObvariaRelayGroup).FirstOrDefault();
                        if (relGroup == null)
                        {
                            relGroup = new ObvariaRelayGroup(Translation.dictionary.Instance["Relays"], expander.Id);
                            appObjectsList.Add(relGroup);
                            NewElements.Add(relGroup);
                        }
                        else
                        {
                            NewElements.Add(relGroup);
                        }
                        foreach (var jsonRelay in jsonExpander.ExpanderRelays)
                        {
                            string relName = ExpanderName + Translation.dictionary.Instance["Relay"] + " " + jsonRelay.RelayNumber;

                            ObvariaExpanderRelay obvariaExpanderRelay = appObjectsList.Where(x => x is ObvariaExpanderRelay && ((ObvariaExpanderRelay)x).ParentId == relGroup.Id && ((ObvariaExpanderRelay)x).Nb == jsonRelay.RelayNumber).Select((a) => a as ObvariaExpanderRelay).FirstOrDefault();
                            if (obvariaExpanderRelay == null)
                            {
                                obvariaExpanderRelay = new ObvariaExpanderRelay(relName, relGroup.Id, jsonRelay);
                                obvariaExpanderRelay.ParentDeviceNumber = expander.ExpanderId;
                                obvariaExpanderRelay.ParentDeviceType = "FLE";
                                obvariaExpanderRelay.ObvariaElement = ObvariaElementType.ExpanderRelay;
                                obvariaExpanderRelay.ObvariaDeviceId = jsonRelay.RelayNumber;
                                // Relay OID names use the _rel suffix, such as FLE03_rel01.
                                obvariaExpanderRelay.OID = GetOIDForElement("FLE" + expander.ExpanderId.ToString("D2") + "_rel" + obvariaExpanderRelay.Nb.ToString("D2"));
                                SetSNMPDataToAppObjects(obvariaExpanderRelay);
                                appObjectsList.Add(obvariaExpanderRelay);
                                NewElements.Add(obvariaExpanderRelay);
                            }
                            else
                            {
                                // On update, a missing event or area number becomes 0.
                                obvariaExpanderRelay.EventNumber = jsonRelay.EventNumber.HasValue ? jsonRelay.EventNumber.Value : 0;
                                obvariaExpanderRelay.AreaNumber = jsonRelay.AreaNumber.HasValue ? jsonRelay.AreaNumber.Value : 0;
                                obvariaExpanderRelay.ParentDeviceNumber = expander.ExpanderId;
                                obvariaExpanderRelay.ParentDeviceType = "FLE";
                                obvariaExpanderRelay.Negation = jsonRelay.Negation;
                                obvariaExpanderRelay.Nb = jsonRelay.RelayNumber;
                                obvariaExpanderRelay.ObvariaElement = ObvariaElementType.ExpanderRelay;
                                obvariaExpanderRelay.ObvariaDeviceId = jsonRelay.RelayNumber;
                                obvariaExpanderRelay.OID = GetOIDForElement("FLE" + expander.ExpanderId.ToString("D2") + "_rel" + obvariaExpanderRelay.Nb.ToString("D2"));
                                SetSNMPDataToAppObjects(obvariaExpanderRelay);
                                NewElements.Add(obvariaExpanderRelay);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a fresh IO device list from the JSON central unit and assigns it to SNMPDevices,
        /// replacing any earlier list. An empty JSON list leaves the unit with an empty list. These
        /// devices are not matched against existing objects and are not added to NewElements.
        /// </summary>
        private void AddIODevices(ObvariaCentralUnit centralUnit, ObvariaJSONCentral jsonCentral)
        {
            List<ObvariaIODevice> devices = new List<ObvariaIODevice>();
            if (jsonCentral.IODevices.Any())
            {
                foreach(var item in jsonCentral.IODevices)
                {
                    ObvariaIODevice device = new ObvariaIODevice(item);
                    if(item.IODeviceInputs.Any())
                    {
                        foreach (var inp in item.IODeviceInputs)
                        {
                            // An ObjectId containing # selects the hash variant of the input
                            // class. Otherwise the plain input class is used.
                            if (!inp.ObjectId.Contains('#'))
                            {
                                ObvariaIODeviceInput input = new ObvariaIODeviceInput(inp);
                                device.Inputs.Add(input);
                            }
                            else
                            {
                                ObvariaIODeviceHashInput input = new ObvariaIODeviceHashInput(inp);
                                device.Inputs.Add(input);
                            }
                        }
                    }
                    
                    if (item.IODeviceOutputs.Any())
                    {
                        foreach (var outp in item.IODeviceOutputs)
                        {
                            // Outputs are split the same way: a # in ObjectId selects the hash
                            // output class.
                            if (!outp.ObjectId.Contains('#'))
                            {
                                ObvariaIODeviceOutput output = new ObvariaIODeviceOutput(outp);
                                device.Outputs.Add(output);
                            }
                            else
                            {
                                ObvariaIODeviceHashOutput output = new ObvariaIODeviceHashOutput(outp);
                                device.Outputs.Add(output);
                            }
                        }
                    }

                    devices.Add(device);
                }
            }
            // Assigned even when the JSON unit lists no IO devices, so any earlier devices are
            // cleared.
            centralUnit.SNMPDevices = devices;
        }

    }
}
