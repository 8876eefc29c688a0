/*
 * Holds separate configuration migration steps that the aggregate updater runs in release-version
 * order. Each step passes its release version to its base class and overrides PerformUpdate. That
 * method loads a configuration object through Load, changes it in memory and writes it back, and
 * returning false or throwing makes the aggregate roll the directory back. The first two steps
 * move settings from separate XML files into SingletonServerSetting and then, when logging goes to
 * a database, copy configuration sections into it. The panel steps work through PanelsUpdaterBase
 * and ActionOnPanel, and the two Polon 6000 steps rewrite device types, Modbus addresses and
 * logical parents in AppObjects.
 */
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using DorsaTor.Essential;

namespace Server.Core.ConfigurationUpdater
{
    class ConfigOneElementSettingToServerSetting : ConfigurationUpdaterBase
    {
        /// <summary>
        /// These file names are appended straight to ConfigurationDirectory with +, so that
        /// directory string has to end with a path separator for the paths to land inside it.
        /// </summary>
        string gloablFileName = "GlobalId.xml";
        string logFileName = "LogId.xml";
        string languageFileName = "language.xml";
        string clientFileName = "Calsavex.NIS.Common.Clients.xml";

        string serverSettingFileName = "Calsavex.NIS.Common.Server.Settings.xml";

        /// <summary>
        /// The literal 01 is the integer 1, so this step's version is 1.13.1, one below
        /// ConfigXmlToDB's 1.13.2; the sort therefore merges these files before the database
        /// transfer runs.
        /// </summary>
        public ConfigOneElementSettingToServerSetting(string configurationDirectory, string logDirectory) : base(configurationDirectory, logDirectory, new Version(1, 13, 01))
        {
        }

        /// <summary>
        /// Each legacy value is copied into the shared SingletonServerSetting and its file is
        /// deleted straight away, and Save at the end writes the merged settings. If anything
        /// throws midway, the files already deleted come back through the aggregate's backup
        /// restore, which the rethrow below leads to.
        /// </summary>
        public override bool PerformUpdate(Version version)
        {
            try
            {
                long globalId = Load<long>(gloablFileName);
                SingletonServerSetting.Instance.GlobalId = globalId;
                RemoveFileIfExits(gloablFileName);

                long logId = Load<long>(logFileName);
                SingletonServerSetting.Instance.LogId = logId;
                RemoveFileIfExits(logFileName);

                Translation.LanguageName languageName = Load<Translation.LanguageName>(languageFileName);
                SingletonServerSetting.Instance.Language = languageName;
                RemoveFileIfExits(languageFileName);

                // The port is read from the clients file, and that file is removed only after
                // getPort has read it.
                SingletonServerSetting.Instance.Port = getPort();
                RemoveFileIfExits(clientFileName);


                Calsavex.NIS.Common.Server.Settings settings = Load<Calsavex.NIS.Common.Server.Settings>();
                // When no server settings object is loaded, ReportsPath and BackupsPath keep
                // whatever the singleton already holds, but the old settings file is still
                // deleted.
                if (settings != null)
                {
                    string path = settings.ReportsPath;
                    SingletonServerSetting.Instance.ReportsPath = path;
                    SingletonServerSetting.Instance.BackupsPath = SingletonServerSetting.Instance.getDefaultBackupPath();
                }
                RemoveFileIfExits(serverSettingFileName);

                SingletonServerSetting.Instance.Save(this.ConfigurationDirectory);

                return true;
            }
            catch (Exception e)
            {
                // The exception is logged with this step's prefix and rethrown, so the aggregate
                // logs it again and restores the backup.
                Log("ConfigOneElementToComplexSettingObject " + e.ToString());
                throw;
            }

        }

        /// <summary>
        /// Builds the path by plain concatenation like the rest of the class, and skips a file that
        /// is already gone.
        /// </summary>
        private void RemoveFileIfExits(string fileName)
        {
            string filePath = ConfigurationDirectory + fileName;

            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }


