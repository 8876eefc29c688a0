/*
 * Turns a Polon6000SetupSystem into one flat list of AppObject records for a fire panel: the
 * central, nineteen slaves, the zones, the central modules with their inputs and outputs, and
 * finally the line elements. CreatePolon6000 is the entry point; it stores the setup and the check
 * delegate in fields that every helper reads, then runs the four stages in a fixed order. The
 * order matters: zones must already be in the list before module inputs and element I/O look them
 * up by number, and the zone stage removes zone-owned elements from setupSystem.configElementList
 * so the last stage only adds what is left. Progress text goes to the wslStatus labels through
 * DisplayStatus6000. The result list is created once per builder and never cleared, so a second
 * CreatePolon6000 call on the same instance returns the earlier objects as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calsavex.NIS.Client.Devices.PolonFactory.P6000;
using Calsavex.NIS.Common;
using Translation;
using Torlaren.Integrations.Polon.P6000;


namespace Calsavex.NIS.Client
{
	public class Polon6000Builder
	{
		/// <summary>
		/// Status panel whose temp2, temp3 and temp4 labels are rewritten by DisplayStatus6000 as
		/// each object is built.
		/// </summary>
		ConfigDevices.LabelStatus wslStatus;
		/// <summary>
		/// Set on every CreatePolon6000 call and invoked once after each of the four build stages.
		/// </summary>
		Func<bool> CheckTerminationRequest;
		/// <summary>
		/// Source configuration; its configElementList is edited while building, as elements that
		/// belong to a zone are removed from it.
		/// </summary>
		Polon6000SetupSystem setupSystem;
		/// <summary>
		/// Accumulates every object built and is also searched as a lookup table for zones by
		/// number, so what it holds at each moment affects later stages.
		/// </summary>
		List<AppObject> newPolon6000AppObjects = new List<AppObject>();

		public Polon6000Builder(ConfigDevices.LabelStatus lStatus)
		{
			this.wslStatus = lStatus;
		}

		/// <summary>
		/// parentId becomes the parent of the slaves, zones, modules and of the elements left over
		/// after the zone stage; the central itself keeps its own Id. Both fields must be set
		/// before any stage runs, since the helpers read them.
		/// </summary>
		public List<AppObject> CreatePolon6000(Common.Polon6000 polonToConfigure, Polon6000SetupSystem setup, long parentId, Func<bool> check)
		{
			CheckTerminationRequest = check;
			setupSystem = setup;

			//Create Central and Slave list
			CreateAndAddCentralAndSlavesObjects(polonToConfigure, parentId);
			// Called between stages, so the delegate sees the list after each stage has finished.
			CheckTerminationRequest();

			//Create Zones
			CreateAndAddZones(parentId);
			CheckTerminationRequest();

			//Create All Module and IO object list (insert zone IO)
			CreateAddAllModulesWithIO(parentId);
			CheckTerminationRequest();

			//Create Elements 
			CreateAndAddElement(parentId);
			CheckTerminationRequest();

			return newPolon6000AppObjects;
		}

		private void CreateAndAddCentralAndSlavesObjects(Common.Polon6000 polonToConfigure, long parentId)
		{
			// The central is added first, so it is the first entry of the returned list.
			AddPolonCentral(polonToConfigure);
			AddSlaves(parentId, polonToConfigure);
		}

		private void CreateAndAddZones(long parentId)
		{
			// Each zone is built before its elements, because those elements need the new zone's
			// Id as their parent.
			foreach (setupSystemZone zone in setupSystem.setupZones)
			{
				// Filled by AddPolon6000Zone through ref with the Id of the zone object just
				// created.
				long zoneId = 0;
				// On success the zone's elements are built under it; otherwise they are only
				// removed from configElementList, so they are neither built under the zone nor
				// picked up later as ungrouped line elements.
				if (AddPolon6000Zone(zone, parentId, ref zoneId))
				{
					AddElements6000FromZone(zone, zoneId);
				}
				else
				{
					RemoveElements6000ForZoneFromList(zone.nr);
				}
			}
		}

		private void CreateAndAddElement(long parentId)
		{
			foreach (Config6000Elem config6000Elem in setupSystem.configElementList)
			{
				AddLinearElement(config6000Elem, parentId);
			}
		}

		/// <summary>
		/// Créé la liste des Modules avec les object
		/// </summary>
		/// <param name="parentId"></param>
		private void CreateAddAllModulesWithIO(long parentId)
		{
			// Reused across iterations so every input and output of a module is labelled with that
			// module's type name.
			string moduleType;
			// Holds the Id of the last module AddCentralModule6000 actually added; for an
			// unrecognised module type it is left unchanged, so that module's inputs and outputs
			// take the previous module's Id, or 0 before any module has been added.
			long id = 0;

			foreach (setupSystemModule setupModule in setupSystem.modliststs)
			{
				// The readable module name, used as the prefix of the module, input and output
				// names built below.
				moduleType = P6000CentralModuleType.GetModuleName(setupModule.type);
				Config6000ElemModbus config6000ElemModbusModule = Config6000ElemModbus.CreateModbusForCentralModule(setupModule);
				// The name is type name plus module number, e.g. a module named "MKS-60" with nr 3
				// becomes "MKS-60 3"; the numeric type is passed as a string and chooses the
				// concrete class.
				AddCentralModule6000(parentId, ref id, setupModule.nr, moduleType + " " + setupModule.nr, setupModule.type.ToString(), config6000ElemModbusModule);

				foreach (setupSystemModuleInput input in setupModule.inputs)
				{
					Config6000ElemModbus config6000ElemModbusInput = Config6000ElemModbus.CreateModbusForInput(input.nr, input.id);
					// Input names follow "<module>/<Input> <n>" with the translated word for
					// input, e.g. "MKS-60 3/Input 2"; input.zone lets AddCentralInput6000 append
					// the zone's name when that zone already exists.
					AddCentralInput6000(id, setupModule.nr, input.nr, input.zone, string.Concat(moduleType, " ", setupModule.nr, "/", dictionary.Instance["Input"], " ", input.nr), config6000ElemModbusInput);
					// Status type 1 shows only the name; the line and number arguments are not
					// displayed for this type.
					DisplayStatus6000(string.Concat(moduleType, " ", setupModule.nr, "/", dictionary.Instance["Input"], " ", input.nr), setupModule.nr, 0, 1);
				}

				foreach (setupSystemModuleOutput output in setupModule.outputs)
				{
					Config6000ElemModbus config6000ElemModbusOutput = Config6000ElemModbus.CreateModbusForOutput(output.nr, output.id);
					string type = GetOutput6000Type(moduleType, output.nr.ToString());
					// Each output becomes a Polon6000CentralModuleOutput under the current module
					// Id, using the _P60_CENTRAL_MODULE_OUTPUT_OFFSET0 IO type and the output's
					// own Modbus mapping.
					newPolon6000AppObjects.Add(new Polon6000CentralModuleOutput(string.Concat(moduleType, " ", setupModule.nr, "/", dictionary.Instance["Output"], " ", output.nr), 0, id, setupModule.nr, output.nr, Common.PolonIOType._P60_CENTRAL_MODULE_OUTPUT_OFFSET0, config6000ElemModbusOutput));
					DisplayStatus6000(string.Concat(moduleType, " ", setupModule.nr, "/", dictionary.Instance["Output"], " ", output.nr), setupModule.nr, 0, 1);
				}
			}
		}

		/// <summary>
		/// Exact string match: every output of "MWS-60", and outputs "3" and "4" of "MKS-60", give
		/// "2"; everything else gives "1". E.g. ("MKS-60", "3") gives "2", ("MKS-60", "1") gives
		/// "1", and "03" would give "1". These codes are the same ones AddCentralOutput6000 reads
		/// as relay ("1") and potential ("2").
		/// </summary>
		private string GetOutput6000Type(string sName, string sOutputNb)
		{
			if ((sName == "MKS-60" && (sOutputNb == "3" || sOutputNb == "4")) || sName == "MWS-60")
			{
				return "2";
			}

			return "1";
		}

		/// <summary>
		/// Builds every element assigned to one zone with the zone object's Id as parent, then
		/// removes those elements from configElementList so CreateAndAddElement does not add them a
		/// second time under the panel's parentId.
		/// </summary>
		private void AddElements6000FromZone(setupSystemZone setupZone, long zoneId)
		{
			int zoneNb = setupZone.nr;
			int id;
			// Elements are picked by zone number, so the zone's nr must match the number stored on
			// its elements.
			List<Config6000Elem> configElemList = setupSystem.GetConfig6000ElemFromZone(zoneNb);

			foreach (Config6000Elem configElem in configElemList)
			{
				List<Config6000ElemModbus> listInputs6000Modbus = new List<Config6000ElemModbus>();
				List<Config6000ElemModbus> listOutputs6000Modbus = new List<Config6000ElemModbus>(); ;

				// pos pairs the k-th id string with the k-th entry of ListInputs; e.g. ids
				// ["12","13"] with inputs [1,2] give mappings (1,12) and (2,13). ListInputs needs
				// at least as many entries as ListIdInputs or indexing throws.
				byte pos = 0;
				foreach (string sid in configElem.ListIdInputs)
				{
					// int.Parse throws FormatException on a non-numeric id and OverflowException
					// beyond the int range, which stops the whole build at this element.
					id = int.Parse(sid);
					Config6000ElemModbus config6000ElemModbusInput = Config6000ElemModbus.CreateModbusForInput(configElem.ListInputs[pos], id);
					listInputs6000Modbus.Add(config6000ElemModbusInput);
					pos++;
				}

				// Reset so output ids pair with ListOutputs from index 0, the same way as the
				// inputs.
				pos = 0;
				foreach (string sid in configElem.ListIdOutputs)
				{
					id = int.Parse(sid);
					Config6000ElemModbus config6000ElemModbusOutput = Config6000ElemModbus.CreateModbusForOutput(configElem.ListOutputs[pos], id);
					listOutputs6000Modbus.Add(config6000ElemModbusOutput);
					pos++;
				}

				// The element's own Modbus mapping is derived only from its line and number on the
				// line.
				Config6000ElemModbus config6000ElemModbusElem = Config6000ElemModbus.CreateModbusForLinearElement(configElem.BaseParam.Line, configElem.BaseParam.Nr);

				// An element with no description takes the zone's description, so it stays
				// identifiable in the zone.
				if (configElem.BaseParam.Description == "")
				{
					configElem.BaseParam.Description = setupZone.descripton;
				}

				AddElement_6000(zoneId, configElem, config6000ElemModbusElem, listInputs6000Modbus, listOutputs6000Modbus);
				// Status type 3 shows zone text, line and element number together.
				DisplayStatus6000(configElem.BaseParam.Description, configElem.BaseParam.Line, configElem.BaseParam.Nr, 3);
			}

			// Removal runs after every element has been built, not inside the foreach above.
			for (int i = 0; i < configElemList.Count; i++)
			{
				setupSystem.configElementList.Remove(configElemList[i]);
			}
		}

		/// <summary>
		/// Used when a zone is not created: its elements are dropped from configElementList so the
		/// final stage does not add them under the panel's parentId.
		/// </summary>
		private void RemoveElements6000ForZoneFromList(int zoneNb)
		{
			List<Config6000Elem> configElemList = setupSystem.GetConfig6000ElemFromZone(zoneNb);

			for (int i = 0; i < configElemList.Count; i++)
			{
				setupSystem.configElementList.Remove(configElemList[i]);
			}
		}

		/// <summary>
		/// Builds one element that was not consumed by a zone, parented to the panel's parentId;
		/// input and output ids are paired with ListInputs and ListOutputs by position exactly as
		/// in AddElements6000FromZone.
		/// </summary>
		private void AddLinearElement(Config6000Elem config6000Elem, long parentId)
		{
			int id;

			Config6000ElemModbus config6000ElemModbus = Config6000ElemModbus.CreateModbusForLinearElement(config6000Elem.BaseParam.Line, config6000Elem.BaseParam.Nr);
			List<Config6000ElemModbus> listInputs6000Modbus = new List<Config6000ElemModbus>();
			List<Config6000ElemModbus> listOutputs6000Modbus = new List<Config6000ElemModbus>(); ;

			byte pos = 0;
			foreach (string sid in config6000Elem.ListIdInputs)
			{
				id = int.Parse(sid);
				Config6000ElemModbus config6000ElemModbusInput = Config6000ElemModbus.CreateModbusForInput(config6000Elem.ListInputs[pos], id);
				listInputs6000Modbus.Add(config6000ElemModbusInput);
				pos++;
			}

			pos = 0;
			foreach (string sid in config6000Elem.ListIdOutputs)
			{
				id = int.Parse(sid);
				Config6000ElemModbus config6000ElemModbusOutput = Config6000ElemModbus.CreateModbusForOutput(config6000Elem.ListOutputs[pos], id);
				listOutputs6000Modbus.Add(config6000ElemModbusOutput);
				pos++;
			}

			AddElement_6000(parentId, config6000Elem, config6000ElemModbus, listInputs6000Modbus, listOutputs6000Modbus);
			// Status type 0 shows only line and element number, since such an element has no zone.
			DisplayStatus6000("", config6000Elem.BaseParam.Line, config6000Elem.BaseParam.Nr, 0);
		}

		/// <summary>
		/// Dispatches on BaseParam.Type, a numeric code held as a string; an unknown code falls to
		/// default and the element is silently neither added nor shown. Plain devices get only
		/// their own Modbus mapping, while I/O devices also receive the input list, the output list
		/// or both, according to what their helper passes on to GenerateIO or GenerateIOWithZones.
		/// </summary>
		private void AddElement_6000(long parentId, Config6000Elem config6000Elem, Config6000ElemModbus config6000ElemModbus, List<Config6000ElemModbus> listInputs6000Modbus, List<Config6000ElemModbus> listOutputs6000Modbus)
		{
			var param = config6000Elem.BaseParam;
			switch (config6000Elem.BaseParam.Type)
			{
				case "1":
				case "2":
				case "3":
				case "4":
				case "6":
				case "7":
				case "8":
				case "17":
				case "19":
				case "20":
				case "33":
				case "34":
				case "35":
				case "38":
					// Fourteen type codes share the generic fire detector class.
					AddPolonFireDetector_6000(parentId, param, config6000ElemModbus);
					break;
				case "22":
					Add_DUR4047_6000(parentId, param, config6000ElemModbus);
					break;
				case "9":
					Add_DOP_6001_6000(parentId, param, config6000ElemModbus);
					break;
				case "5":
					AddPolonADC4001_6000(parentId, param, config6000ElemModbus);
					break;
				case "16":
					AddPolonACR4001_6000(parentId, param, config6000ElemModbus);
					break;
				case "48":
					AddROP4001_6000(parentId, param, config6000ElemModbus);
					break;
				case "54":
					AddROP4007_6000(parentId, param, config6000ElemModbus);
					break;
				case "64":
					// For the I/O device codes an empty description is first set to the translated
					// device name, before the helper replaces Description with ExpandedName().
					if (param.Description == "")
						param.Description = dictionary.Instance["EKS4001"];
					AddEKS4001_6000(parentId, param, config6000Elem, config6000ElemModbus, listInputs6000Modbus, listOutputs6000Modbus);
					break;
				case "65":
					if (param.Description == "")
						param.Description = dictionary.Instance["EWS4001"];
					AddEWS_6000(parentId, param, config6000Elem, config6000ElemModbus, listOutputs6000Modbus);
					break;
				case "66":
					if (param.Description == "")
						param.Description = dictionary.Instance["EWK4001"];
					AddEWK_6000(parentId, param, config6000Elem, config6000ElemModbus, listInputs6000Modbus);
					break;
				case "67":
					if (param.Description == "")
						param.Description = dictionary.Instance["EKS-6040"];
					AddEKS6040(parentId, param, config6000Elem, config6000ElemModbus, listInputs6000Modbus);
					break;
				case "68":
					if (param.Description == "")
						param.Description = dictionary.Instance["EKS-6004"];
					AddEKS6004(parentId, param, config6000Elem, config6000ElemModbus, listOutputs6000Modbus);
					break;
				case "69":
					if (param.Description == "")
						param.Description = dictionary.Instance["EKS-6022"];
					AddEKS6022(parentId, param, config6000Elem, config6000ElemModbus, listInputs6000Modbus, listOutputs6000Modbus);
					break;
				case "70":
					if (param.Description == "")
						param.Description = dictionary.Instance["EKS-6044"];
					AddEKS6044(parentId, param, config6000Elem, config6000ElemModbus, listInputs6000Modbus, listOutputs6000Modbus);
					break;
				case "71":
					if (param.Description == "")
						param.Description = dictionary.Instance["EKS-6202"];
					AddEKS6202(parentId, param, config6000Elem, config6000ElemModbus, listInputs6000Modbus, listOutputs6000Modbus);
					break;
				case "72":
					if (param.Description == "")
						param.Description = dictionary.Instance["EKS-6400"];
					AddEKS6400(parentId, param, config6000Elem, config6000ElemModbus, listInputs6000Modbus);
					break;
				case "112":
					if (param.Description == "")
						param.Description = dictionary.Instance["EKS-6222P"];
					AddEKS6222P(parentId, param, config6000Elem, config6000ElemModbus, listInputs6000Modbus, listOutputs6000Modbus);
					break;
				case "80":
					if (param.Description == "")
						param.Description = dictionary.Instance["SAL4001"];
					AddSAL_6000(parentId, param, config6000Elem, config6000ElemModbus, listOutputs6000Modbus);
					break;
				case "81":
					if (param.Description == "")
						param.Description = dictionary.Instance["SAW-6001"];
					AddSAW6001(parentId, param, config6000Elem, config6000ElemModbus, listOutputs6000Modbus);
					break;
				case "82":
					if (param.Description == "")
						param.Description = dictionary.Instance["SAW-6006"];
					AddSAW6006(parentId, param, config6000Elem, config6000ElemModbus, listOutputs6000Modbus);
					break;
				case "96":
					if (param.Description == "")
						param.Description = dictionary.Instance["UCS4000"];
					AddUCS4000_6000(parentId, param, config6000Elem, config6000ElemModbus, listInputs6000Modbus, listOutputs6000Modbus);
					break;
				case "97":
					if (param.Description == "")
						param.Description = dictionary.Instance["UCS6000"];
					AddUCS6000_6000(parentId, param, config6000Elem, config6000ElemModbus, listInputs6000Modbus, listOutputs6000Modbus);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Builds a fresh object copying only Name, IP, Port and Id, so the returned list does not
		/// hold the caller's instance; the as-casts yield null, and the property reads throw, if
		/// the argument is not that type.
		/// </summary>
		Polon6000 SetCentralParameters(AppObject centralPolon6000)
		{
			return new Polon6000(centralPolon6000.Name, (centralPolon6000 as Polon6000).IP, (centralPolon6000 as Polon6000).Port) { Id = centralPolon6000.Id };
		}

		private void AddPolonCentral(Polon6000 polon)
		{
			newPolon6000AppObjects.Add(SetCentralParameters(polon));
		}

		/// <summary>
		/// Adds nineteen slaves with unit ids 1 to 19, named "Slave 1" to "Slave 19"; a byte
		/// counter is enough because the bound stays far below 255.
		/// </summary>
		private void AddSlaves(long parentId, Common.Polon6000 polon)
		{
			int max = 19;
			for (byte i = 1; i <= max; i++)
			{
				AddSlave(parentId, "Slave " + i, polon.IP, polon.Port, i);
			}
		}

		private void AddSlave(long parentId, string name, string IP, int port, byte slaveUnitId)
		{
			// Each slave is parented to parentId and carries its unit id; status type 4 then shows
			// that id.
			newPolon6000AppObjects.Add(new Common.Slave6000(name, parentId, slaveUnitId));
			DisplayStatus6000("", 0, slaveUnitId, 4);
		}

		/// <summary>
		/// Creation of the zone object
		/// </summary>
		/// <param name="setupZone"></param>
		/// <param name="parentId"></param>
		/// <param name="zoneId"></param>
		public bool AddPolon6000Zone(setupSystemZone setupZone, long parentId, ref long zoneId)
		{
			var config6000ElemModbus = Config6000ElemModbus.CreateModbusForZone(setupZone.nr);
			var obj = new Polon6000Zone(setupZone.descripton, setupZone.nr, parentId, config6000ElemModbus);
			newPolon6000AppObjects.Add(obj);
			zoneId = obj.Id;
			return true;
		}

		/// <summary>
		/// Maps the numeric module type string to a concrete module class; on an unknown type
		/// nothing is added and id keeps whatever value it had.
		/// </summary>
		private void AddCentralModule6000(long parentId, ref long id, int moduleNb, string name, string sType, Config6000ElemModbus config6000ElemModbus)
		{
			Polon6000CentralModule polonCentralModule = null;
			switch (sType)
			{
				case "16":
					polonCentralModule = new PolonPS60_6000(name, parentId, moduleNb, config6000ElemModbus);
					break;
				case "17":
					polonCentralModule = new PolonMSR60_6000(name, parentId, moduleNb, config6000ElemModbus);
					break;
				case "18":
					polonCentralModule = new PolonMCS60_6000(name, parentId, moduleNb, config6000ElemModbus);
					break;
				case "64":
					polonCentralModule = new PolonMLD61_6000(name, parentId, moduleNb, config6000ElemModbus);
					break;
				case "65":
					polonCentralModule = new PolonMLD62_6000(name, parentId, moduleNb, config6000ElemModbus);
					break;
				case "80":
					polonCentralModule = new PolonMKS60_6000(name, parentId, moduleNb, config6000ElemModbus);
					break;
				case "81":
					polonCentralModule = new PolonMWS60_6000(name, parentId, moduleNb, config6000ElemModbus);
					break;
				case "82":
					polonCentralModule = new PolonMWK60_6000(name, parentId, moduleNb, config6000ElemModbus);
					break;
				case "83":
					polonCentralModule = new PolonMPK60_6000(name, parentId, moduleNb, config6000ElemModbus);
					break;
				case "128":
					polonCentralModule = new PolonMPW61_6000(name, parentId, moduleNb, config6000ElemModbus);
					break;
				case "177":
					polonCentralModule = new PolonMZP60_6000(name, parentId, moduleNb, config6000ElemModbus);
					break;
				default:
					break;
			}

			// Only a recognised module updates id, so inputs and outputs are attached to the last
			// module that was really created.
			if (polonCentralModule != null)
			{
				newPolon6000AppObjects.Add(polonCentralModule);
				id = polonCentralModule.Id;
			}
		}

		/// <summary>
		/// Searches the objects built so far for a zone with the input's number. If found, the name
		/// gets " - " plus the zone name and the zone number is stored, e.g. "MKS-60 3/Input 2" in
		/// zone 5 named "Hall" becomes "MKS-60 3/Input 2 - Hall"; if not found, zone number 0 is
		/// stored. The search scans the whole list for every input.
		/// </summary>
		private void AddCentralInput6000(long parentId, int loopNb, int inpNb, int zoneNb, string name, Config6000ElemModbus config6000ElemModbus)
		{
			AppObject zone = newPolon6000AppObjects.Cast<AppObject>().Where(ao => (ao is Polon6000Zone) && (ao as Polon6000Zone).Nb == zoneNb).FirstOrDefault();
			if (zone == null)
			{
				newPolon6000AppObjects.Add(new Polon6000InputControl(name, 0, parentId, loopNb, inpNb, 0, Common.PolonIOType._CENTRAL_MODULE_INPUT_OFFSET, config6000ElemModbus));
			}
			else
			{
				newPolon6000AppObjects.Add(new Polon6000InputControl(name + " - " + zone.Name, 0, parentId, loopNb, inpNb, zoneNb, Common.PolonIOType._CENTRAL_MODULE_INPUT_OFFSET, config6000ElemModbus));
			}
		}

		/// <summary>
		/// sType "1" gives a relay output with the OFFSET0 IO type, "2" a potential output with
		/// OFFSET1, the same codes GetOutput6000Type produces; any other value adds nothing.
		/// </summary>
		private void AddCentralOutput6000(long parentId, int loopNb, int outNb, string sName, string sType, Config6000ElemModbus config6000ElemModbus)
		{
			if (sType == "1")
			{ 
				newPolon6000AppObjects.Add(new Polon6000CentralOutputRelay(sName, 0, parentId, loopNb, outNb, Common.PolonIOType._P60_CENTRAL_MODULE_OUTPUT_OFFSET0, config6000ElemModbus));
			}
			else if (sType == "2")
			{
				newPolon6000AppObjects.Add(new Polon6000CentralOutputPotential(sName, 0, parentId, loopNb, outNb, Common.PolonIOType._P60_CENTRAL_MODULE_OUTPUT_OFFSET1, config6000ElemModbus));
			}
		}

		/// <summary>
		/// This and the simple helpers after it share one pattern: Description is replaced by
		/// ExpandedName() and a single object is added, with no separate input or output objects.
		/// </summary>
		private void AddPolonFireDetector_6000(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param, Config6000ElemModbus config6000ElemModbus)
		{
			param.Description = param.ExpandedName();
			newPolon6000AppObjects.Add(new Polon6000FireDetector(parentId, param, config6000ElemModbus));
		}

		private void Add_DUR4047_6000(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param, Config6000ElemModbus config6000ElemModbus)
		{
			param.Description = param.ExpandedName();
			newPolon6000AppObjects.Add(new Polon6000DUR4047(parentId, param, config6000ElemModbus));

		}

		private void Add_DOP_6001_6000(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param, Config6000ElemModbus config6000ElemModbus)
		{
			param.Description = param.ExpandedName();
			newPolon6000AppObjects.Add(new Polon6000DOP6001(parentId, param, config6000ElemModbus));

		}

		private void AddPolonADC4001_6000(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param, Config6000ElemModbus config6000ElemModbus)
		{
			param.Description = param.ExpandedName();
			newPolon6000AppObjects.Add(new PolonADC4001_6000(parentId, param, config6000ElemModbus));
		}

		private void AddPolonACR4001_6000(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param, Config6000ElemModbus config6000ElemModbus)
		{
			param.Description = param.ExpandedName();
			newPolon6000AppObjects.Add(new PolonACR4001_6000(parentId, param, config6000ElemModbus));
		}

		private void AddROP4001_6000(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param, Config6000ElemModbus config6000ElemModbus)
		{
			param.Description = param.ExpandedName();
			newPolon6000AppObjects.Add(new PolonROP4001_6000(parentId, param, config6000ElemModbus));

		}
		private void AddROP4007_6000(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param, Config6000ElemModbus config6000ElemModbus)
		{
			param.Description = param.ExpandedName();
			newPolon6000AppObjects.Add(new PolonROP4007_6000(parentId, param, config6000ElemModbus));

		}

		/// <summary>
		/// The device object is added before the I/O objects GenerateIO builds from the output
		/// mappings, so in the list each device comes before its own I/O.
		/// </summary>
		private void AddEWS_6000(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param, Config6000Elem config6000Elem, Config6000ElemModbus config6000ElemModbus, List<Config6000ElemModbus> listOutputs6000Modbus)
		{
			param.Description = param.ExpandedName();
			var obj = new PolonEWS4001_6000(parentId, param, config6000ElemModbus);
			newPolon6000AppObjects.Add(obj);
			newPolon6000AppObjects.AddRange(obj.GenerateIO(obj, config6000Elem, listOutputs6000Modbus));

		}
		/// <summary>
		/// Input-capable devices go through GenerateIOWithZones, which also receives the zone
		/// objects SelectZones found for the element's inputs.
		/// </summary>
		private void AddEWK_6000(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param, Config6000Elem config6000Elem, Config6000ElemModbus config6000ElemModbus, List<Config6000ElemModbus> listInputs6000Modbus)
		{
			param.Description = param.ExpandedName();
			var obj = new PolonEWK4001_6000(parentId, param, config6000ElemModbus);
			newPolon6000AppObjects.Add(obj);
			newPolon6000AppObjects.AddRange(obj.GenerateIOWithZones(SelectZones(config6000Elem), obj, config6000Elem, listInputs6000Modbus));

		}

		/// <summary>
		/// Same pattern with both the input and the output mapping lists passed on, after the zones
		/// for the inputs.
		/// </summary>
		private void AddEKS4001_6000(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param, Config6000Elem config6000Elem, Config6000ElemModbus config6000ElemModbus, List<Config6000ElemModbus> listInputs6000Modbus, List<Config6000ElemModbus> listOutputs6000Modbus)
		{
			param.Description = param.ExpandedName();
			var obj = new PolonEKS4001_6000(parentId, param, config6000ElemModbus);
			newPolon6000AppObjects.Add(obj);
			newPolon6000AppObjects.AddRange(obj.GenerateIOWithZones(SelectZones(config6000Elem), obj, config6000Elem, listInputs6000Modbus, listOutputs6000Modbus));
		}

		private void AddEKS6040(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param, Config6000Elem config6000Elem, Config6000ElemModbus config6000ElemModbus, List<Config6000ElemModbus> listInputs6000Modbus)
		{
			param.Description = param.ExpandedName();
			var obj = new PolonEKS6040(parentId, param, config6000ElemModbus);
			newPolon6000AppObjects.Add(obj);
			newPolon6000AppObjects.AddRange(obj.GenerateIOWithZones(SelectZones(config6000Elem), obj, config6000Elem, listInputs6000Modbus));

		}
		private void AddEKS6004(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param, Config6000Elem config6000Elem, Config6000ElemModbus config6000ElemModbus, List<Config6000ElemModbus> listOutputs6000Modbus)
		{
			param.Description = param.ExpandedName();
			var obj = new PolonEKS6004(parentId, param, config6000ElemModbus);
			newPolon6000AppObjects.Add(obj);
			newPolon6000AppObjects.AddRange(obj.GenerateIO(obj, config6000Elem, listOutputs6000Modbus));

		}
		private void AddEKS6022(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param, Config6000Elem config6000Elem, Config6000ElemModbus config6000ElemModbus, List<Config6000ElemModbus> listInputs6000Modbus, List<Config6000ElemModbus> listOutputs6000Modbus)
		{
			param.Description = param.ExpandedName();
			var obj = new PolonEKS6022(parentId, param, config6000ElemModbus);
			newPolon6000AppObjects.Add(obj);
			newPolon6000AppObjects.AddRange(obj.GenerateIOWithZones(SelectZones(config6000Elem), obj, config6000Elem, listInputs6000Modbus, listOutputs6000Modbus));

		}
		private void AddEKS6044(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param, Config6000Elem config6000Elem, Config6000ElemModbus config6000ElemModbus, List<Config6000ElemModbus> listInputs6000Modbus, List<Config6000ElemModbus> listOutputs6000Modbus)
		{
			param.Description = param.ExpandedName();
			var obj = new PolonEKS6044(parentId, param, config6000ElemModbus);
			newPolon6000AppObjects.Add(obj);
			newPolon6000AppObjects.AddRange(obj.GenerateIOWithZones(SelectZones(config6000Elem), obj, config6000Elem, listInputs6000Modbus, listOutputs6000Modbus));

		}
		private void AddEKS6202(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param, Config6000Elem config6000Elem, Config6000ElemModbus config6000ElemModbus, List<Config6000ElemModbus> listInputs6000Modbus, List<Config6000ElemModbus> listOutputs6000Modbus)
		{
			param.Description = param.ExpandedName();
			var obj = new PolonEKS6202(parentId, param, config6000ElemModbus);
			newPolon6000AppObjects.Add(obj);
			newPolon6000AppObjects.AddRange(obj.GenerateIOWithZones(SelectZones(config6000Elem), obj, config6000Elem, listInputs6000Modbus, listOutputs6000Modbus));

		}
		private void AddEKS6400(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param, Config6000Elem config6000Elem, Config6000ElemModbus config6000ElemModbus, List<Config6000ElemModbus> listInputs6000Modbus)
		{
			param.Description = param.ExpandedName();
			var obj = new PolonEKS6400(parentId, param, config6000ElemModbus);
			newPolon6000AppObjects.Add(obj);
			newPolon6000AppObjects.AddRange(obj.GenerateIOWithZones(SelectZones(config6000Elem), obj, config6000Elem, listInputs6000Modbus));

		}
		private void AddEKS6222P(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param, Config6000Elem config6000Elem, Config6000ElemModbus config6000ElemModbus, List<Config6000ElemModbus> listInputs6000Modbus, List<Config6000ElemModbus> listOutputs6000Modbus)
		{
			param.Description = param.ExpandedName();
			var obj = new PolonEKS6222P(parentId, param, config6000ElemModbus);
			newPolon6000AppObjects.Add(obj);
			newPolon6000AppObjects.AddRange(obj.GenerateIOWithZones(SelectZones(config6000Elem), obj, config6000Elem, listInputs6000Modbus, listOutputs6000Modbus));

		}

		/// <summary>
		/// Output-only device: only the output mappings reach GenerateIO, and no zones are looked
		/// up.
		/// </summary>
		private void AddSAL_6000(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param, Config6000Elem config6000Elem, Config6000ElemModbus config6000ElemModbus, List<Config6000ElemModbus> listOutputs6000Modbus)
		{
			param.Description = param.ExpandedName();
			var obj = new PolonSAL4001_6000(parentId, param, config6000ElemModbus);
			newPolon6000AppObjects.Add(obj);
			newPolon6000AppObjects.AddRange(obj.GenerateIO(obj, config6000Elem, listOutputs6000Modbus));

		}
		private void AddSAW6001(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param, Config6000Elem config6000Elem, Config6000ElemModbus config6000ElemModbus, List<Config6000ElemModbus> listOutputs6000Modbus)
		{
			param.Description = param.ExpandedName();
			var obj = new PolonSAW6001(parentId, param, config6000ElemModbus);
			newPolon6000AppObjects.Add(obj);
			newPolon6000AppObjects.AddRange(obj.GenerateIO(obj, config6000Elem, listOutputs6000Modbus));

		}
		private void AddSAW6006(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param, Config6000Elem config6000Elem, Config6000ElemModbus config6000ElemModbus, List<Config6000ElemModbus> listOutputs6000Modbus)
		{
			param.Description = param.ExpandedName();
			var obj = new PolonSAW6006(parentId, param, config6000ElemModbus);
			newPolon6000AppObjects.Add(obj);
			newPolon6000AppObjects.AddRange(obj.GenerateIO(obj, config6000Elem, listOutputs6000Modbus));

		}

		/// <summary>
		/// Takes both mapping lists and the selected zones, like the input-and-output modules
		/// above.
		/// </summary>
		private void AddUCS4000_6000(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param, Config6000Elem config6000Elem, Config6000ElemModbus config6000ElemModbus, List<Config6000ElemModbus> listInputs6000Modbus, List<Config6000ElemModbus> listOutputs6000Modbus)
		{
			param.Description = param.ExpandedName();
			var obj = new PolonUCS4000_6000(parentId, param, config6000ElemModbus);
			newPolon6000AppObjects.Add(obj);
			newPolon6000AppObjects.AddRange(obj.GenerateIOWithZones(SelectZones(config6000Elem), obj, config6000Elem, listInputs6000Modbus, listOutputs6000Modbus));

		}
		private void AddUCS6000_6000(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param, Config6000Elem config6000Elem, Config6000ElemModbus config6000ElemModbus, List<Config6000ElemModbus> listInputs6000Modbus, List<Config6000ElemModbus> listOutputs6000Modbus)
		{
			param.Description = param.ExpandedName();
			var obj = new PolonUCS6000_6000(parentId, param, config6000ElemModbus);
			newPolon6000AppObjects.Add(obj);
			newPolon6000AppObjects.AddRange(obj.GenerateIOWithZones(SelectZones(config6000Elem), obj, config6000Elem, listInputs6000Modbus, listOutputs6000Modbus));

		}
		/// <summary>
		/// Turns the zone numbers in ListInputsInZone into zone objects already in the list.
		/// Numbers with no built zone are skipped, so the result can be shorter and later positions
		/// shift: [2, 9, 4] with zone 9 missing gives [zone 2, zone 4]. A repeated number yields
		/// the same zone twice.
		/// </summary>
		private List<AppObject> SelectZones(Config6000Elem config6000Elem)
		{
			var zones = new List<AppObject>();

			for (int i = 0; i < config6000Elem.ListInputsInZone.Count; i++)
			{
				// FirstOrDefault runs the query at once, so the lambda reads the current value of
				// i.
				AppObject zone = newPolon6000AppObjects.Cast<AppObject>().Where(ao => (ao is Polon6000Zone) && (ao as Polon6000Zone).Nb == config6000Elem.ListInputsInZone[i]).FirstOrDefault();
				if (zone != null)
				{
					zones.Add(zone);
				}
			}

			return zones;
		}

		/// <summary>
		/// Status codes: 0 shows line and element number, 1 only the given name, 2 clears all three
		/// labels, 3 zone, line and element number, 4 the slave number; any other code leaves the
		/// labels as they were.
		/// </summary>
		void DisplayStatus6000(string sZoneName, int loop, int nb, int type)
		{
			// The label updates are handed to Tools.DispatcherBeginInvoke with a WPF
			// DispatcherPriority rather than done directly on the builder's thread; the closure
			// captures the argument values of this call.
			Tools.DispatcherBeginInvoke((() =>
			{
				switch (type)
				{
					case 0:
						{
							wslStatus.temp2.Content = dictionary.Instance["Line"] + ":   " + loop.ToString();
							wslStatus.temp3.Content = dictionary.Instance["Element number"] + ":   " + nb.ToString();
							wslStatus.temp4.Content = "";
							break;
						}
					case 1:
						{
							wslStatus.temp2.Content = sZoneName;
							wslStatus.temp3.Content = "";
							wslStatus.temp4.Content = "";
							break;
						}
					case 2:
						{
							wslStatus.temp2.Content = "";
							wslStatus.temp3.Content = "";
							wslStatus.temp4.Content = "";
							break;
						}
					case 3:
						{
							wslStatus.temp2.Content = dictionary.Instance["Zone"] + ": " + sZoneName;
							wslStatus.temp3.Content = dictionary.Instance["Line"] + ":   " + loop.ToString();
							wslStatus.temp4.Content = dictionary.Instance["Element number"] + ":   " + nb.ToString();
							break;
						}
					case 4:
						{
							wslStatus.temp2.Content = "Slave: " + nb.ToString();
							wslStatus.temp3.Content = "";
							wslStatus.temp4.Content = "";
							break;
						}
				}
			}), System.Windows.Threading.DispatcherPriority.Normal);
		}
	}
}
