/*
 * Reads a JSON project description and a MIB file, then merges the project into the list of
 * application objects under one selected central unit. LoadConfigurationFromFile must run first:
 * it fills JSONStructure, SNMPModules and MibStructure, which updateConfiguration and every
 * private helper read. updateConfiguration hands off to AddCentralUnits. That method updates the
 * selected unit, then finds or creates a group and child objects for areas, sectors, inputs,
 * outputs, relays, monitoring units, detectors and expanders. It also rebuilds the IO device list.
 * Every touched object is appended to the inherited NewElements list, gets an OID from
 * GetOIDForElement and gets per-object SNMP entries from SetSNMPDataToAppObjects.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using Utilities;
using Obvaria.Configuration;
using Lextm.SharpSnmpLib.Mib;
using System.IO;
using System;
using Path = System.IO.Path;
using Calsavex.NIS.Common.Essential.Integrations;

namespace Calsavex.NIS.Common
{
	/// <summary>
	/// Depends on inherited state (Error, ErrorMessage, FilesLoadedOk, NewElements,
	/// SelectedElement, AppObjects) that both public overrides write and the helpers read, so one
	/// instance carries data from the load call into the update call.
	/// </summary>
	public class VaryaConfigurationUpdater : DeviceFileConfiguration
	{


		#region properties

		/// <summary>
		/// Deserialized JSON project; it stays null until the JSON part of
		/// LoadConfigurationFromFile succeeds, and the Add helpers check it before walking project
		/// data.
		/// </summary>
		public VaryaJSONFile JSONStructure;

		/// <summary>
		/// Last JSON deserialization error recorded by the load; it is reset to null at the start
		/// of every LoadConfigurationFromFile call.
		/// </summary>
		private Exception VaryaJSONException;
		/// <summary>
		/// First MIB parse error of the last load, or the MibException caught there; it is reset
		/// together with VaryaJSONException.
		/// </summary>
		private MibException VaryaMIBException;

		/// <summary>
		/// Object tree taken from ObjectRegistry.Default; IfModuleContainsElement searches it for
		/// parent names that the parsed module itself does not define.
		/// </summary>
		public IObjectTree SNMPModules { get; set; }
		public Parser MibParser;
		/// <summary>
		/// Modules parsed from the MIB file; the lookups in this class only ever search the first
		/// module in this sequence.
		/// </summary>
		public IEnumerable<IModule> MibStructure;

		private void HandleFileLoadError()
		{

		}

		/// <summary>
		/// Expects filename[0] to be the JSON path and filename[1] the MIB path. A shorter array
		/// throws inside the try, so the general catch logs the error and the method returns false.
		/// Every failure path sets Error and clears FilesLoadedOk before returning false.
		/// </summary>
		public override bool LoadConfigurationFromFile(params string[] filename)
		{
			bool res = true;
			VaryaJSONException = null;
			VaryaMIBException = null;
			try
			{

				DefaultObjectRegistry registry = DefaultObjectRegistry.Instance;
				// The Error delegate marks each JSON error as handled so deserialization carries
				// on; res becomes false and VaryaJSONException keeps the most recent error, which
				// is checked after the call.
				JSONStructure = JsonConvert.DeserializeObject<VaryaJSONFile>(File.ReadAllText(filename[0]), new JsonSerializerSettings
				{
					NullValueHandling = NullValueHandling.Include,
					DefaultValueHandling = DefaultValueHandling.Include,

					Error = delegate (object sender, Newtonsoft.Json.Serialization.ErrorEventArgs args)
					{
						Exception currentError = args.ErrorContext.Error;
						res = false;
						args.ErrorContext.Handled = true;

						if (!res)
						{
							VaryaJSONException = currentError;
						}
					}
				});


				// A recorded JSON error is rethrown so that it reaches the general catch below,
				// which logs it and returns false before any MIB parsing starts.
				if (VaryaJSONException != null)
				{
					Error = VaryaJSONException;
					FilesLoadedOk = false;
					throw VaryaJSONException;

				}

				// SNMPModules must be set before any OID is built, because GetOIDForElement falls
				// back to it through IfModuleContainsElement.
				SNMPModules = ObjectRegistry.Default.Tree;
				MibParser = new Parser();

				IEnumerable<MibException> errorList = new List<MibException>();
				// Only the single MIB path is parsed; parse problems come back through errorList
				// instead of being thrown.
				MibStructure = MibParser.ParseToModules(new List<string> {  filename[1] }, out errorList); 

				// FilesLoadedOk becomes true only when the MIB parse reported no errors; the JSON
				// part already passed by this point.
				if (errorList.Any())
				{
					res = false;
					VaryaMIBException = errorList.First();
					FilesLoadedOk = false;
				}
				else
				{
					FilesLoadedOk = true;
				}
				// Throwing the first MIB error sends control into the MibException catch, so a MIB
				// problem and a thrown MibException end the same way.
				if (VaryaMIBException != null)
				{
					Error = VaryaMIBException;
					FilesLoadedOk = false;
					throw VaryaMIBException;
				}


			}
			catch (MibException e)
			{
				// MIB failures land here. The translated "Error" text becomes ErrorMessage, the
				// exception is stored and logged with its inner exceptions, and the method returns
				// false.
				ErrorMessage = Translation.dictionary.Instance["Error"];
				VaryaMIBException = e;
				FilesLoadedOk = false;
				Error = e;
				LogsTools.AddErrorToFileWithInnerExceptions("Varya configuration update error: ", e);
				return false;

			}
			catch (Exception e)
			{
				// Any other failure ends here, including a missing file, a short filename array or
				// the rethrown JSON error; it is stored in VaryaJSONException and in Error.
				ErrorMessage = Translation.dictionary.Instance["Error"];
				VaryaJSONException = e;
				FilesLoadedOk = false;
				Error = e;
				LogsTools.AddErrorToFileWithInnerExceptions("Varya configuration update error: ", e);

				return false;
			}


			// Execution reaches this line only when neither a JSON nor a MIB error was recorded,
			// because both error paths throw first; res is still true here.
			return res;
		}

		/// <summary>
		/// Returns false without reporting an error when JSONStructure is null. An exception, such
		/// as an invalid cast when selectedObject is not a VaryaCentralUnit, is caught below, and
		/// the error is then reported to progressReporter with percent 0.
		/// </summary>
		public override bool updateConfiguration(List<AppObject> appObjectsList, AppObject selectedObject, progressTextPercentReportDel progressReporter)
		{
			bool res = false;

			try
			{
				// AppObjects is assigned before the helpers run, because many of them search
				// this.AppObjects for existing groups and children.
				this.AppObjects = appObjectsList;
				SelectedElement = (VaryaCentralUnit)selectedObject;

				progressReporter.Invoke(Translation.dictionary.Instance["Working"], 100);

				if (JSONStructure != null)
				{
					// Merging proceeds only when CheckIsNotObvariaProject returns true; otherwise
					// the update is refused with the translated "Wrong central type" error.
					if (CheckIsNotObvariaProject(JSONStructure) == true)
					{
						AddCentralUnits(appObjectsList);
						// The selected unit's children are collected only after AddCentralUnits
						// has finished, and that list is handed to RemoveElements.
						List<AppObject> elemsToRemove = GetAllChildren(this.AppObjects, (SelectedElement as VaryaCentralUnit).Id);

						RemoveElements(elemsToRemove);

						progressReporter.Invoke(Translation.dictionary.Instance["Complete"], 100);
						res = true;
					}
					else
					{
						ErrorMessage = Translation.dictionary.Instance["Error"];
						string erMess = Translation.dictionary.Instance["Wrong central type"];

						// This exception is never thrown; it only carries the message into Error
						// and into the log entry.
						Exception er = new Exception(Translation.dictionary.Instance["Wrong central type"]);
						res = false;
						Error = er;

						progressReporter.Invoke(Translation.dictionary.Instance["Error"], 0);

						LogsTools.AddErrorToFileWithInnerExceptions("Varya configuration update error: ", er);
					}


				}
			}
			catch (Exception e)
			{
				// Exceptions from the helpers end up here, including the "Invalid network
				// credentials" exception that AddCentralUnits throws when the selected unit is not
				// in the list.
				ErrorMessage = Translation.dictionary.Instance["Error"];
				res = false;
				Error = e;
				progressReporter.Invoke(Translation.dictionary.Instance["Error"], 0);
				LogsTools.AddErrorToFileWithInnerExceptions("Varya configuration update error: ", e);

			}
			return res;


		}

		/// <summary>
		/// Inspects only the first monitoring unit of the first central unit in the JSON and
		/// returns false when its FlmMode equals FLM05_ARYANA_FLD. If either list is empty,
		/// FirstOrDefault yields null and the property access throws, which updateConfiguration's
		/// catch turns into a failed update.
		/// </summary>
		private bool CheckIsNotObvariaProject(VaryaJSONFile varyaJSON)
		{
			if(varyaJSON.project.UnitsCentral.FirstOrDefault().MonitoringUnits.FirstOrDefault().FlmMode == (int)Obvaria.Configuration.VaryaDeviceMode.FLM05_ARYANA_FLD)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Searches the first parsed module for the first entity with exactly this name and returns
		/// it as an ObjectType. It returns null when there is no MIB data, no match, or the first
		/// match is not an ObjectType.
		/// </summary>
		private ObjectType GetValueFromObjectProperty(string name)
		{
			ObjectType res = null;

			if (MibStructure != null && MibStructure.Any())
			{
				// The name filter runs before the cast, so a non-ObjectType entity with the wanted
				// name gives null even if a later entity of the same name is an ObjectType.
				var obj = MibStructure.ToList()[0].Entities.Where(x => x.Name == name).ToList().Select(x => x as ObjectType).FirstOrDefault();


				if (obj != null)
				{
					res = obj;
				}
			}

			return res;
		}

		/// <summary>
		/// Tries each name in the first module's Dependents as a module for SNMPModules.Find with
		/// the trimmed element name. The first hit is stored in parent and true is returned; with
		/// no hit, parent is left unchanged. Throws when MibStructure is null or has no modules.
		/// </summary>
		private bool IfModuleContainsElement(string element, ref IDefinition parent)
		{
			bool res = false;

			List<string> moduleParents = MibStructure.ToList()[0].Dependents.ToList();

			foreach (string item in moduleParents)
			{
				IDefinition obj = SNMPModules.Find(item, element.Trim());
				if (obj != null)
				{
					res = true;
					parent = obj;
					return res;
				}
			}
			return res;
		}

		/// <summary>
		/// returns OID of object with given name from initialized MIB file
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		private string GetOIDForElement(string name)
		{
			// Builds a dotted OID by walking Parent names upward and prepending each ancestor's
			// Value. Example: an entity with Value 1, parent Value 3 and grandparent Value 5 that
			// has no parent gives "1", then ".1", "3.1", ".3.1" and finally "5.3.1", with no
			// leading dot. An unknown name gives "". Throws when MibStructure is null and returns
			// "" when it is empty.
			string res = "";

			if (MibStructure == null)
			{
				throw new Exception("cannot load mib file");
			}

			if (MibStructure != null && MibStructure.Any())
			{
				IEntity currentEl = MibStructure.ToList()[0].Entities.Where(x => x.Name == name).ToList().FirstOrDefault();

				if (currentEl != null)
				{
					string par = currentEl.Parent;

					res = currentEl.Value.ToString();

					// A dot goes in front only when another arc will be prepended, so the finished
					// OID starts with a number once the chain reaches a root entity.
					if (!string.IsNullOrEmpty(par))
					{
						res = "." + res;
					}


					if (currentEl != null)
					{
						while (!string.IsNullOrEmpty(par))
						{
							// Parents are first looked up in the same first module. Every step
							// rescans its entity list, so the cost grows with the depth of the
							// chain times the number of entities.
							IEntity parent = MibStructure.ToList()[0].Entities.Where(x => x.Name == par).ToList().FirstOrDefault();
							if (parent != null)
							{
								res = res.Insert(0, parent.Value.ToString());
								par = parent.Parent;

								if (!string.IsNullOrEmpty(par))
								{
									res = "." + res;
								}
							}
							else
							{
								IDefinition parentModule = null;

								// A parent that the module does not define is resolved through the
								// registry tree, so an OID can continue into imported modules.
								if (IfModuleContainsElement(par, ref parentModule))
								{
									res = res.Insert(0, parentModule.Value.ToString());
									par = parentModule.Parent;

									if (!string.IsNullOrEmpty(par))
									{
										res = "." + res;
									}
								}
								else
								{
									// An ancestor found nowhere ends the walk. The dot already
									// prepended for it stays, so such an OID starts with ".".
									par = "";
								}
							}
						}

					}
				}

			}

			return res;
		}

		/// <summary>
		/// Sets data from MIB structure; sets objects list with SNMP data unavailable on Json representation
		/// </summary>
		/// <param name="el"></param>
		/// 

		private void SetSNMPDataToAppObjects(Obvaria.Interfaces.IObvariaElement el)
		{

			el.ObvariaSNMPData = new List<Obvaria.Events.ObvariaOID>();

			foreach (string item in el.PossibleSNMPObjects)
			{
				Obvaria.Events.ObvariaOID data = new Obvaria.Events.ObvariaOID();

				data.Description = item;

				ObjectType obj = GetValueFromObjectProperty(item);
				if (obj != null)
				{
					// Uses only the matched object's own Value and does not walk its parent chain
					// the way GetOIDForElement does; Value 4 becomes ".4".
					data.Value = "." + obj.Value.ToString();

					// The MIB syntax is reduced to three type labels: Integer32 for integer
					// syntax, Octet for octet strings, and DefVal for every other syntax.
					if (obj.Syntax is IntegerType)
					{
						data.DataType = Symbol.Integer32.ToString();
					}
					else if (obj.Syntax is OctetStringType)
					{
						data.DataType = Symbol.Octet.ToString();
					}
					else
					{
						data.DataType = Symbol.DefVal.ToString();
					}
				}

				el.ObvariaSNMPData.Add(data);
			}
		}

		/// <summary>
		/// For each JSON sector, looks for any VaryaSector with Nb equal to SectorId in the whole
		/// list, not only under this group. A match is updated in place and keeps its current
		/// parent. A new sector is created under VaryaSectorGroupItem and appended to the list.
		/// Both kinds go into NewElements.
		/// </summary>
		private void AddSectors(List<AppObject> appObjectsList, VaryaSectorGroup VaryaSectorGroupItem)
		{
			if (JSONStructure != null )
			{
				foreach (var item in JSONStructure.project.Sectors)
				{
					VaryaSector sector = appObjectsList.Where(x => x is VaryaSector && (x as VaryaSector).Nb == item.SectorId).Select(a => a as VaryaSector).FirstOrDefault();

					if (sector == null)
					{
						sector = new VaryaSector(VaryaSectorGroupItem.Id, item);

						sector.VaryaElement = ObvariaElementType.SectorManual;
						sector.VaryaDeviceId = item.SectorId;
						// The OID name pads the number to two digits: Nb 7 gives "sector07", while
						// Nb 123 stays "sector123".
						sector.OID = GetOIDForElement("sector" + sector.Nb.ToString("D2"));
						SetSNMPDataToAppObjects(sector);

						NewElements.Add(sector);
						appObjectsList.Add(sector);

					}
					else
					{
						// A missing AreaNb in the JSON is stored as 0.
						sector.AreaNb = item.AreaNb.HasValue ? item.AreaNb.Value : 0;
						sector.MonitoringUnitFlmId = item.FlmId;
						sector.SectorOrdinalNumber = item.SectorNb;
						sector.VaryaElement = ObvariaElementType.SectorManual;
						sector.VaryaDeviceId = item.SectorId;
						
						sector.Name = item.SectorName;
						sector.OID = GetOIDForElement("sector" + sector.Nb.ToString("D2"));
						SetSNMPDataToAppObjects(sector);
						NewElements.Add(sector);
					}
				}
			}
		}

		/// <summary>
		/// Works like AddSectors, matching VaryaArea objects by PartitionNb against AreaId across
		/// the whole list. Existing areas get their JSON fields copied, and new ones are created
		/// under the given group.
		/// </summary>
		private void AddAreas(List<AppObject> appObjectsList, VaryaAreaGroup VaryaSectorGroupItem)
		{
			if (JSONStructure != null)
			{
				foreach (var item in JSONStructure.project.Areas)
				{
					VaryaArea area = appObjectsList.Where(x => x is VaryaArea && (x as VaryaArea).PartitionNb == item.AreaId).Select(a => a as VaryaArea).FirstOrDefault();

					if (area == null)
					{
						area = new VaryaArea(VaryaSectorGroupItem.Id, item);

						area.VaryaElement = ObvariaElementType.AreaManual;
						area.VaryaDeviceId = item.AreaId;
						// With PartitionNb 3, the MIB entity looked up is "area03".
						area.OID = GetOIDForElement("area" + area.PartitionNb.ToString("D2"));
						SetSNMPDataToAppObjects(area);

						NewElements.Add(area);
						appObjectsList.Add(area);

					}
					else
					{
						area.AreaType = item.Type;
						area.Description = item.Description;
						area.VaryaElement = ObvariaElementType.AreaManual;
						area.VaryaDeviceId = item.AreaId;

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
		/// updates selected central unit with data from JSON file; main container method
		/// </summary>
		/// <param name="appObjectsList"></param>
		/// 

		private void AddCentralUnits(List<AppObject> appObjectsList)
		{
			if (JSONStructure != null)
			{
				foreach (VaryaJSONCentral jsonCentral in JSONStructure.project.UnitsCentral)
				{
					// For FluId 2 the name is the translated "Central unit" text, then " 2 ", then
					// the project name.
					string name = Translation.dictionary.Instance["Central unit"] + " " + jsonCentral.FluId + " " + JSONStructure.project.Name;


					//compare selected with current

					VaryaCentralUnit unit = appObjectsList.Where(x => x is VaryaCentralUnit && x.Id == SelectedElement.Id)
						.Select(a => a as VaryaCentralUnit).FirstOrDefault();


					if (unit != null)
					{
						unit.Name = name;
						unit.CentralUnitId = jsonCentral.FluId;
						unit.VaryaDeviceId = jsonCentral.FluId;
						unit.VaryaElement = ObvariaElementType.CentralUnitManual;

						unit.DeviceType = VaryaHelper.GetDeviceType(unit);

						unit.SerialNumber = jsonCentral.FluSerialNumber;
						unit.CentralUnitAccessCode = jsonCentral.FluAccessCode;
						unit.CentralUnitExternIp = jsonCentral.FluExternIP.ToString();
						unit.CentralUnitExternPort = jsonCentral.FluExternPort;
						unit.CentralUnitbypass = jsonCentral.FluBypass;

						// CentralUnitId 3 gives the MIB name "FLU03", and the unit's input, output
						// and relay names build on the same prefix.
						unit.OID = GetOIDForElement("FLU" + unit.CentralUnitId.ToString("D2"));
						SetSNMPDataToAppObjects(unit);
						NewElements.Add(unit);

						//add Areas
						if (JSONStructure.project.Areas.Any())
						{
							VaryaAreaGroup areaGroup = this.AppObjects.Where(x => x is VaryaAreaGroup && (x as VaryaAreaGroup).ParentId == unit.Id).Select(a => a as VaryaAreaGroup).FirstOrDefault();

							if (areaGroup == null)
							{
								areaGroup = new VaryaAreaGroup(Translation.dictionary.Instance["Areas"], unit.Id);
								NewElements.Add(areaGroup);
								this.AppObjects.Add(areaGroup);
							}
							else
							{
								NewElements.Add(areaGroup);
							}


							AddAreas(this.AppObjects, areaGroup);
						}


						//add sectors
						if (JSONStructure.project.Sectors.Any())
						{
							VaryaSectorGroup sectorGroup = this.AppObjects.Where(x => x is VaryaSectorGroup && (x as VaryaSectorGroup).ParentId == unit.Id).Select(a => a as VaryaSectorGroup).FirstOrDefault();

							if (sectorGroup == null)
							{
								sectorGroup = new VaryaSectorGroup(Translation.dictionary.Instance["Sectors"], unit.Id);
								NewElements.Add(sectorGroup);
								this.AppObjects.Add(sectorGroup);
							}
							else
							{
								NewElements.Add(sectorGroup);
							}


							AddSectors(this.AppObjects, sectorGroup);
						}

						//add inputs to central unit
						AddCentralUnitInputs(appObjectsList, unit, jsonCentral);

						//output section
						AddCentralUnitOutputs(appObjectsList, unit, jsonCentral);

						//add relay section
						AddCentralUnitRelays(appObjectsList, unit, jsonCentral);

						//MONITORING UNITS
						AddMonitoringUnits(appObjectsList, unit, jsonCentral);

						//DETECTORS SECTION
						if (jsonCentral.Detectors.Any())
						{
							VaryaDetectorGroup detectorGroup = appObjectsList.Where(x => x is VaryaDetectorGroup && (x as VaryaDetectorGroup).ParentId == SelectedElement.Id)
								.Select(a => a as VaryaDetectorGroup).FirstOrDefault();

							if (detectorGroup == null)
							{
								detectorGroup = new VaryaDetectorGroup(Translation.dictionary.Instance["Detectors"], SelectedElement.Id);
								NewElements.Add(detectorGroup);
								appObjectsList.Add(detectorGroup);

							}
							else
							{
								NewElements.Add(detectorGroup);
							}

							foreach (VaryaJSONDetector detector in jsonCentral.Detectors)
							{
								// Central-unit detectors receive the unit's DeviceType and
								// CentralUnitId as parent device type and number.
								AddDetectors(appObjectsList, detector, detectorGroup.Id, unit.DeviceType, unit.CentralUnitId);
							}
						}

						// Replaces the unit's IO device list outright, so with several JSON
						// central units only the last one's devices remain.
						AddIODevices(unit, jsonCentral);

						AddExpanders(appObjectsList, jsonCentral, unit);
					}
					else
					{
						throw new Exception(Translation.dictionary.Instance["Invalid network credentials"]);
					}


				}
			}


		}

		/// <summary>
		/// Finds or creates the input group under this unit, then matches each JSON input by group
		/// and InputNumber. A match is updated from the JSON; otherwise a new input is created and
		/// appended. Every input ends up in NewElements and receives an OID and SNMP data.
		/// </summary>
		private void AddCentralUnitInputs(List<AppObject> appObjectsList, VaryaCentralUnit centralUnit, VaryaJSONCentral jsonCentral)
		{
			if (JSONStructure != null)
			{
				if (jsonCentral.FluInputs.Any())
				{
					VaryaInputGroup inputGroup = this.AppObjects.Where(x => x is VaryaInputGroup && (x as VaryaInputGroup).ParentId == centralUnit.Id).Select(a => a as VaryaInputGroup).FirstOrDefault();

					if (inputGroup == null)
					{
						inputGroup = new VaryaInputGroup(Translation.dictionary.Instance["Inputs"], centralUnit.Id);
						this.AppObjects.Add(inputGroup);
						NewElements.Add(inputGroup);
					}
					else
					{
						NewElements.Add(inputGroup);
					}


					foreach (var inp in jsonCentral.FluInputs)
					{
						// For a unit named "U" and input 4, the name is "U/" followed by the
						// translated "Input" text and " 4".
						string inputName = centralUnit.Name + "/" + Translation.dictionary.Instance["Input"] + " " + inp.InputNumber.ToString();

						VaryaCentralUnitInput jsonInput = this.AppObjects.Where(x => x is VaryaCentralUnitInput && (x as VaryaCentralUnitInput).ParentId == inputGroup.Id
						&& (x as VaryaCentralUnitInput).Nb == inp.InputNumber).Select(a => a as VaryaCentralUnitInput).FirstOrDefault();



						if (jsonInput == null)
						{
							jsonInput = new VaryaCentralUnitInput(inputName, inputGroup.Id, inp);

							jsonInput.ParentDeviceNumber = centralUnit.CentralUnitId;
							jsonInput.VaryaElement = ObvariaElementType.ManuaCentralUnitInput;
							jsonInput.VaryaDeviceId = inp.InputNumber;
							jsonInput.ParentDeviceType = "FLU";
							// With CentralUnitId 3 and input 4, the MIB name is "FLU03_inp04".
							jsonInput.OID = GetOIDForElement("FLU" + centralUnit.CentralUnitId.ToString("D2") + "_inp" + jsonInput.Nb.ToString("D2"));

							SetSNMPDataToAppObjects(jsonInput);


							NewElements.Add(jsonInput);
							appObjectsList.Add(jsonInput);
						}
						else
						{
							// Missing area and event numbers in the JSON are stored as 0.
							jsonInput.AreaNumber = inp.AreaNumber.HasValue ? inp.AreaNumber.Value : 0;

							
							jsonInput.EventNumber = inp.EventNumber.HasValue ? inp.EventNumber.Value : 0;
							jsonInput.ParentDeviceNumber = centralUnit.CentralUnitId;
							jsonInput.ParentDeviceType = "FLU";
							jsonInput.Nb = inp.InputNumber;
							jsonInput.Negation = inp.Negation;
							jsonInput.VaryaElement = ObvariaElementType.ManuaCentralUnitInput;
							jsonInput.VaryaDeviceId = inp.InputNumber;
							jsonInput.OID = GetOIDForElement("FLU" + centralUnit.CentralUnitId.ToString("D2") + "_inp" + jsonInput.Nb.ToString("D2"));

							SetSNMPDataToAppObjects(jsonInput);
							NewElements.Add(jsonInput);
						}



					}
				}
			}
		}

		/// <summary>
		/// Mirrors AddCentralUnitInputs for outputs: the group comes from ParentId equal to the
		/// unit's Id, each output is matched on OutputNumber, and MIB names look like
		/// "FLU03_out02".
		/// </summary>
		private void AddCentralUnitOutputs(List<AppObject> appObjectsList, VaryaCentralUnit centralUnit, VaryaJSONCentral jsonCentral)
		{
			if (JSONStructure != null)
			{
				if (jsonCentral.FluOutputs.Any())
				{
					VaryaOutputGroup outputGroup = this.AppObjects.Where(x => x is VaryaOutputGroup && (x as VaryaOutputGroup).ParentId == centralUnit.Id).Select(a => a as VaryaOutputGroup).FirstOrDefault();

					if (outputGroup == null)
					{
						outputGroup = new VaryaOutputGroup(Translation.dictionary.Instance["Outputs"], centralUnit.Id);
						NewElements.Add(outputGroup);
						this.AppObjects.Add(outputGroup);

					}
					else
					{
						NewElements.Add(outputGroup);
					}


					foreach (var outp in jsonCentral.FluOutputs)
					{
						VaryaCentralUnitOutput jsonOutput = this.AppObjects.Where(x => x is VaryaCentralUnitOutput && (x as VaryaCentralUnitOutput).ParentId == outputGroup.Id
						 && (x as VaryaCentralUnitOutput).Nb == outp.OutputNumber).Select(a => a as VaryaCentralUnitOutput).FirstOrDefault();


						if (jsonOutput == null)
						{
							jsonOutput = new VaryaCentralUnitOutput(centralUnit.Name + "/" + Translation.dictionary.Instance["Output"] + " " + outp.OutputNumber.ToString(), outputGroup.Id, outp);

							jsonOutput.ParentDeviceNumber = centralUnit.CentralUnitId;
							jsonOutput.ParentDeviceType = "FLU";
							jsonOutput.VaryaElement = ObvariaElementType.ManualCentralUnitOutput;
							jsonOutput.VaryaDeviceId = outp.OutputNumber;
							jsonOutput.OID = GetOIDForElement("FLU" + centralUnit.CentralUnitId.ToString("D2") + "_out" + jsonOutput.Nb.ToString("D2"));

							SetSNMPDataToAppObjects(jsonOutput);


							NewElements.Add(jsonOutput);
							appObjectsList.Add(jsonOutput);

						}
						else
						{
							// Missing area and event numbers in the JSON are stored as 0.
							jsonOutput.AreaNumber = outp.AreaNumber.HasValue ? outp.AreaNumber.Value : 0;
							
							jsonOutput.EventNumber = outp.EventNumber.HasValue ? outp.EventNumber.Value : 0;
							jsonOutput.Nb = outp.OutputNumber;
							jsonOutput.ParentDeviceNumber = centralUnit.CentralUnitId;
							jsonOutput.ParentDeviceType = "FLU";
							jsonOutput.Negation = outp.Negation;
							jsonOutput.VaryaElement = ObvariaElementType.ManualCentralUnitOutput;
							jsonOutput.VaryaDeviceId = outp.OutputNumber;
							jsonOutput.OID = GetOIDForElement("FLU" + centralUnit.CentralUnitId.ToString("D2") + "_out" + jsonOutput.Nb.ToString("D2"));
							SetSNMPDataToAppObjects(jsonOutput);
							NewElements.Add(jsonOutput);
						}




					}
				}
			}
		}

		/// <summary>
		/// Mirrors AddCentralUnitInputs for relays, with MIB names such as "FLU03_rel01";
		/// ParentDeviceType is always set to "FLU".
		/// </summary>
		private void AddCentralUnitRelays(List<AppObject> appObjectsList, VaryaCentralUnit centralUnit, VaryaJSONCentral jsonCentral)
		{
			if (JSONStructure != null)
			{
				if (jsonCentral.FluRelays.Any())
				{
					VaryaRelayGroup relayGroup = this.AppObjects.Where(x => x is VaryaRelayGroup && (x as VaryaRelayGroup).ParentId == centralUnit.Id).Select(a => a as VaryaRelayGroup).FirstOrDefault();

					if (relayGroup == null)
					{
						relayGroup = new VaryaRelayGroup(Translation.dictionary.Instance["Relays"], centralUnit.Id);
						appObjectsList.Add(relayGroup);
						NewElements.Add(relayGroup);
					}
					else
					{
						NewElements.Add(relayGroup);
					}


					foreach (var rel in jsonCentral.FluRelays)
					{
						string relayName = centralUnit.Name + "/" + Translation.dictionary.Instance["Relay"] + " " + rel.RelayNumber.ToString();

						VaryaCentralUnitRelay jsonRelay = this.AppObjects.Where(x => x is VaryaCentralUnitRelay && (x as VaryaCentralUnitRelay).ParentId == relayGroup.Id
						&& (x as VaryaCentralUnitRelay).Nb == rel.RelayNumber).Select(a => a as VaryaCentralUnitRelay).FirstOrDefault();


						if (jsonRelay == null)
						{
							jsonRelay = new VaryaCentralUnitRelay(relayName, relayGroup.Id, rel);

							jsonRelay.ParentDeviceNumber = centralUnit.CentralUnitId;
							jsonRelay.ParentDeviceType = "FLU";
							jsonRelay.VaryaElement = ObvariaElementType.ManualCentralUnitRelay;
							jsonRelay.VaryaDeviceId = rel.RelayNumber;
							jsonRelay.OID = GetOIDForElement("FLU" + centralUnit.CentralUnitId.ToString("D2") + "_rel" + jsonRelay.Nb.ToString("D2"));


							SetSNMPDataToAppObjects(jsonRelay);

							appObjectsList.Add(jsonRelay);

							NewElements.Add(jsonRelay);
						}
						else
						{
							// Missing area and event numbers in the JSON are stored as 0.
							jsonRelay.AreaNumber = rel.AreaNumber.HasValue ? rel.AreaNumber.Value : 0;
							
							jsonRelay.EventNumber = rel.EventNumber.HasValue ? rel.EventNumber.Value : 0;
							jsonRelay.ParentDeviceNumber = centralUnit.CentralUnitId;
							jsonRelay.ParentDeviceType = "FLU";
							jsonRelay.Nb = rel.RelayNumber;
							jsonRelay.Negation = rel.Negation;
							jsonRelay.VaryaElement = ObvariaElementType.ManualCentralUnitRelay;
							jsonRelay.VaryaDeviceId = rel.RelayNumber;
							jsonRelay.OID = GetOIDForElement("FLU" + centralUnit.CentralUnitId.ToString("D2") + "_rel" + jsonRelay.Nb.ToString("D2"));

							SetSNMPDataToAppObjects(jsonRelay);
							NewElements.Add(jsonRelay);
						}


					}
				}
			}
		}

		/// <summary>
		/// Finds or creates the monitoring unit group under SelectedElement.Id and matches each
		/// JSON monitoring unit on MonitoringUnitId equal to FlmId. Each unit's own detectors are
		/// merged right after that unit, so a detector pointing to a monitoring unit later in the
		/// JSON list cannot find it in NewElements yet.
		/// </summary>
		private void AddMonitoringUnits(List<AppObject> appObjectsList, VaryaCentralUnit centralUnit, VaryaJSONCentral jsonCentral)
		{
			if (jsonCentral.MonitoringUnits.Any())
			{
				VaryaMonitoringUnitFLMGroup monitoringGroup = appObjectsList.Where(x => x is VaryaMonitoringUnitFLMGroup && (x as VaryaMonitoringUnitFLMGroup).ParentId == SelectedElement.Id).Select(a => a as VaryaMonitoringUnitFLMGroup)
					.FirstOrDefault<VaryaMonitoringUnitFLMGroup>();

				if (monitoringGroup == null)
				{
					monitoringGroup = new VaryaMonitoringUnitFLMGroup(Translation.dictionary.Instance["Monitoring units"], SelectedElement.Id);
					appObjectsList.Add(monitoringGroup);
					NewElements.Add(monitoringGroup);


				}
				else
				{
					NewElements.Add(monitoringGroup);
				}

				foreach (var jsonMonitoringUnit in jsonCentral.MonitoringUnits)
				{
					VaryaMonitoringUnit monitoringUnit = appObjectsList.Where(x => x is VaryaMonitoringUnit && (x as VaryaMonitoringUnit).ParentId == monitoringGroup.Id && (x as VaryaMonitoringUnit).MonitoringUnitId == jsonMonitoringUnit.FlmId)
						.Select(a => a as VaryaMonitoringUnit).FirstOrDefault();


					if (monitoringUnit == null)
					{
						monitoringUnit = new VaryaMonitoringUnit(Translation.dictionary.Instance["Monitoring unit"] + " " + jsonMonitoringUnit.FlmId, monitoringGroup.Id, jsonMonitoringUnit);

						monitoringUnit.DeviceType = VaryaHelper.GetDeviceType(monitoringUnit);
						// FlmId 5 gives the MIB name "FLM05".
						monitoringUnit.OID = GetOIDForElement("FLM" + monitoringUnit.MonitoringUnitId.ToString("D2"));


						if (centralUnit != null)
						{
							monitoringUnit.FluNumber = centralUnit.CentralUnitId;
						}

						monitoringUnit.VaryaElement = ObvariaElementType.MonitoringUnitManual;
						monitoringUnit.VaryaDeviceId = jsonMonitoringUnit.FlmId;

						SetSNMPDataToAppObjects(monitoringUnit);
						appObjectsList.Add(monitoringUnit);
						NewElements.Add(monitoringUnit);

					}
					else
					{
						if (centralUnit != null)
						{
							monitoringUnit.FluNumber = centralUnit.CentralUnitId;
						}
						// An existing monitoring unit gets all its connection and mode fields
						// copied from the JSON, and its DeviceType is recomputed.
						monitoringUnit.MonitoringUnitBypass = jsonMonitoringUnit.FlmBypass;
						monitoringUnit.DeviceType = VaryaHelper.GetDeviceType(monitoringUnit);
						monitoringUnit.MonitoringUnitId = jsonMonitoringUnit.FlmId;
						monitoringUnit.IP = jsonMonitoringUnit.FlmIP.ToString();
						monitoringUnit.MonitoringUnitMode = jsonMonitoringUnit.FlmMode;
						monitoringUnit.Port = jsonMonitoringUnit.FlmPort;
						monitoringUnit.MonitoringUnitPreferedCom = jsonMonitoringUnit.FlmPreferedCom;
						monitoringUnit.MonitoringUnitReceive = jsonMonitoringUnit.Flmreceive;
						monitoringUnit.MonitoringUnitRS485Address = jsonMonitoringUnit.FlmRS485Address;
						monitoringUnit.SerialNumber = jsonMonitoringUnit.FlmSerialNumber;
						monitoringUnit.VaryaElement = ObvariaElementType.MonitoringUnitManual;
						monitoringUnit.VaryaDeviceId = jsonMonitoringUnit.FlmId;
						monitoringUnit.OID = GetOIDForElement("FLM" + monitoringUnit.MonitoringUnitId.ToString("D2"));
						SetSNMPDataToAppObjects(monitoringUnit);
						NewElements.Add(monitoringUnit);
					}


					//DETECTORS
					if (jsonMonitoringUnit.Detectors.Any())
					{
						VaryaDetectorGroup detectorGroup = appObjectsList.Where(x => x is VaryaDetectorGroup && (x as VaryaDetectorGroup).ParentId == SelectedElement.Id)
							.Select(a => a as VaryaDetectorGroup).FirstOrDefault();

						if (detectorGroup == null)
						{
							detectorGroup = new VaryaDetectorGroup(Translation.dictionary.Instance["Detectors"], SelectedElement.Id);
							NewElements.Add(detectorGroup);
							appObjectsList.Add(detectorGroup);

						}
						else
						{
							NewElements.Add(detectorGroup);
						}

						foreach (VaryaJSONDetector detector in jsonMonitoringUnit.Detectors)
						{
							AddDetectors(appObjectsList, detector, detectorGroup.Id, monitoringUnit.DeviceType, monitoringUnit.MonitoringUnitId);
						}
					}
				}
			}
		}

		/// <summary>
		/// Maps the integer DetectorType from the JSON to a matching VaryaDetector subclass and
		/// falls back to a plain VaryaDetector for any value not listed.
		/// </summary>
		private VaryaDetector InitializeDetector(string detectorName, long parentId, VaryaJSONDetector jsonDetector)
		{
			VaryaDetector res = null;

			if (jsonDetector.DetectorType == (int)ObvariaDeviceDetectorType.FLA05_PERIMETER)
			{
				res = new VaryaDetectorFLA05Perimeter(detectorName, parentId, jsonDetector);
			}
			else if (jsonDetector.DetectorType == (int)ObvariaDeviceDetectorType.FLA06_OBJECT_PROTECTION)
			{
				res = new VaryaDetectorFLA06ObjectProtection(detectorName, parentId, jsonDetector);
			}
			else if (jsonDetector.DetectorType == (int)ObvariaDeviceDetectorType.FLG06_GATE)
			{
				res = new VaryaDetectorFLG06GateDetector(detectorName, parentId, jsonDetector);
			}
			else if (jsonDetector.DetectorType == (int)ObvariaDeviceDetectorType.FLG06_OBJECT_PROTECTION)
			{
				res = new VaryaDetectorFLG06ObjectProtection(detectorName, parentId, jsonDetector);
			}
			else if (jsonDetector.DetectorType == (int)ObvariaDeviceDetectorType.FLA07_PERIMETER)
			{
				res = new VaryaDetectorFLA07Perimeter(detectorName, parentId, jsonDetector);
			}
			else if (jsonDetector.DetectorType == (int)ObvariaDeviceDetectorType.FLA07_WALL)
			{
				res = new VaryaDetectorFLA07Wall(detectorName, parentId, jsonDetector);
			}
			else if (jsonDetector.DetectorType == (int)ObvariaDeviceDetectorType.FLC06_OBJECT_PROTECTION)
			{
				res = new VaryaDetectorFLC06ObjectProtection(detectorName, parentId, jsonDetector);
			}
			else if (jsonDetector.DetectorType == (int)ObvariaDeviceDetectorType.FLG07_GATE)
			{
				res = new VaryaDetectorFLG07Gate(detectorName, parentId, jsonDetector);
			}
			else if (jsonDetector.DetectorType == (int)ObvariaDeviceDetectorType.FLG07_FLA07I_GATE_LOGICAL_INPUT)
			{
				res = new VaryaDetectorFLA07I_LogicalInput(detectorName, parentId, jsonDetector);
			}
			else if (jsonDetector.DetectorType == (int)ObvariaDeviceDetectorType.FLA07I_GATE_EOL_INPUT)
			{
				res = new VaryaDetectorFLA07I_EOLInput(detectorName, parentId, jsonDetector);
			}
			else if (jsonDetector.DetectorType == (int)ObvariaDeviceDetectorType.FLA07I_OBJECT_PROTECTION_LOGICAL_INPUT)
			{
				res = new VaryaDetectorFLA07I_ObjectProtectionLogicalInput(detectorName, parentId, jsonDetector);
			}
			else if (jsonDetector.DetectorType == (int)ObvariaDeviceDetectorType.FLA07I_OBJECT_PROTECTION_EOL_INPUT)
			{
				res = new VaryaDetectorFLA07I_ObjectProtectionEOLInput(detectorName, parentId, jsonDetector);
			}
			else if (jsonDetector.DetectorType == (int)ObvariaDeviceDetectorType.FLA07N_OBJECT_PROTECTION_INCLINOMETER)
			{
				res = new VaryaDetectorFLA07N_ObjectProtectionInclinometer(detectorName, parentId, jsonDetector);
			}
			else if (jsonDetector.DetectorType == (int)ObvariaDeviceDetectorType.FLA06_PERIMETER)
			{
				res = new VaryaDetectorFLA06_Perimeter(detectorName, parentId, jsonDetector);
			}
			else if (jsonDetector.DetectorType == (int)ObvariaDeviceDetectorType.RLS03_RTLS)
			{
				res = new VaryaDetectorRLS03_RTLS(detectorName, parentId, jsonDetector);
			}
			else if (jsonDetector.DetectorType == (int)ObvariaDeviceDetectorType.RLT03_RTLS_REPEATER)
			{
				res = new VaryaDetectorRLT03_RTLS_Repeater(detectorName, parentId, jsonDetector);
			}
			else if (jsonDetector.DetectorType == (int)ObvariaDeviceDetectorType.RLD03_RTLS_BAR)
			{
				res = new VaryaDetectorRLD03_RTLS_Bar(detectorName, parentId, jsonDetector);
			}
			else if (jsonDetector.DetectorType == (int)ObvariaDeviceDetectorType.RLW03_RTLS_WIEGAND)
			{
				res = new VaryaDetectorRLW03_RTLS_Wiegand(detectorName, parentId, jsonDetector);
			}
			else if (jsonDetector.DetectorType == (int)ObvariaDeviceDetectorType.RLR02_RTLS_READER)
			{
				res = new VaryaDetectorRLR02_RTLS_Reader(detectorName, parentId, jsonDetector);
			}
			else if (jsonDetector.DetectorType == (int)ObvariaDeviceDetectorType.RBT01_RTLS_BEACON_BT)
			{
				res = new VaryaDetectorRBT01_RTLS_Beacon_BT(detectorName, parentId, jsonDetector);
			}
			else if (jsonDetector.DetectorType == (int)ObvariaDeviceDetectorType.RLS05_RTLS)
			{
				res = new VaryaDetectorRLS05_RTLS(detectorName, parentId, jsonDetector);
			}
			else if (jsonDetector.DetectorType == (int)ObvariaDeviceDetectorType.RLS05A_RTLS_SMA)
			{
				res = new VaryaDetectorRLS05A_RTLS_SMA(detectorName, parentId, jsonDetector);
			}
			else if (jsonDetector.DetectorType == (int)ObvariaDeviceDetectorType.RLS05B_RTLS_BIG)
			{
				res = new VaryaDetectorRLS05B_RTLS_Big(detectorName, parentId, jsonDetector);
			}
			else if (jsonDetector.DetectorType == (int)ObvariaDeviceDetectorType.RLS05BA_RTLS_BIG_SMA)
			{
				res = new VaryaDetectorRLS05BA_RTLS_Big_SMA(detectorName, parentId, jsonDetector);
			}
			else if (jsonDetector.DetectorType == (int)ObvariaDeviceDetectorType.RLS05W_RTLS_WIEGAND)
			{
				res = new VaryaDetectorRLS05W_RTLS_Wiegand(detectorName, parentId, jsonDetector);
			}
			else if (jsonDetector.DetectorType == (int)ObvariaDeviceDetectorType.VIRXX_VIRTUAL)
			{
				res = new VaryaDetectorVIR00_Virtual(detectorName, parentId, jsonDetector);
			}
			else if (jsonDetector.DetectorType == (int)ObvariaDeviceDetectorType.RBT02_BEACON_BT_WIRED_POWER)
			{
				res = new VaryaDetectorRBT02_Beacon_BT_WiredPower(detectorName, parentId, jsonDetector);
			}
			else if (jsonDetector.DetectorType == (int)ObvariaDeviceDetectorType.RBT03_BEACON_BT_BATTERY_POWER)
			{
				res = new VaryaDetectorRBT03_Beacon_BT_BatteryPower(detectorName, parentId, jsonDetector);
			}

			else if (jsonDetector.DetectorType == (int)ObvariaDeviceDetectorType.NFC00)
			{
				res = new VaryaDetectorNFC00(detectorName, parentId, jsonDetector);
			}
			else
			{
				res = new VaryaDetector(detectorName, parentId, jsonDetector);

			}

			return res;
		}

		/// <summary>
		/// Maps the integer ExpanderType to the FLE08, FLE07, FLE06 or FLE03 subclass and falls
		/// back to a plain VaryaExpander for any other value.
		/// </summary>
		private VaryaExpander InitializeExpander(string ExpanderName, long parentId, VaryaJSONExpander jsonExpander)
		{
			VaryaExpander res = null;

			if (jsonExpander.ExpanderType == (int)ObvariaExpanderType.ExpanderFLE08)
			{
				res = new VaryaExpanderFLE08(ExpanderName, parentId, jsonExpander);
			}

			else if (jsonExpander.ExpanderType == (int)ObvariaExpanderType.ExpanderFLE07)
			{
				res = new VaryaExpanderFLE07(ExpanderName, parentId, jsonExpander);
			}
			else if (jsonExpander.ExpanderType == (int)ObvariaExpanderType.ExpanderFLE06)
			{
				res = new VaryaExpanderFLE06(ExpanderName, parentId, jsonExpander);
			}
			else if (jsonExpander.ExpanderType == (int)ObvariaExpanderType.ExpanderFLE03)
			{
				res = new VaryaExpanderFLE03(ExpanderName, parentId, jsonExpander);
			}
			else
			{
				res = new VaryaExpander(ExpanderName, parentId, jsonExpander);
			}


			return res;
		}
		/// <summary>
		/// Matches an existing detector by parentId and by DetectorNb equal to DetectorId. A new
		/// detector is built as a plain VaryaDetector from the JSON and appended; an existing one
		/// is updated in place. Both get parent device data, an OID such as "FLA12" for detector
		/// 12, and SNMP data.
		/// </summary>
		private void AddDetectors(List<AppObject> appObjectsList, VaryaJSONDetector jsonDetector, long parentId, string parentDeviceType, int parentDeviceNumber)
		{
			VaryaDetector detector = appObjectsList.Where(x => x is VaryaDetector && (x as VaryaDetector).ParentId == parentId && (x as VaryaDetector).DetectorNb == jsonDetector.DetectorId).
				Select(a => a as VaryaDetector).FirstOrDefault();


			if (detector == null)
			{
				detector = new VaryaDetector(Translation.dictionary.Instance["Detector"] + " " + jsonDetector.DetectorId.ToString(), parentId, jsonDetector);

				detector.DeviceType = VaryaHelper.GetDeviceType(detector);

				// A zero partition number, as the constructor left it, is filled from the area
				// number of a sector in NewElements whose Nb equals the detector's SectorId.
				if (detector.PartitionNb == 0)
				{
					VaryaSector sector = NewElements.Where(x => x is VaryaSector && (x as VaryaSector).Nb == jsonDetector.SectorId).Select(x => x as VaryaSector).FirstOrDefault();

					if (sector != null)
					{
						detector.PartitionNb = sector.AreaNb;
					}
				}


				// A nonzero monitoring unit number is turned into that monitoring unit's object Id
				// when the unit is already present in NewElements.
				if (detector.MonitoringUnitNumber != 0)
				{
					VaryaMonitoringUnit monitoringUnit = NewElements.Where(x => x is VaryaMonitoringUnit && (x as VaryaMonitoringUnit).MonitoringUnitId == jsonDetector.FlmId).Select(x => x as VaryaMonitoringUnit).FirstOrDefault();

					if (monitoringUnit != null)
					{
						detector.MonitoringUnitId = monitoringUnit.Id;
					}
				}

				detector.ParentDeviceType = parentDeviceType;
				detector.ParentDeviceNumber = parentDeviceNumber;
				detector.VaryaElement = ObvariaElementType.DetectorManual;
				detector.VaryaDeviceId = jsonDetector.DetectorId;
				detector.OID = GetOIDForElement("FLA" + detector.DetectorNb.ToString("D2"));

				SetSNMPDataToAppObjects(detector);

				NewElements.Add(detector);
				appObjectsList.Add(detector);

			}
			else
			{

				detector.ParentDeviceType = parentDeviceType;
				detector.ParentDeviceNumber = parentDeviceNumber;
				// An existing detector takes its partition from AreaId. When that is 0, the
				// sector's area is used: AreaId 0 with SectorId 5, where sector 5 has AreaNb 2,
				// gives PartitionNb 2.
				detector.PartitionNb = jsonDetector.AreaId;

				if (detector.PartitionNb == 0)
				{
					VaryaSector sector = NewElements.Where(x => x is VaryaSector && (x as VaryaSector).Nb == jsonDetector.SectorId).Select(x => x as VaryaSector).FirstOrDefault();

					if (sector != null)
					{
						detector.PartitionNb = sector.AreaNb;
					}
				}

				detector.DeviceType = VaryaHelper.GetDeviceType(detector);

				

				detector.Bypass = jsonDetector.Bypass;
				detector.DetectorType = jsonDetector.DetectorType;
				detector.SectorId = jsonDetector.SectorId;

				// MonitoringUnitNumber is copied from FlmId before the check, so a detector that
				// no longer names a monitoring unit keeps its previous MonitoringUnitId.
				detector.MonitoringUnitNumber = jsonDetector.FlmId;
				if (detector.MonitoringUnitNumber != 0)
				{
					VaryaMonitoringUnit monitoringUnit = NewElements.Where(x => x is VaryaMonitoringUnit && (x as VaryaMonitoringUnit).MonitoringUnitId == jsonDetector.FlmId).Select(x => x as VaryaMonitoringUnit).FirstOrDefault();

					if (monitoringUnit != null)
					{
						detector.MonitoringUnitId = monitoringUnit.Id;
					}
				}
				detector.VaryaElement = ObvariaElementType.DetectorManual;
				detector.VaryaDeviceId = jsonDetector.DetectorId;

				detector.OID = GetOIDForElement("FLA" + detector.DetectorNb.ToString("D2"));
				SetSNMPDataToAppObjects(detector);

				NewElements.Add(detector);
			}
		}

		/// <summary>
		/// Finds or creates the expander group under SelectedElement.Id and matches each JSON
		/// expander by ExpanderId. For every expander it then merges inputs, outputs and relays
		/// into their own groups, keyed to that expander's Id, in the same find-or-create way used
		/// for the central unit.
		/// </summary>
		private void AddExpanders(List<AppObject> appObjectsList, VaryaJSONCentral jsonCentral, VaryaCentralUnit centralUnit)
		{
			if (jsonCentral.Expanders.Any())
			{
				VaryaExpanderGroup expanderGroup = appObjectsList.Where(x => x is VaryaExpanderGroup && (x as VaryaExpanderGroup).ParentId == SelectedElement.Id)
					.Select(a => a as VaryaExpanderGroup).FirstOrDefault();

				if (expanderGroup == null)
				{
					expanderGroup = new VaryaExpanderGroup(Translation.dictionary.Instance["Expanders"], SelectedElement.Id);
					appObjectsList.Add(expanderGroup);
					NewElements.Add(expanderGroup);
				}
				else
				{
					NewElements.Add(expanderGroup);
				}

				foreach (VaryaJSONExpander jsonExpander in jsonCentral.Expanders)
				{
					string expanderName = Translation.dictionary.Instance["Expander"] + " " + jsonExpander.ExpanderId;


					VaryaExpander expander = appObjectsList.Where(x => x is VaryaExpander && (x as VaryaExpander).ParentId == expanderGroup.Id
					&& (x as VaryaExpander).ExpanderId == jsonExpander.ExpanderId).Select(a => a as VaryaExpander).FirstOrDefault();


					if (expander == null)
					{

						expander = new VaryaExpander(expanderName, expanderGroup.Id, jsonExpander);

						if (centralUnit != null)
						{
							expander.FluNumber = centralUnit.CentralUnitId;
						}
						expander.VaryaElement = ObvariaElementType.ExpanderManual;
						expander.VaryaDeviceId = jsonExpander.ExpanderId;
						expander.DeviceType = VaryaHelper.GetDeviceType(expander);

						// ExpanderId 3 gives "FLE03"; that expander's inputs, outputs and relays
						// use names such as "FLE03_inp01", "FLE03_out01" and "FLE03_rel01".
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

						expander.ExpanderId = jsonExpander.ExpanderId;
						expander.ExpanderType = jsonExpander.ExpanderType;
						expander.SerialNumber = jsonExpander.ExpanderSerialNumber;
						expander.VaryaElement = ObvariaElementType.ExpanderManual;
						expander.VaryaDeviceId = jsonExpander.ExpanderId;

						expander.DeviceType = VaryaHelper.GetDeviceType(expander);
						expander.Bypass = jsonExpander.Bypass;
						expander.OID = GetOIDForElement("FLE" + expander.ExpanderId.ToString("D2"));
						SetSNMPDataToAppObjects(expander);

						NewElements.Add(expander);
					}

					if (jsonExpander.ExpanderInputs.Any())
					{


						// Each I/O group belongs to one expander, found through ParentId, so
						// groups of different expanders never mix.
						VaryaInputGroup inpGroup = this.AppObjects.Where(x => x is VaryaInputGroup && (x as VaryaInputGroup).ParentId == expander.Id).Select(a => a as VaryaInputGroup).FirstOrDefault();

						if (inpGroup == null)
						{
							inpGroup = new VaryaInputGroup(Translation.dictionary.Instance["Inputs"], expander.Id);
							appObjectsList.Add(inpGroup);
							NewElements.Add(inpGroup);
						}
						else
						{
							NewElements.Add(inpGroup);
						}

						foreach (VaryaJSONInput inp in jsonExpander.ExpanderInputs)
						{
							string inputName = expanderName + Translation.dictionary.Instance["Input"] + " " + inp.InputNumber.ToString();

							VaryaExpanderInput jsonInput = this.AppObjects.Where(x => x is VaryaExpanderInput && (x as VaryaExpanderInput).ParentId == inpGroup.Id
							&& (x as VaryaExpanderInput).Nb == inp.InputNumber).Select(a => a as VaryaExpanderInput).FirstOrDefault();


							if (jsonInput == null)
							{
								jsonInput = new VaryaExpanderInput(inputName, inpGroup.Id, inp);

								jsonInput.ParentDeviceNumber = expander.ExpanderId;
								jsonInput.ParentDeviceType = "FLE";

								jsonInput.VaryaElement = ObvariaElementType.ManuaExpanderInput;
								jsonInput.VaryaDeviceId = inp.InputNumber;
								jsonInput.OID = GetOIDForElement("FLE" + expander.ExpanderId.ToString("D2") + "_inp" + jsonInput.Nb.ToString("D2"));

								SetSNMPDataToAppObjects(jsonInput);

								appObjectsList.Add(jsonInput);


								NewElements.Add(jsonInput);
							}
							else
							{
								// Missing event and area numbers in the JSON are stored as 0, as
								// for the central unit's inputs.
								jsonInput.EventNumber = inp.EventNumber.HasValue ? inp.EventNumber.Value : 0;
								jsonInput.AreaNumber = inp.AreaNumber.HasValue ? inp.AreaNumber.Value : 0;
								jsonInput.Negation = inp.Negation;
								jsonInput.ParentDeviceNumber = expander.ExpanderId;
								jsonInput.ParentDeviceType = "FLE";
								jsonInput.Nb = inp.InputNumber;
								jsonInput.VaryaElement = ObvariaElementType.ManuaExpanderInput;
								jsonInput.VaryaDeviceId = inp.InputNumber;
								jsonInput.OID = GetOIDForElement("FLE" + expander.ExpanderId.ToString("D2") + "_inp" + jsonInput.Nb.ToString("D2"));

								SetSNMPDataToAppObjects(jsonInput);

								NewElements.Add(jsonInput);
							}
						}
					}

					if (jsonExpander.ExpanderOutputs.Any())
					{
						VaryaOutputGroup outGroup = this.AppObjects.Where(x => x is VaryaOutputGroup && (x as VaryaOutputGroup).ParentId == expander.Id).Select(a => a as VaryaOutputGroup).FirstOrDefault();

						if (outGroup == null)
						{
							outGroup = new VaryaOutputGroup(Translation.dictionary.Instance["Outputs"], expander.Id);
							appObjectsList.Add(outGroup);
							NewElements.Add(outGroup);
						}
						else
						{
							NewElements.Add(outGroup);
						}

						foreach (VaryaJSONOutput outp in jsonExpander.ExpanderOutputs)
						{
							string outputName = expanderName + Translation.dictionary.Instance["Output"] + " " + outp.OutputNumber.ToString();

							VaryaExpanderOutput jsonOutput = this.AppObjects.Where(x => x is VaryaExpanderOutput && (x as VaryaExpanderOutput).ParentId == outGroup.Id
							&& (x as VaryaExpanderOutput).Nb == outp.OutputNumber).Select(a => a as VaryaExpanderOutput).FirstOrDefault();

							if (jsonOutput == null)
							{
								jsonOutput = new VaryaExpanderOutput(outputName, outGroup.Id, outp);

								jsonOutput.ParentDeviceNumber = expander.ExpanderId;
								jsonOutput.ParentDeviceType = "FLE";
								jsonOutput.VaryaElement = ObvariaElementType.ManualExpanderOutput;
								jsonOutput.VaryaDeviceId = outp.OutputNumber;
								jsonOutput.OID = GetOIDForElement("FLE" + expander.ExpanderId.ToString("D2") + "_out" + jsonOutput.Nb.ToString("D2"));

								SetSNMPDataToAppObjects(jsonOutput);


								appObjectsList.Add(jsonOutput);

								NewElements.Add(jsonOutput);

							}
							else
							{
								// Missing event and area numbers in the JSON are stored as 0.
								jsonOutput.EventNumber = outp.EventNumber.HasValue ? outp.EventNumber.Value : 0;
								jsonOutput.AreaNumber = outp.AreaNumber.HasValue ? outp.AreaNumber.Value : 0;
								jsonOutput.Negation = outp.Negation;
								jsonOutput.ParentDeviceNumber = expander.ExpanderId;
								jsonOutput.ParentDeviceType = "FLE";
								jsonOutput.VaryaElement = ObvariaElementType.ManualExpanderOutput;
								jsonOutput.VaryaDeviceId = outp.OutputNumber;
								jsonOutput.Nb = outp.OutputNumber;
								jsonOutput.OID = GetOIDForElement("FLE" + expander.ExpanderId.ToString("D2") + "_out" + jsonOutput.Nb.ToString("D2"));
								SetSNMPDataToAppObjects(jsonOutput);

								NewElements.Add(jsonOutput);
							}
						}

					}

					if (jsonExpander.ExpanderRelays.Any())
					{
						VaryaRelayGroup relGroup = this.AppObjects.Where(x => x is VaryaRelayGroup && (x as VaryaRelayGroup).ParentId == expander.Id).Select(a => a as VaryaRelayGroup).FirstOrDefault();

						if (relGroup == null)
						{
							relGroup = new VaryaRelayGroup(Translation.dictionary.Instance["Relays"], expander.Id);
							appObjectsList.Add(relGroup);
							NewElements.Add(relGroup);
						}
						else
						{
							NewElements.Add(relGroup);
						}

						foreach (VaryaJSONRelay jsonRelay in jsonExpander.ExpanderRelays)
						{
							string relayName = expanderName + Translation.dictionary.Instance["Relay"] + " " + jsonRelay.RelayNumber.ToString();

							VaryaExpanderRelay jsonRel = this.AppObjects.Where(x => x is VaryaExpanderRelay && (x as VaryaExpanderRelay).ParentId == relGroup.Id
							&& (x as VaryaExpanderRelay).Nb == jsonRelay.RelayNumber).Select(a => a as VaryaExpanderRelay).FirstOrDefault();

							if (jsonRel == null)
							{
								jsonRel = new VaryaExpanderRelay(relayName, relGroup.Id, jsonRelay);

								jsonRel.ParentDeviceNumber = expander.ExpanderId;
								jsonRel.ParentDeviceType = "FLE";
								jsonRel.VaryaElement = ObvariaElementType.ManualExpanderRelay;
								jsonRel.VaryaDeviceId = jsonRelay.RelayNumber;
								jsonRel.OID = GetOIDForElement("FLE" + expander.ExpanderId.ToString("D2") + "_rel" + jsonRel.Nb.ToString("D2"));
								SetSNMPDataToAppObjects(jsonRel);

								appObjectsList.Add(jsonRel);

								NewElements.Add(jsonRel);
							}
							else
							{
								// Missing event and area numbers in the JSON are stored as 0.
								jsonRel.EventNumber = jsonRelay.EventNumber.HasValue ? jsonRelay.EventNumber.Value : 0;
								jsonRel.AreaNumber = jsonRelay.AreaNumber.HasValue ? jsonRelay.AreaNumber.Value : 0;
								jsonRel.ParentDeviceNumber = expander.ExpanderId;
								jsonRel.ParentDeviceType = "FLE";
								jsonRel.Negation = jsonRelay.Negation;
								jsonRel.Nb = jsonRelay.RelayNumber;
								jsonRel.VaryaElement = ObvariaElementType.ManualExpanderRelay;
								jsonRel.VaryaDeviceId = jsonRelay.RelayNumber;
								jsonRel.OID = GetOIDForElement("FLE" + expander.ExpanderId.ToString("D2") + "_rel" + jsonRel.Nb.ToString("D2"));
								SetSNMPDataToAppObjects(jsonRel);

								NewElements.Add(jsonRel);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds a new VaryaIODevice list from the JSON on every call, with no matching against
		/// existing devices, and assigns it to the unit. An empty JSON list therefore leaves the
		/// unit with an empty list.
		/// </summary>
		private void AddIODevices(VaryaCentralUnit centralUnit, VaryaJSONCentral jsonCentral)
		{
			List<VaryaIODevice> IODevices = new List<VaryaIODevice>();
			if (jsonCentral.IODevices.Any())
			{
				foreach (var item in jsonCentral.IODevices)
				{
					VaryaIODevice newItem = new VaryaIODevice(item);

					if (item.IODeviceInputs.Any())
					{
						foreach (var inp in item.IODeviceInputs)
						{
							// An ObjectId that contains '#' selects the hash variant of the input
							// type; any other ObjectId gives the plain input type. Outputs below
							// follow the same rule.
							if (!inp.ObjectId.Contains('#'))
							{
								VaryaIODeviceInput input = new VaryaIODeviceInput(inp);
								newItem.Inputs.Add(input);
							}
							else
							{
								VaryaIODeviceHashInput input = new VaryaIODeviceHashInput(inp);
								newItem.Inputs.Add(input);
							}
						}
					}
					if (item.IODeviceOutputs.Any())
					{
						foreach (var outp in item.IODeviceOutputs)
						{
							if (!outp.ObjectId.Contains('#'))
							{
								VaryaIODeviceOutput output = new VaryaIODeviceOutput(outp);
								newItem.Outputs.Add(output);
							}
							else
							{
								VaryaIODeviceHashOutput output = new VaryaIODeviceHashOutput(outp);
								newItem.Outputs.Add(output);
							}
						}
					}

					IODevices.Add(newItem);
				}
			}

			centralUnit.SNMPDevices = IODevices;
		}
		#endregion 

		string _error = "";
	}


}