        /// <summary>
        /// Returns 630 when the clients file does not exist. When the file exists, the text of the
        /// single Clients/ConfigurationPort element is parsed, e.g.
        /// &lt;Clients&gt;&lt;ConfigurationPort&gt;8080&lt;/ConfigurationPort&gt;&lt;/Clients&gt;
        /// gives 8080. With zero or several such elements, the preset string 630 is parsed instead.
        /// </summary>
        private ushort getPort()

        {
            string clientFilePath = ConfigurationDirectory + clientFileName;

            if (File.Exists(clientFilePath))
            {
                try
                {
                    string fileData = File.ReadAllText(clientFilePath);
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(fileData);
                    string pStr = "630";
                    XmlNodeList nodeList = doc.SelectNodes(@"Clients/ConfigurationPort");
                    if (nodeList.Count == 1)
                    {
                        pStr = nodeList[0].InnerText;
                    }
                    // ushort.Parse throws on text that is not a whole number in 0..65535, such as
                    // 70000 or an empty element; that exception, like malformed XML, is logged and
                    // rethrown rather than replaced by the default.
                    ushort port = ushort.Parse(pStr);
                    return port;
                }
                catch (Exception ex)
                {
                    Log("ClientsToConnectionsUpdater " + ex.ToString());
                    throw;
                }
            }

            return 630;
        }

    }

    class ConfigXmlToDB : ConfigurationUpdaterBase
    {
        /// <summary>
        /// Release version 1.13.2 places this step right after the settings merge at 1.13.1.
        /// </summary>
        public ConfigXmlToDB(string configurationDirectory, string logDirectory) : base(configurationDirectory, logDirectory, new Version(1, 13, 02))
        {
        }

        /// <summary>
        /// Loads the configuration object of type T and has it write its XML content to the
        /// database; when Load returns null, the transfer for that type is skipped without error.
        /// </summary>
        private void UpdateInstance<T>() where T : ITransferXmlToDb
        {
            var instance = Load<T>();
            instance?.TransferXmlConfigurationToDB();
        }

        public override bool PerformUpdate(Version version)
        {
            try
            {
                // Nothing is transferred unless the log factory file says logging goes to a
                // database, and in that case the step still reports success.
                if(CheckIfDataBaseIsUsed())
                {
                    // Transfers run one after another in this sequence, and the first one that
                    // throws stops all later ones.
                    UpdateInstance<SingletonServerSetting>();

                    UpdateInstance<AppObjects>();

                    UpdateInstance<SlidableBarTemplates>();
                    UpdateInstance<Triggers>();
                    UpdateInstance<SetTimeFilters>();
                    UpdateInstance<AlarmBarFilters>();
                    UpdateInstance<AppObjectsPriorities>();
                    UpdateInstance<Persons>();
                    UpdateInstance<Filters>();
                    UpdateInstance<GroupsWithUsers>();
                    UpdateInstance<Panels>();
                    UpdateInstance<Variables>();
                    UpdateInstance<Schedules>();

                    UpdateInstance<ActionTriggers>();

                   
                    UpdateInstance<VirtualZoneCompositions>();
                    UpdateInstance<SingletonServerSetting>();
                    
                }
                return true;
            }
            catch (Exception e)
            {
                Log("ConfigXmlToDB " + e.ToString());
                throw;
            }

        }

        /// <summary>
        /// Reads LogWrittingFactory/IsToDataBase from the log factory file and returns true only
        /// for the exact text true; True, 1 or a missing file all give false. If the file exists
        /// but lacks that element, pStr[0] is null, and the resulting exception is logged and
        /// rethrown like a parse error.
        /// </summary>
        private bool CheckIfDataBaseIsUsed()
        {
            string clientFilePath = ConfigurationDirectory + "Calsavex.NIS.Common.LogWrittingFactory.xml";

            if (File.Exists(clientFilePath))
            {
                try
                {
                    string fileData = File.ReadAllText(clientFilePath);
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(fileData);
                    var pStr = doc.SelectNodes(@"LogWrittingFactory/IsToDataBase");
                    if (pStr[0].InnerText == "true")
                    {
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    Log("ClientsToConnectionsUpdater " + ex.ToString());
                    throw;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Removes device elements from each panel when their AppObject no longer exists in the loaded
    /// AppObjects.
    /// </summary>
    class DeviceElementPanelCleaner : PanelsUpdaterBase
    {
        /// <summary>
        /// Ids of all loaded AppObjects; only PerformUpdate fills this list and ActionOnPanel reads
        /// it, so it has to be set before base.PerformUpdate is called.
        /// </summary>
        List<long> appObjectsIds;
        public DeviceElementPanelCleaner(string configurationDirectory, string logDirectory) : base(configurationDirectory, logDirectory, new Version(1, 13, 40))
        {
        }

        /// <summary>
        /// If Load returns null, the step returns false without touching any panel, and the
        /// aggregate then restores the backup.
        /// </summary>
        public override bool PerformUpdate(Version version)
        {
            var listOfAppObjects = Load<AppObjects>();
            if (listOfAppObjects != null)
            {
                appObjectsIds = listOfAppObjects.LAppObjects.Select(x => x.Id).ToList();
                return base.PerformUpdate(version);
            }
            return false;
        }

        /// <summary>
        /// Ids are gathered first and removed in one RemoveAll after the loop, so LVisulaElements
        /// is not altered while elements are enumerated. DisplayElement instances are never
        /// collected. Other device elements are collected when they have no AppObject or when its
        /// Id is not in appObjectsIds; e.g. with loaded ids 5 and 7, an element bound to AppObject
        /// 9 is removed.
        /// </summary>
        protected override void ActionOnPanel(Panel panel)
        {
            List<long> devElementsIdToRemove = new List<long>();
            foreach (var devel in panel.GetElementsOfType<DeviceElement>())
            {
                if (devel is DisplayElement)
                    continue;
                if (devel._AppObject == null)
                {
                    devElementsIdToRemove.Add(devel.Id);
                    continue;
                }
                if (!appObjectsIds.Contains(devel._AppObject.Id))

                {
                    devElementsIdToRemove.Add(devel.Id);
                    continue;
                }
            }

            // RemoveAll matches on Id alone, so any visual element that shares a collected Id is
            // removed with it.
            panel.LVisulaElements.RemoveAll(x => devElementsIdToRemove.Contains(x.Id));
        }
    }

    class ZonesElementOpacityUpdater : PanelsUpdaterBase
    {
        public ZonesElementOpacityUpdater(string configurationDirectory, string logDirectory) : base(configurationDirectory, logDirectory, new Version(1, 13, 27))
        {
        }

        /// <summary>
        /// The current opacity is copied into OpacityInAlarm before Opacity is set to 0, because
        /// the reverse order would lose the value. A zone with Opacity 60 ends with OpacityInAlarm
        /// 60 and Opacity 0.
        /// </summary>
        protected override void ActionOnPanel(Panel panel)
        {
            foreach (var zone in panel.GetElementsOfType<ZoneElement>())
            {
                zone.OpacityInAlarm = zone.Opacity;
                zone.Opacity = 0;
            }
        }
    }

    public class Polon6000ExtendedSlaveUpdater : ConfigurationUpdaterBase
    {
        public Polon6000ExtendedSlaveUpdater(string configuratonDirectory, string logDirectory) : base(configuratonDirectory, logDirectory, new Version(1, 14, 13, 1))
        {
        }

        /// <summary>
        /// Maps a central module's concrete type to the code string that
        /// CreateModbusForCentralModule receives. The first matching type test wins, and any other
        /// type yields an empty string.
        /// </summary>
        string GetModuleType(AppObject ob)
        {
            var res = "";
            if (ob is PolonPS60_6000)
                res = "16";
            else if (ob is PolonMSR60_6000)
                res = "17";
            else if (ob is PolonMCS60_6000)
                res = "18";
            else if (ob is PolonMLD61_6000)
                res = "64";
            else if (ob is PolonMLD62_6000)
                res = "65";
            else if (ob is PolonMLK60_6000)
                res = "79";
            else if (ob is PolonMKS60_6000)
                res = "80";
            else if (ob is PolonMWS60_6000)
                res = "81";
            else if (ob is PolonMWK60_6000)
                res = "82";
            else if (ob is PolonMPK60_6000)
                res = "83";
            else if (ob is PolonMPW61_6000)
                res = "128";
            else if (ob is PolonMZP60_6000)
                res = "177";

            return res;
        }
        /// <summary>
        /// Gives the label stored as DeviceType for central modules, tested in the same order as
        /// GetModuleType; an unknown type gets an empty string.
        /// </summary>
        string GetModuleTypeDescription(AppObject ob)
        {
            var res = "";
            if (ob is PolonPS60_6000)
                res = "PSO-60";
            else if (ob is PolonMSR60_6000)
                res = "MSR-60";
            else if (ob is PolonMCS60_6000)
                res = "MCS-60";
            else if (ob is PolonMLD61_6000)
                res = "MLD-61";
            else if (ob is PolonMLD62_6000)
                res = "MLD-62";
            else if (ob is PolonMLK60_6000)
                res = "MLK-60";
            else if (ob is PolonMKS60_6000)
                res = "MKS-60";
            else if (ob is PolonMWS60_6000)
                res = "MWS-60";
            else if (ob is PolonMWK60_6000)
                res = "MWK-60";
            else if (ob is PolonMPK60_6000)
                res = "MPK-60";
            else if (ob is PolonMPW61_6000)
                res = "MPW-60";
            else if (ob is PolonMZP60_6000)
                res = "MZP-60";

            return res;
        }

        void UpdatePSO60(PolonPS60_6000 pso)
        {
            var b1 = pso.PSOFilteringStart;
            var b2 = pso.PSOMasterBlock;
            var b3 = pso.PSOMasterCommit;
            var b4 = pso.PSOMasterErase;
        }
        void UpdateMZP60(PolonMZP60_6000 mzp)
        {
            var d = mzp.LockDischarge;
            var i = mzp.ChargingCurrent;
        }

        /// <summary>
        /// Copies the main register, damage register and slave unit addresses from the
        /// Config6000ElemModbus record onto the element.
        /// </summary>
        void SetBaseModbusProperties(Torlaren.Integrations.Polon.P6000.IPolon6000Element el, Config6000ElemModbus modbus)
        {
            el.RegisterAddress = modbus.RegisterAddress;
            el.DamageRegisterAddress = modbus.DamageRegisterAddress;
            el.SlaveUnitId = modbus.SlaveUnitId;
        }

        /// <summary>
        /// Copies the block register, the test register and the extended slave unit id for elements
        /// that carry the extended slave interface.
        /// </summary>
        void SetExtendedSlaveModbusProperties(Torlaren.Integrations.Polon.P6000.IPolon6000ElementExtendSlave el, Config6000ElemModbus modbus)
        {
            el.BlockRegisterAddress = modbus.BlockRegisterAddress;
            el.TestRegisterAddress = modbus.TestRegisterAddress;
            el.ExtendSlaveUnitId = modbus.ExtendSlaveUnitId;
        }

        /// <summary>
        /// Builds the DeviceType text for an element. Addressed and conventional lines return a
        /// translated label at once. Other linear elements map their Type code to a model name,
        /// e.g. Type 8 gives DUT-6046. Zones always get Polon-6000-Zone. Any element that is none
        /// of these returns the linear-element result or an empty string.
        /// </summary>
        string GetDeviceType(Torlaren.Integrations.Polon.P6000.IPolon6000Element element, List<AppObject> list)
        {
            string result = "";
            if (element is Polon6000BaseLinearElement)
            {
                if (element is Polon6000AddressedLine)
                {
                    result = Translation.dictionary.Instance["SuperviseAddressedLine"];
                    return result;
                }
                else if (element is Polon6000ConventionalLine)
                {
                    result = Translation.dictionary.Instance["Conventional Line"];
                    return result;
                }
                else
                {
                    switch (((Polon6000BaseLinearElement)element).Type)
                    {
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
                        case "83":
                            result = Translation.dictionary.Instance["SAB-6001"];
                            break;
                        case "84":
                            result = Translation.dictionary.Instance["SAB-6006"];
                            break;
                        case "103":
                            result = "PZB-6000";
                            break;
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
                        case "102":
                            result = "IGNIS-2500";
                            break;
                        case "101":
                            result = "CDG-6000";
                            break;
                        case "100":
                            result = "mCDG-6000";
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
                        case "23":
                            result = "DUO-6646";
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
                            result = Translation.dictionary.Instance["EKS4001"];
                            break;
                        case "65":
                            result = Translation.dictionary.Instance["EWS4001"];
                            break;
                        case "66":
                            result = Translation.dictionary.Instance["EWK4001"];
                            break;
                        case "67":
                            result = Translation.dictionary.Instance["EKS-6040"];
                            break;
                        case "68":
                            result = Translation.dictionary.Instance["EKS-6004"];
                            break;
                        case "69":
                            result = Translation.dictionary.Instance["EKS-6022"];
                            break;
                        case "70":
                            result = Translation.dictionary.Instance["EKS-6044"];
                            break;
                        case "71":
                            result = Translation.dictionary.Instance["EKS-6202"];
                            break;
                        case "72":
                            result = Translation.dictionary.Instance["EKS-6400"];
                            break;
                        case "112":
                            result = Translation.dictionary.Instance["EKS-6222P"];
                            break;
                        case "80":
                            result = Translation.dictionary.Instance["SAL4001"];
                            break;
                        case "81":
                            result = Translation.dictionary.Instance["SAW-6001"];
                            break;
                        case "82":
                            result = Translation.dictionary.Instance["SAW-6006"];
                            break;
                        case "96":
                            result = Translation.dictionary.Instance["UCS4000"];
                            break;
                        case "97":
                            result = Translation.dictionary.Instance["UCS6000"];
                            break;
                        // For a code outside the table, an existing DeviceType takes priority,
                        // then the fire detector label, else the result stays empty.
                        default:
                            if (!string.IsNullOrEmpty(element.DeviceType))
                                result = element.DeviceType;
                            else if (element is Polon6000FireDetector)
                                result = Translation.dictionary.Instance["Fire detector"];
                            else
                                result = "";
                            break;
                    }
                }

            }

            if (element is Polon6000Zone)
            {
                result = "Polon-6000-Zone";
                return result;
            }
            // An output is named after its parent, found by ParentId in the list; the parent has
            // to implement IPolon6000Element or the cast throws. A parent with an empty DeviceType
            // is filled in place first, so later siblings reuse the value. For a central-module
            // parent of type PolonMSR60_6000 with no type set, the parent becomes MSR-60 and the
            // output becomes MSR-60 followed by the translated Output word. Without a parent, only
            // the translated word is returned.
            if (element is Polon6000Output)
            {
                var zoneObj = (Torlaren.Integrations.Polon.P6000.IPolon6000Element)list.Where(x => x.Id == ((Polon6000Output)element).ParentId).FirstOrDefault();
                if (zoneObj != null)
                {
                    var parentObj = list.Where(x => x.Id == ((Polon6000Output)element).ParentId).FirstOrDefault();
                    if (string.IsNullOrEmpty(zoneObj.DeviceType))
                    {
                        if (zoneObj is Polon6000CentralModule)
                        {
                            zoneObj.DeviceType = GetModuleTypeDescription(parentObj);
                        }
                        else
                        {
                            zoneObj.DeviceType = GetDeviceType(zoneObj, list);
                        }
                    }
                    result = zoneObj.DeviceType + ", " + Translation.dictionary.Instance["Output"];
                    return result;
                }
                else
                {
                    result = Translation.dictionary.Instance["Output"];
                    return result;

                }

            }

            // Inputs use the same parent lookup and in-place filling as outputs, and the result
            // ends in the translated Input word.
            if (element is Polon6000Input)
            {
                var zoneObj = (Torlaren.Integrations.Polon.P6000.IPolon6000Element)list.Where(x => x.Id == ((Polon6000Input)element).ParentId).FirstOrDefault();
                if (zoneObj != null)
                {
                    var parentObj = list.Where(x => x.Id == ((Polon6000Input)element).ParentId).FirstOrDefault();
                    if (string.IsNullOrEmpty(zoneObj.DeviceType))
                    {
                        if (zoneObj is Polon6000CentralModule)
                        {
                            zoneObj.DeviceType = GetModuleTypeDescription(parentObj);
                        }
                        else
                        {
                            zoneObj.DeviceType = GetDeviceType(zoneObj, list);
                        }
                    }
                    result = zoneObj.DeviceType + ", " + Translation.dictionary.Instance["Input"];
                    return result;
                }
                else
                {
                    result = Translation.dictionary.Instance["Input"];
                    return result;
                }
            }

            return result;
        }


        /// <summary>
        /// Reworks the Polon 6000 objects in AppObjects and saves once at the end. Each loop
        /// iterates a ToList snapshot, so removing slaves from LAppObjects does not disturb the
        /// enumeration. Central modules get their DeviceType before inputs and outputs are named,
        /// so an input or output whose parent is a central module finds that type already set
        /// unless the label was empty. Returns false when AppObjects cannot be loaded or the save
        /// fails.
        /// </summary>
        public override bool PerformUpdate(Version version)
        {
            var listOfAppObjects = Load<AppObjects>();
            if (listOfAppObjects != null)
            {
                // Every Slave6000 object is dropped from the configuration.
                foreach (var slave in listOfAppObjects.LAppObjects.OfType<Slave6000>().ToList())
                {
                    listOfAppObjects.LAppObjects.Remove(slave);
                }

                foreach (var node in listOfAppObjects.LAppObjects.OfType<Polon6000Node>().ToList())
                {
                    node.DeviceType = Translation.dictionary.Instance["Polon6000Node"];

                }

                foreach (var centrModule in listOfAppObjects.LAppObjects.OfType<Polon6000CentralModule>().ToList())
                {
                    // The Modbus addresses of a central module are derived from its type code and
                    // its Nb.
                    var mbdata = Config6000ElemModbus.CreateModbusForCentralModule(GetModuleType(centrModule), centrModule.Nb);
                    centrModule.DeviceType = GetModuleTypeDescription(centrModule);
                    var nb = centrModule.NodeNb;
                    SetBaseModbusProperties(centrModule, mbdata);
                    if (centrModule is PolonPS60_6000 pPSO)
                    {
                        UpdatePSO60((PolonPS60_6000)centrModule);
                    }
                    if (centrModule is PolonMZP60_6000 mZP)

                    {
                        UpdateMZP60(mZP);
                    }


                }

                foreach (var zone in listOfAppObjects.LAppObjects.OfType<Polon6000Zone>().ToList())
                {
                    var mbdata = Config6000ElemModbus.CreateModbusForZone(zone.Nb);
                    zone.DeviceType = GetDeviceType(zone, listOfAppObjects.LAppObjects);
                    SetBaseModbusProperties(zone, mbdata);
                }

                foreach (var line in listOfAppObjects.LAppObjects.OfType<Polon6000Line>().ToList())
                {
                    // Line addresses come from LineNumber and the numeric value of LineType, and
                    // lines also receive the extended slave fields.
                    var mbdata = Config6000ElemModbus.CreateModbusForLine(line.LineNumber, (int)line.LineType);
                    SetBaseModbusProperties(line, mbdata);
                    SetExtendedSlaveModbusProperties(line, mbdata);
                    line.DeviceType = GetDeviceType(line, listOfAppObjects.LAppObjects);
                }

                foreach (var linearElement in listOfAppObjects.LAppObjects.OfType<Polon6000BaseLinearElement>().ToList())
                {
                    // Linear elements are addressed by loop number and element number.
                    var mbdata = Config6000ElemModbus.CreateModbusForLinearElement(linearElement.LoopNb, linearElement.Nb);
                    SetBaseModbusProperties(linearElement, mbdata);
                    SetExtendedSlaveModbusProperties(linearElement, mbdata);
                    linearElement.DeviceType = GetDeviceType(linearElement, listOfAppObjects.LAppObjects);

                }

                // The block and test addresses are copied from the input's current register and
                // damage register addresses. The extended slave id is the slave id plus 14 cast to
                // byte, so it wraps: 250 becomes 8.
                foreach (var input in listOfAppObjects.LAppObjects.OfType<Polon6000Input>().ToList())
                {
                    input.BlockRegisterAddress = input.RegisterAddress;
                    input.TestRegisterAddress = input.DamageRegisterAddress;
                    input.DeviceType = GetDeviceType(input, listOfAppObjects.LAppObjects);
                    input.ExtendSlaveUnitId = (byte)(input.SlaveUnitId + 14);
                    var walue = input.WorkMode;
                    // Inputs in work mode 3 keep their current LogicalParentID, and all other
                    // inputs take ParentId.
                    if (input.WorkMode != 3)
                    {
                        input.LogicalParentID = input.ParentId;
                    }

                }


                // Outputs get the same address copying and extended slave id as inputs, but their
                // logical parent is not changed.
                foreach (var output in listOfAppObjects.LAppObjects.OfType<Polon6000Output>().ToList())
                {
                    output.BlockRegisterAddress = output.RegisterAddress;
                    output.TestRegisterAddress = output.DamageRegisterAddress;
                    output.DeviceType = GetDeviceType(output, listOfAppObjects.LAppObjects);
                    output.ExtendSlaveUnitId = (byte)(output.SlaveUnitId + 14);

                }

                // A failed save is logged and returned as false, and the aggregate then restores
                // the backup.
                var res = listOfAppObjects.Save(ConfigurationDirectory);
                if (!res)
                {
                    Log("Polon6000ModbusUpdater: Saving AppObjects FAILED");
                }
                return res;

            }

            return false;
        }

    }

    public class Polon6000ParentUpdater : ConfigurationUpdaterBase
    {
        public Polon6000ParentUpdater(string configuratonDirectory, string logDirectory) : base(configuratonDirectory, logDirectory, new Version(1, 14, 13, 1))
        {
        }

        /// <summary>
        /// Zones and central modules keep their ParentId as logical parent. Any other element takes
        /// the Id of the first Polon6000Zone whose Nb equals its ZoneNb, and falls back to ParentId
        /// when no zone matches. An element without IInPolon6000Zone is looked up with zone number
        /// 0. Example: ParentId 12, ZoneNb 3 and a zone with Nb 3 and Id 40 give 40. The element
        /// must be a SystemElem or the cast throws.
        /// </summary>
        static long SetLogicalParent(AppObject baseLinear, List<AppObject> list)
        {
            if (baseLinear is Polon6000Zone || baseLinear is Polon6000CentralModule)
                return ((SystemElem)baseLinear).ParentId;
            var Parent = ((SystemElem)baseLinear).ParentId;
            int zoneNb = 0;

            if (baseLinear is Torlaren.Integrations.Polon.P6000.IInPolon6000Zone)
            {
                zoneNb = ((Torlaren.Integrations.Polon.P6000.IInPolon6000Zone)baseLinear).ZoneNb;
            }


            var zone = list.OfType<Polon6000Zone>().Where(x => x.Nb == zoneNb).FirstOrDefault();
            if (zone != null)
            {
                Parent = zone.Id;
            }
            return Parent;
        }

        /// <summary>
        /// Only objects that are both an IPolon6000Element and an IPolon6000LogicalChild get a new
        /// LogicalParentID. The loop assigns a property on an existing item and does not change the
        /// list, so the enumeration of LAppObjects is undisturbed. The result of the single save at
        /// the end is returned, and a null AppObjects gives false.
        /// </summary>
        public override bool PerformUpdate(Version version)
        {
            var listOfAppObjects = Load<AppObjects>();
            if (listOfAppObjects != null)
            {
                foreach (var el in listOfAppObjects.LAppObjects)
                {
                    if (el is Torlaren.Integrations.Polon.P6000.IPolon6000Element && el is Calsavex.NIS.Common.IPolon6000LogicalChild)
                    {
                        var i = listOfAppObjects.LAppObjects.IndexOf(el);
                        if (i >= 0)
                        {

                            ((Calsavex.NIS.Common.IPolon6000LogicalChild)listOfAppObjects.LAppObjects[i]).LogicalParentID = SetLogicalParent(el, listOfAppObjects.LAppObjects);

                        }
                    }
                }


                var res = listOfAppObjects.Save(ConfigurationDirectory);
                if (!res)
                {
                    Log("Polon6000ModbusUpdater: Saving AppObjects FAILED");
                }
                return res;

            }

            return false;
        }

    }
}
