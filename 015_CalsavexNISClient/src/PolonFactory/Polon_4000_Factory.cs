/*
 * Imports a central's configuration from an XML file as AppObject lists and later merges it into
 * an existing configuration. SetRefer hands over the control, file path, selected central and
 * current list, and StartReadingConfigurationXML then runs ReadPolon4000Configuration_FromXML on a
 * background thread. That method builds lookup lists from modules and line elements, creates zones
 * with their elements, and puts the remaining elements and the central inputs and outputs under
 * the central. It then hands the control the current list with the central's old subtree replaced
 * by newPolonAppObjects. StopXMLThread sets a flag polled between items, and
 * ActualizePolonConfiguration merges newPolonAppObjects into a caller's list by matching numbers.
 */
using Calsavex.NIS.Client.Devices.PolonFactory;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using System.Xml;
using Utilities;

namespace Calsavex.NIS.Client.PolonFactory
{
    /// <summary>
    /// Classe Polon_4000_Factory qui contient les methodes necessaires pour importer une configuration Polon4000
    /// </summary>
    public partial class Polon_4000_Factory
    {
        #region private const string

        /// <summary>
        /// Child element names read through the XmlNode string indexer, which returns the first
        /// child element of that name or null when there is none; most uses check for null first,
        /// but module[ID] and centralOutput[ID] are read directly.
        /// </summary>
        private const string MODULES = "modules";
        private const string INPUTS = "inputs";
        private const string OUTPUTS = "outputs";
        private const string NR = "nr";
        private const string ID = "id";
        private const string HARDWARE_TYPE = "hardware_type";

        #endregion

        #region private members

        /// <summary>
        /// Set to true when an import starts and back to false only by the public
        /// ActualizePolonConfiguration, so it stays true after a finished read until the result has
        /// been merged into a configuration.
        /// </summary>
        private bool wasReadingXML;
        /// <summary>
        /// Variable d'etat d'importation de la configuration XML
        /// </summary>
        public bool WasReadingXML
        {
            get
            {
                return wasReadingXML;
            }

            private set
            {
                wasReadingXML = value;
            }
        }
        /// <summary>
        /// Objet parent pour ConfigDevices
        /// </summary>
        private ConfigDevices ConfigControl;
        /// <summary>
        /// XML path
        /// </summary>
        private string filename;
        /// <summary>
        /// Objet etablissement central
        /// </summary>
        private AppObject copySelectedObject;
        /// <summary>
        /// La liste des elements actuels de la configuration
        /// </summary>
        private List<AppObject> appObjects;
        /// <summary>
        /// La liste des elements emis depuis la configuration XML Polon4000
        /// </summary>
        public List<AppObject> newPolonAppObjects;
        /// <summary>
        /// Thread d'importation de la configuration XML
        /// </summary>
        private Thread xmlThread;
        /// <summary>
        /// Test d'arret du thread xmlThread
        /// </summary>
        private bool stopReadingFromXML;
        /// <summary>
        /// La liste des inputs par zones
        /// </summary>
        List<InputInZone> inputsInZones = new List<InputInZone>();
        /// <summary>
        /// La liste des modules par zones
        /// </summary>
        List<ModuleInZone> modulesInZones = new List<ModuleInZone>();
        /// <summary>
        /// La liste de configuration
        /// </summary>
        private List<ConfigElement> configPolonElements;
        /// <summary>
        /// La liste de sorties
        /// </summary>
        private List<CentralOutputType> centralOutputsType;
        /// <summary>
        /// La liste des modules UCS6000 de la configuration Polon
        /// </summary>
        private List<UCS6000Module> listUCS6000Modules;

        #endregion

        /// <summary>
        /// Constructeur
        /// </summary>
        public Polon_4000_Factory() { }

        /// <summary>
        /// Set de reference
        /// </summary>
        /// <param name="ConfigControl"></param>
        /// <param name="filename"></param>
        /// <param name="copySelectedObject"></param>
        /// <param name="appObjects"></param>
        internal void SetRefer(ConfigDevices ConfigControl, string filename, ref AppObject copySelectedObject, ref List<AppObject> appObjects)
        {
            // Must run before StartReadingConfigurationXML, because the reading thread uses
            // filename, copySelectedObject.Id, appObjects and ConfigControl. The ref parameters
            // are only read, so the fields keep the references the caller's variables held at this
            // moment, and reassigning those variables later is not seen here.
            this.appObjects = appObjects;
            this.filename = filename;
            this.copySelectedObject = copySelectedObject;
            this.ConfigControl = ConfigControl;
            // A new result list on each call, so objects created by an earlier import do not pile
            // up with those of the next one.
            newPolonAppObjects = new List<AppObject>();
        }

        /// <summary>
        /// Methode pour importer la configuration XML Polon4000
        /// </summary>
        public void StartReadingConfigurationXML()
        {
            // Set before the thread check, so the flag also becomes true when a read is already
            // running and no new thread is started.
            WasReadingXML = true;
            // Only one reading thread exists at a time; xmlThread goes back to null when a read
            // ends, fails or is stopped, and only then can a later call start a new one.
            if (xmlThread == null)
            {
                xmlThread = new Thread(ReadPolon4000Configuration_FromXML);
                // A background thread does not keep the process alive, so closing the application
                // during an import is not blocked by it.
                xmlThread.IsBackground = true;
                xmlThread.Start();
            }
        }

        /// <summary>
        /// Fermeture de l'importation via thread
        /// </summary>
        /// <returns></returns>
        private bool ExitReadingFromXML()
        {
            // Polled by the reading loops after each item. When StopXMLThread has raised the flag,
            // it clears the thread reference and the flag together and returns true so the caller
            // unwinds with return; the flag is reset so the next import does not stop at once.
            if (stopReadingFromXML)
            {
                xmlThread = null;
                stopReadingFromXML = false;
                return true;
            }

            return false;
        }
        /// <summary>
        /// Fermeture de l'importation
        /// </summary>
        public void StopXMLThread()
        {
            // The flag is raised only when a read is running; with no thread the wait below ends
            // at once.
            if (xmlThread != null)
            {
                stopReadingFromXML = true;
            }
            // Blocks the caller until the reader clears xmlThread, which happens at its next
            // ExitReadingFromXML check, at normal completion or in the catch block; a read busy in
            // a long step such as loading the file keeps the caller spinning until then.
            SpinWait.SpinUntil(() => Volatile.Read(ref xmlThread) == null);
        }

        /// <summary>
        /// Methode d'importation de la configuration XML Polon4000
        /// </summary>
        public void ReadPolon4000Configuration_FromXML()
        {
            try
            {
                // The wrappers below call ConfigControl on this reading thread.
                ShowStatusWindow();

                // Both lookup lists are rebuilt on every run; configPolonElements is filled by
                // BuildListModule and drained by BuildZones, centralOutputsType is filled by
                // ReadCentralOutputsType.
                configPolonElements = new List<ConfigElement>();
                centralOutputsType = new List<CentralOutputType>();

                // Every zone, zone-less element, central input and central output created in this
                // run gets the selected central's Id as parent.
                long parentId = copySelectedObject.Id;
                XmlDocument xmlTrav = new XmlDocument();
                // A missing or malformed file throws here, and the catch block below logs it and
                // shows the message window.
                xmlTrav.Load(filename);

                // GetElementsByTagName finds line_element nodes at any depth, while the XPath
                // queries below only match their exact paths under setup/system.
                XmlNodeList elemList = xmlTrav.GetElementsByTagName("line_element");
                XmlNodeList zoneList = xmlTrav.SelectNodes("//setup/system/zones/zone");
                XmlNodeList moduleIdList = xmlTrav.SelectNodes("//setup/system/modules/module");
                // Inputs and outputs are taken from every module at once; the outputs are later
                // filtered against the outputs kept for the modules read by ReadCentralModules.
                XmlNodeList centralOutputList = xmlTrav.SelectNodes("//setup/system/modules/module/outputs/output");
                XmlNodeList centralOutputTypeList = xmlTrav.SelectNodes("//setup/system/outputs/output");
                XmlNodeList centralInputList = xmlTrav.SelectNodes("//setup/system/modules/module/inputs/input");

                // Must be filled before BuildListModule, because elements of type "97" look
                // modules up by id in this field through GetUCS6000ModuleXMLById.
                listUCS6000Modules = new List<UCS6000Module>();

                // These lists are fields and would otherwise keep entries from an earlier import;
                // BuildZones fills them and the loop below reads them to map input and module ids
                // to zone numbers.
                inputsInZones.Clear();
                modulesInZones.Clear();

                // The field is passed by ref, so the modules read here land in the same list
                // GetUCS6000ModuleXMLById searches.
                this.ReadCentralModules(moduleIdList, ref listUCS6000Modules);

                // False only when a stop was requested; the early return leaves the status window
                // as it is.
                if (!this.BuildListModule(elemList))
                { return; }

                // BuildZones removes from configPolonElements each element it places in a zone, so
                // the loop below sees only elements without a zone and puts them directly under
                // the central.
                if (!this.BuildZones(parentId, zoneList))
                { return; }

                // By this point every zone object exists in newPolonAppObjects, so the zone
                // lookups done by SelectZones for these elements can find any zone of the file.
                foreach (ConfigElement elem in configPolonElements)
                {
                    switch (elem.Type)
                    {
                        // Each input id is replaced by the number of the zone that lists it, or
                        // -1, and that list goes into the outputList argument, from which AddEWK
                        // selects zone objects; for ids A and B with only A listed in zone 5, the
                        // list is [5, -1].
                        case "66": // EWK - has input list
                            List<int> inputsInZone = new List<int>();
                            CheckIfInputsInZone(elem.ListInputs, elem.ListIDInputsEWK, ref inputsInZone);
                            AddElement(elem.Type, parentId, elem.LoopNb, elem.ElemNb, "", elem.ListInputs, inputsInZone, elem.ListModules);
                            break;
                        case "97": // UCS6000 - has module list
                            List<int> modulesInZone = new List<int>();
                            // The ids collected for the element's modules are mapped to zone
                            // numbers in the same way and reach AddUCS6000 as its zone list.
                            CheckIfModulesInZone(elem.ListInputs, elem.ListIDInputsUCS6000, ref modulesInZone);
                            AddElement(elem.Type, parentId, elem.LoopNb, elem.ElemNb, "", elem.ListInputs, modulesInZone, elem.ListModules);
                            break;
                        default:
                            AddElement(elem.Type, parentId, elem.LoopNb, elem.ElemNb, "", elem.ListInputs, elem.ListOutputs, elem.ListModules);
                            break;
                    }
                    // Progress kind 0 is used for elements placed under the central; zone members
                    // use 3, central inputs 1 and central outputs 2.
                    DisplayStatus("", elem.LoopNb, elem.ElemNb, 0);
                    if (ExitReadingFromXML())
                    { return; }
                }
                // curatare memorie
                configPolonElements.Clear();

                // Central inputs and outputs come after the elements, and ReadCentralOutputsType
                // must run before AddCentralOutputs because the latter looks up each output's
                // hardware type in centralOutputsType.
                AddCentralInputs(parentId, centralInputList);

                this.ReadCentralOutputsType(centralOutputTypeList);

                AddCentralOutputs(centralOutputList, parentId);

                HideStatusWindow();

                // A copy, so the caller's appObjects list is left unchanged; the new configuration
                // is only handed to the control for display.
                List<AppObject> listAppObjects = new List<AppObject>(appObjects);

                // Drops from the copy the objects the central already had, so the central's
                // subtree is not listed twice once the new objects are appended.
                this.RemoveOldConfiguration(ref listAppObjects);

                listAppObjects.AddRange(newPolonAppObjects);

                this.DisplayXMLConfiguration(listAppObjects);

                // Clearing the thread reference last lets a waiting StopXMLThread return and lets
                // StartReadingConfigurationXML start a new thread.
                stopReadingFromXML = false;
                xmlThread = null;
            }
            catch (Exception exc)
            {
                // Any failure, such as a parse error from int.Parse or a Substring out of range,
                // ends here; objects already added to newPolonAppObjects stay there, and the
                // thread state is reset as on success.
                LogsTools.AddLogToFile($"ReadConfigurationFromXML:  {exc.Message}");
                HideStatusWindow();
                ShowMessageWindow();
                stopReadingFromXML = false;
                xmlThread = null;
            }
        }

        /// <summary>
        /// Methode de construction des zones de la configuration
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="zoneList"></param>
        /// <returns></returns>
        private bool BuildZones(long parentId, XmlNodeList zoneList)
        {
            // zoneId receives the Id of each new zone through AddPolonZone and is then used as the
            // parent of the zone's elements.
            long zoneId = 0, zoneNb;
            string sName;
            foreach (XmlNode zone in zoneList)
            {
                // The zone number is the zone's first child and its name the last child, taken by
                // position, not by element name; a non-numeric number throws FormatException,
                // caught by the caller.
                zoneNb = int.Parse(zone.FirstChild.InnerText);
                sName = zone.LastChild.InnerText;

                AddPolonZone(parentId, (int)zoneNb, sName, ref zoneId);
                AddElementsFromZone(zone, sName, zoneId, (int)zoneNb);
                // Checked once per zone, so a stop takes effect after the current zone and its
                // elements have been added.
                if (ExitReadingFromXML())
                { return false; }
            }

            return true;
        }

        /// <summary>
        /// Methode de construction de la list des modules de la configuration
        /// </summary>
        /// <param name="elemList"></param>
        /// <returns></returns>
        private bool BuildListModule(XmlNodeList elemList)
        {
            // Each line_element is read by position: its first four children are taken as id, type
            // code, loop number and element number, whatever their element names.
            int loopNb, elemNb;
            string id, type;
            // A local list that collects the modules of the current element only; the field of the
            // same name holds the modules read by ReadCentralModules.
            List<UCS6000Module> listUCS6000Modules = new List<UCS6000Module>();
            List<int> listInputs = new List<int>();
            List<int> listOutputs = new List<int>();
            List<string> listIdInputsEWK = new List<string>();
            List<string> listIdInputsUCS6000 = new List<string>();
            foreach (XmlNode elem in elemList)
            {
                id = elem.FirstChild.InnerText;
                type = elem.FirstChild.NextSibling.InnerText;
                loopNb = int.Parse(elem.FirstChild.NextSibling.NextSibling.InnerText);
                elemNb = int.Parse(elem.FirstChild.NextSibling.NextSibling.NextSibling.InnerText);

                // Fills the lists according to the type code; for codes not handled there the
                // lists stay empty and the element still gets a ConfigElement.
                ReadInputsOutputsModulesLinear(elem, type, ref listInputs, ref listOutputs, ref listUCS6000Modules, ref listIdInputsEWK, ref listIdInputsUCS6000);

                // The field is always set by the caller before this method runs; when it is null
                // no element is recorded and the loop only parses.
                if (configPolonElements != null)
                {
                    configPolonElements.Add(new ConfigElement(id, type, loopNb, elemNb, listInputs, listOutputs, listUCS6000Modules, listIdInputsEWK, listIdInputsUCS6000));

                }

                // The same list objects are used for every element and are cleared after each one,
                // so the next element starts with empty lists.
                if (listInputs != null && listInputs.Count > 0)
                    listInputs.Clear();
                if (listOutputs != null && listOutputs.Count > 0)
                    listOutputs.Clear();
                if (listUCS6000Modules != null && listUCS6000Modules.Count > 0)
                    listUCS6000Modules.Clear();
                if (listIdInputsEWK != null && listIdInputsEWK.Count > 0)
                    listIdInputsEWK.Clear();
                if (listIdInputsUCS6000 != null && listIdInputsUCS6000.Count > 0)
                    listIdInputsUCS6000.Clear();
                // Checked after each element, so a stop leaves configPolonElements partly filled
                // and the caller returns without building zones.
                if (ExitReadingFromXML())
                { return false; }
            }

            return true;
        }

        /// <summary>
        /// Methode pour lire les modules de la configuration
        /// </summary>
        /// <param name="moduleIdList"></param>
        /// <param name="listModules"></param>
        private void ReadCentralModules(XmlNodeList moduleIdList, ref List<UCS6000Module> listModules)
        {
            // Each module is read for its outputs and, when its second child is a zone, one input;
            // modules with neither are not kept.
            string id, sName, sYpe;
            int nb;
            List<UCS6000Output> listOutputs = new List<UCS6000Output>();
            List<UCS6000Input> listInputs = new List<UCS6000Input>();

            foreach (XmlNode module in moduleIdList)
            {
                id = module[ID].InnerText;

                // The two lists are cleared at the start of every module, and sName and sYpe are
                // reset so the test at the end only sees values found for this module.
                listOutputs.Clear();
                listInputs.Clear();
                sName = "";
                sYpe = "";

                // Outputs are looked for first as the module's third child and, when that is
                // absent, empty or not named outputs, as its second child.
                if (module.FirstChild.NextSibling.NextSibling != null && module.FirstChild.NextSibling.NextSibling.HasChildNodes &&
                    module.FirstChild.NextSibling.NextSibling.Name == OUTPUTS)
                {
                    for (int i = 0; i < module.FirstChild.NextSibling.NextSibling.ChildNodes.Count; i++)
                    {
                        string text = module.FirstChild.NextSibling.NextSibling.ChildNodes[i].InnerText;
                        // Each output text is one digit for the number followed by an 8-character
                        // id; "312345678" gives number 3 and id "12345678". A text shorter than 9
                        // characters makes Substring throw.
                        nb = int.Parse(text.Substring(0, 1));
                        sName = text.Substring(1, 8);
                        listOutputs.Add(new UCS6000Output(sName, nb));
                    }
                }
                else
                {
                    if (module.FirstChild.NextSibling.HasChildNodes &&
                        module.FirstChild.NextSibling.Name == OUTPUTS)
                    {
                        for (int i = 0; i < module.FirstChild.NextSibling.ChildNodes.Count; i++)
                        {
                            string text = module.FirstChild.NextSibling.ChildNodes[i].InnerText;
                            nb = int.Parse(text.Substring(0, 1));
                            sName = text.Substring(1, 8);
                            listOutputs.Add(new UCS6000Output(sName, nb));
                        }
                    }
                }

                // A module whose second child is a zone gets one input numbered 1 whose id is the
                // module's own id.
                if (module.FirstChild.NextSibling.Name == "zone")
                {
                    sYpe = id;
                    listInputs.Add(new UCS6000Input(sYpe, 1));
                }

                // sName is filled only by an output and sYpe only by the zone case, so a module is
                // added only when at least one of the two was found.
                if (sName != "" || sYpe != "")
                {
                    listModules.Add(new UCS6000Module(id, "", "", "", listInputs, listOutputs));
                }
            }
        }

        /// <summary>
        /// Methode pour lire les inputs et outputs par zone
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="type"></param>
        /// <param name="listInputs"></param>
        /// <param name="listOutputs"></param>
        /// <param name="listModules"></param>
        /// <param name="listIdInputsEWK"></param>
        /// <param name="listIdInputsUCS6000"></param>
        private void ReadInputsOutputsModulesLinear(XmlNode elem, string type, ref List<int> listInputs,
                    ref List<int> listOutputs, ref List<UCS6000Module> listModules, ref List<string> listIdInputsEWK, ref List<string> listIdInputsUCS6000)
        {
            // For most type codes each input or output child contributes only its first character
            // as a number, so numbers range from 0 to 9; "2..." gives 2, and a non-digit first
            // character throws FormatException.
            int nb;
            string loopNb;
            string text, type1;
            string id;
            string name1, type2, idForUCS6000_1;
            UCS6000Module um;
            switch (type)
            {
                // This type takes both inputs and outputs; the other handled codes below read only
                // outputs, only inputs, or only modules.
                case "64": // EKS
                    if (elem[INPUTS] != null && elem[INPUTS].HasChildNodes)
                    {
                        for (int i = 0; i < elem[INPUTS].ChildNodes.Count; i++)
                        {
                            text = elem[INPUTS].ChildNodes[i].InnerText.Substring(0, 1);
                            nb = int.Parse(text);
                            listInputs.Add(nb);
                        }
                    }
                    if (elem[OUTPUTS] != null && elem[OUTPUTS].HasChildNodes)
                    {
                        for (int i = 0; i < elem[OUTPUTS].ChildNodes.Count; i++)
                        {
                            text = elem[OUTPUTS].ChildNodes[i].InnerText.Substring(0, 1);
                            nb = int.Parse(text);
                            listOutputs.Add(nb);
                        }
                    }
                    break;
                case "65": // EWS
                    if (elem[OUTPUTS] != null && elem[OUTPUTS].HasChildNodes)
                    {
                        for (int i = 0; i < elem[OUTPUTS].ChildNodes.Count; i++)
                        {
                            text = elem[OUTPUTS].ChildNodes[i].InnerText.Substring(0, 1);
                            nb = int.Parse(text);
                            listOutputs.Add(nb);
                        }
                    }
                    break;
                // The text after the first character is kept as the input's id, in step with the
                // numbers, so index i of listIdInputsEWK and of listInputs describe the same
                // input; "412345678" adds id "12345678" and number 4.
                case "66": // EWK
                    if (elem[INPUTS] != null && elem[INPUTS].HasChildNodes)
                    {
                        for (int i = 0; i < elem[INPUTS].ChildNodes.Count; i++)
                        {
                            type1 = elem[INPUTS].ChildNodes[i].InnerText;
                            listIdInputsEWK.Add(type1.Substring(1, type1.Length - 1));
                            nb = int.Parse(type1.Substring(0, 1));
                            listInputs.Add(nb);
                        }
                    }
                    break;
                case "96": // UCS4000
                    if (elem[OUTPUTS] != null && elem[OUTPUTS].HasChildNodes)
                    {
                        for (int i = 0; i < elem[OUTPUTS].ChildNodes.Count; i++)
                        {
                            text = elem[OUTPUTS].ChildNodes[i].InnerText.Substring(0, 1);
                            nb = int.Parse(text);
                            listOutputs.Add(nb);
                        }
                    }
                    break;
                case "97": // UCS6000                    
                    if (elem[MODULES] != null && elem[MODULES].HasChildNodes)
                    {
                        for (int i = 0; i < elem[MODULES].ChildNodes.Count; i++)
                        {
                            text = elem[MODULES].ChildNodes[i].InnerText;

                            // The module id is the text's last 8 characters; this runs before the
                            // length test, so a text shorter than 8 characters throws.
                            idForUCS6000_1 = text.Substring(text.Length - 8, 8);
                            // Only 11- or 12-character texts are used: three characters for a
                            // code, one for the loop, and the id at the end; "113212345678" gives
                            // code "113", loop "2", id "12345678", so name "MGL2" and type "MGL".
                            if (text.Length == 12 || text.Length == 11)
                            {
                                loopNb = text.Substring(3, 1);
                                id = text.Substring(0, 3);
                                // Only codes "112" and "113" add the module id to
                                // listIdInputsUCS6000, which later maps to zone numbers; code
                                // "114" with loop "5" and every other code become MPD or MPW
                                // entries without that id.
                                if (id == "112")
                                {
                                    name1 = "MGS";
                                    type2 = "MGS";
                                    listIdInputsUCS6000.Add(idForUCS6000_1);
                                }
                                else if (id == "113")
                                {
                                    name1 = "MGL" + loopNb;
                                    type2 = "MGL";
                                    listIdInputsUCS6000.Add(idForUCS6000_1);
                                }
                                else if (id == "114" && loopNb == "5")
                                {
                                    name1 = "MPD";
                                    type2 = "MPD";
                                }
                                else
                                {
                                    name1 = "MPW" + loopNb;
                                    type2 = "MPW";
                                }
                                // The module is kept only when ReadCentralModules found a module
                                // with this id; it is rebuilt with the name, type and loop found
                                // here and the inputs and outputs found there.
                                um = GetUCS6000ModuleXMLById(idForUCS6000_1);
                                if (um != null)
                                {
                                    listModules.Add(new UCS6000Module(idForUCS6000_1, type2, name1, loopNb, um.ListUCS6000Inputs, um.ListUCS6000Outputs));
                                }
                            }
                        }
                    }
                    break;
                case "80": // SAL4001
                case "81": // SAW6001
                case "82": // SAW6006
                case "83": // SAB6001
                case "84": // SAB6006
                case "85": // SAW3001
                case "86": // SAW3006
                case "87": // SAB3001
                case "88": // SAB3006
                    // All nine codes of this group read outputs only, each as a one-digit number.
                    if (elem[OUTPUTS] != null && elem[OUTPUTS].HasChildNodes)
                    {
                        for (int i = 0; i < elem[OUTPUTS].ChildNodes.Count; i++)
                        {
                            text = elem[OUTPUTS].ChildNodes[i].InnerText.Substring(0, 1);
                            nb = int.Parse(text);
                            listOutputs.Add(nb);
                        }
                    }
                    break;
                case "103": //PZB6000
                    if (elem[INPUTS] != null && elem[INPUTS].HasChildNodes)
                    {
                        for (int i = 0; i < elem[INPUTS].ChildNodes.Count; i++)
                        {
                            text = elem[INPUTS].ChildNodes[i].InnerText.Substring(0, 1);
                            nb = int.Parse(text);
                            listInputs.Add(nb);
                        }
                    }
                    if (elem[OUTPUTS] != null && elem[OUTPUTS].HasChildNodes)
                    {
                        for (int i = 0; i < elem[OUTPUTS].ChildNodes.Count; i++)
                        {
                            text = elem[OUTPUTS].ChildNodes[i].InnerText.Substring(0, 1);
                            nb = int.Parse(text);
                            listOutputs.Add(nb);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Methode de reconnaissance et de creation de la zone
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="nb"></param>
        /// <param name="name"></param>
        /// <param name="zoneId"></param>
        private void AddPolonZone(long parentId, int nb, string name, ref long zoneId)
        {
            // The zone hangs under the central, and its Id is handed back through zoneId so the
            // zone's elements can be parented to it.
            PolonZone pZone = new PolonZone(name, nb, parentId);
            newPolonAppObjects.Add(pZone);
            zoneId = pZone.Id;
        }

        /// <summary>
        /// Methode de reconnaissance des elements dans la zone
        /// </summary>
        /// <param name="zone"></param>
        /// <param name="sName"></param>
        /// <param name="zoneId"></param>
        /// <param name="zoneNb"></param>
        private void AddElementsFromZone(XmlNode zone, string sName, long zoneId, int zoneNb)
        {
            // The zone's third child holds the element count and its fourth child the element ids;
            // InnerText of that fourth child joins the text of all its descendants.
            string id = zone.FirstChild.NextSibling.NextSibling.NextSibling.InnerText;
            int lenght = int.Parse(zone.FirstChild.NextSibling.NextSibling.InnerText);
            // The inputs listed for the zone come from the fourth child's last child and the
            // module ids from its second child.
            string idInputs = zone.FirstChild.NextSibling.NextSibling.NextSibling.LastChild.InnerText;
            string idModules = zone.FirstChild.NextSibling.NextSibling.NextSibling.FirstChild.NextSibling.InnerText;
            // With several elements the text is cut into 8-character ids at offsets i * length /
            // count; for 3 elements and 24 characters these are 0, 8 and 16.
            if (lenght > 1)
            {
                for (int i = 0; i < lenght; i++)
                {
                    ConfigElement elem;
                    // An id with no recorded element, or one already removed by an earlier zone,
                    // gives null and is skipped.
                    elem = GetConfigElementXMLById(id.Substring(i * id.Length / lenght, 8));
                    if (elem != null)
                    {
                        AddElement(elem.Type, zoneId, elem.LoopNb, elem.ElemNb, sName, elem.ListInputs, elem.ListOutputs, elem.ListModules);
                        DisplayStatus(sName, elem.LoopNb, elem.ElemNb, 3);
                        // Removed so that the loop in ReadPolon4000Configuration_FromXML does not
                        // add the element a second time under the central.
                        configPolonElements.Remove(elem);
                    }
                }

            }
            else
            {
                ConfigElement elem;
                // With a count of 0 or 1 the whole text is used as a single id.
                elem = GetConfigElementXMLById(id);
                if (elem != null)
                {
                    AddElement(elem.Type, zoneId, elem.LoopNb, elem.ElemNb, sName, elem.ListInputs, elem.ListOutputs, elem.ListModules);
                    DisplayStatus(sName, elem.LoopNb, elem.ElemNb, 3);
                    configPolonElements.Remove(elem);
                }
            }
            // The input ids are cut into 8-character pieces, each recorded with this zone's
            // number; 16 characters give two entries. A length that is not a multiple of 8 makes
            // the last Substring throw.
            if (idInputs != "")
            {
                for (int i = 0; i < idInputs.Length; i += 8)
                {
                    inputsInZones.Add(new InputInZone(idInputs.Substring(i, 8), zoneNb));
                }
            }

            if (idModules != "")
            {
                for (int i = 0; i < idModules.Length; i += 8)
                {
                    // Recorded like the inputs, so CheckIfModulesInZone can later find the zone
                    // number of each module id.
                    modulesInZones.Add(new ModuleInZone(idModules.Substring(i, 8), zoneNb));
                }
            }
        }

        /// <summary>
        /// Methode de reconnaissance pour les inputs EWK
        /// </summary>
        /// <param name="listInput"></param>
        /// <param name="listIdInputs"></param>
        /// <param name="inputsInZone"></param>
        private void CheckIfInputsInZone(List<int> listInput, List<string> listIdInputs, ref List<int> inputsInZone)
        {
            // Produces one entry per id, in the same order: the number of the first zone that
            // lists the id, or -1 when no zone does. For ids listed in zones 2 and 7 plus one
            // unlisted id, the result is [2, 7, -1].
            for (int i = 0; i < listIdInputs.Count; i++)
            {
                InputInZone inputInZone = inputsInZones.Cast<InputInZone>().Where(iiz => iiz.Id == listIdInputs[i]).FirstOrDefault();
                if (inputInZone == null)
                {
                    inputsInZone.Add(-1);
                }
                else
                {
                    inputsInZone.Add(inputInZone.ZoneNb);
                }
            }
        }

        /// <summary>
        /// Methode de reconnaissance et de creation de l'element
        /// </summary>
        /// <param name="type"></param>
        /// <param name="parentId"></param>
        /// <param name="loopNb"></param>
        /// <param name="nb"></param>
        /// <param name="name"></param>
        /// <param name="inputList"></param>
        /// <param name="outputList"></param>
        /// <param name="moduleList"></param>
        private void AddElement(string type, long parentId, int loopNb, int nb, string name,
                List<int> inputList, List<int> outputList, List<UCS6000Module> moduleList)
        {
            // Maps the type code to the object to create; a code not listed here creates nothing
            // and gives no error. Detector names are the zone name, a space and "loop/number", so
            // zone "Hall", loop 2, number 14 gives "Hall 2/14", and an element outside a zone gets
            // " 2/14".
            switch (type)
            {
                case "1":
                    AddPolonFireDetector(parentId, loopNb, nb, name + " " + loopNb + "/" + nb);
                    break;
                case "2":
                    AddPolonFireDetector(parentId, loopNb, nb, name + " " + loopNb + "/" + nb);
                    break;
                case "3":
                    AddPolonFireDetector(parentId, loopNb, nb, name + " " + loopNb + "/" + nb);
                    break;
                case "4":
                    AddPolonFireDetector(parentId, loopNb, nb, name + " " + loopNb + "/" + nb);
                    break;
                case "5":
                    // Codes "5" and "16" create their own types although they sit among the
                    // detector codes; "48" and "54" create ROP objects.
                    AddPolonADC4001(parentId, loopNb, nb, name + " " + loopNb + "/" + nb);
                    break;
                case "6":
                    AddPolonFireDetector(parentId, loopNb, nb, name + " " + loopNb + "/" + nb);
                    break;
                case "7":
                    AddPolonFireDetector(parentId, loopNb, nb, name + " " + loopNb + "/" + nb);
                    break;
                case "8":
                    AddPolonFireDetector(parentId, loopNb, nb, name + " " + loopNb + "/" + nb);
                    break;
                case "9":
                    AddPolonFireDetector(parentId, loopNb, nb, name + " " + loopNb + "/" + nb);
                    break;
                case "12":
                    AddPolonFireDetector(parentId, loopNb, nb, name + " " + loopNb + "/" + nb);
                    break;
                case "16":
                    AddPolonACR4001(parentId, loopNb, nb, name + " " + loopNb + "/" + nb);
                    break;
                case "17":
                    AddPolonFireDetector(parentId, loopNb, nb, name + " " + loopNb + "/" + nb);
                    break;
                case "18":
                    AddPolonFireDetector(parentId, loopNb, nb, name + " " + loopNb + "/" + nb);
                    break;
                case "19":
                    AddPolonFireDetector(parentId, loopNb, nb, name + " " + loopNb + "/" + nb);
                    break;
                case "20":
                    AddPolonFireDetector(parentId, loopNb, nb, name + " " + loopNb + "/" + nb);
                    break;
                case "22":
                    AddPolonFireDetector(parentId, loopNb, nb, name + " " + loopNb + "/" + nb);
                    break;
                case "24":
                    AddPolonFireDetector(parentId, loopNb, nb, name + " " + loopNb + "/" + nb);
                    break;
                case "33":
                    AddPolonFireDetector(parentId, loopNb, nb, name + " " + loopNb + "/" + nb);
                    break;
                case "34":
                    AddPolonFireDetector(parentId, loopNb, nb, name + " " + loopNb + "/" + nb);
                    break;
                case "35":
                    AddPolonFireDetector(parentId, loopNb, nb, name + " " + loopNb + "/" + nb);
                    break;
                case "36":
                    AddPolonFireDetector(parentId, loopNb, nb, name + " " + loopNb + "/" + nb);
                    break;
                case "37":
                    AddPolonFireDetector(parentId, loopNb, nb, name + " " + loopNb + "/" + nb);
                    break;
                case "38":
                    AddPolonFireDetector(parentId, loopNb, nb, name + " " + loopNb + "/" + nb);
                    break;
                case "39":
                    AddPolonFireDetector(parentId, loopNb, nb, name + " " + loopNb + "/" + nb);
                    break;
                case "44":
                    AddPolonFireDetector(parentId, loopNb, nb, name + " " + loopNb + "/" + nb);
                    break;
                case "48":
                    AddROP(parentId, loopNb, nb, name + " " + loopNb + "/" + nb);
                    break;
                case "54":
                    AddROP(parentId, loopNb, nb, name + " " + loopNb + "/" + nb);
                    break;
                case "64":
                    // From here on the name starts with a text from Translation.dictionary instead
                    // of the zone name, so these elements are named the same inside and outside a
                    // zone.
                    AddEKS(parentId, loopNb, nb, Translation.dictionary.Instance["EKS4001"] + " " + loopNb + "/" + nb, inputList, outputList);
                    break;
                case "65":
                    AddEWS(parentId, loopNb, nb, Translation.dictionary.Instance["EWS4001"] + " " + loopNb + "/" + nb, outputList);
                    break;
                case "66":
                    // For elements under the central this outputList is the zone-number list built
                    // by CheckIfInputsInZone; inside a zone it is the element's own output list.
                    AddEWK(parentId, loopNb, nb, Translation.dictionary.Instance["EWK4001"] + " " + loopNb + "/" + nb, inputList, outputList);
                    break;
                case "80":
                    AddSAL(parentId, loopNb, nb, Translation.dictionary.Instance["SAL4001"] + " " + loopNb + "/" + nb, outputList);
                    break;
                case "81":
                    AddSAW6001(parentId, loopNb, nb, Translation.dictionary.Instance["SAW-6001"] + " " + loopNb + "/" + nb, outputList);
                    break;
                case "82":
                    AddSAW6006(parentId, loopNb, nb, Translation.dictionary.Instance["SAW-6006"] + " " + loopNb + "/" + nb, outputList);
                    break;
                case "83":
                    AddSAB6001(parentId, loopNb, nb, Translation.dictionary.Instance["SAB-6001"] + " " + loopNb + "/" + nb, outputList);
                    break;
                case "84":
                    AddSAB6006(parentId, loopNb, nb, Translation.dictionary.Instance["SAB-6006"] + " " + loopNb + "/" + nb, outputList);
                    break;
                case "85":
                    AddSAW3001(parentId, loopNb, nb, Translation.dictionary.Instance["SAW-3001"] + " " + loopNb + "/" + nb, outputList);
                    break;
                case "86":
                    AddSAW3006(parentId, loopNb, nb, Translation.dictionary.Instance["SAW-3006"] + " " + loopNb + "/" + nb, outputList);
                    break;
                case "87":
                    AddSAB3001(parentId, loopNb, nb, Translation.dictionary.Instance["SAB-3001"] + " " + loopNb + "/" + nb, outputList);
                    break;
                case "88":
                    AddSAB3006(parentId, loopNb, nb, Translation.dictionary.Instance["SAB-3006"] + " " + loopNb + "/" + nb, outputList);
                    break;
                case "96":
                    AddUCS4000(parentId, loopNb, nb, Translation.dictionary.Instance["UCS4000"] + " " + loopNb + "/" + nb, outputList);
                    break;
                case "97":
                    // moduleList holds the modules read for the element, and outputList reaches
                    // AddUCS6000 as its zone-number list.
                    AddUCS6000(parentId, loopNb, nb, Translation.dictionary.Instance["UCS6000"] + " " + loopNb + "/" + nb, moduleList, outputList);
                    break;
                case "103":
                    AddPZB6000(parentId, loopNb, nb, Translation.dictionary.Instance["PZB-6000"] + " " + loopNb + "/" + nb, inputList, outputList);
                    break;
            }
        }

        /// <summary>
        /// Methode de reconnaissance pour les modules UCS6000
        /// </summary>
        /// <param name="listInput"></param>
        /// <param name="listIdInputs"></param>
        /// <param name="modulesInZone"></param>
        private void CheckIfModulesInZone(List<int> listInput, List<string> listIdInputs, ref List<int> modulesInZone)
        {
            // Same lookup as CheckIfInputsInZone but against modulesInZones: one entry per module
            // id, in order, with the zone number or -1.
            for (int i = 0; i < listIdInputs.Count; i++)
            {
                ModuleInZone moduleInZone = modulesInZones.Cast<ModuleInZone>().Where(miz => miz.Id == listIdInputs[i]).FirstOrDefault();
                if (moduleInZone == null)
                {
                    modulesInZone.Add(-1);
                }
                else
                {
                    modulesInZone.Add(moduleInZone.ZoneNb);
                }
            }
        }

        /// <summary>
        /// Methode de reconnaissance des inputs
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="centralInputList"></param>
        private void AddCentralInputs(long parentId, XmlNodeList centralInputList)
        {
            // Inputs without an nr child are skipped; the number is both the object's loop number
            // and the suffix of its translated name, so nr 4 gives "Input 4" in the translated
            // form.
            foreach (XmlNode centralInput in centralInputList)
            {
                if (centralInput[NR] != null)
                {
                    int nb = int.Parse(centralInput[NR].InnerText);

                    this.AddCentralInput(parentId, nb, Translation.dictionary.Instance["Input"] + " " + nb);

                    DisplayStatus("", nb, 0, 1);                    
                }
            }
        }

        /// <summary>
        /// Methode de reconnaissance du type des outputs 
        /// </summary>
        /// <param name="centralOutputTypeList"></param>
        private void ReadCentralOutputsType(XmlNodeList centralOutputTypeList)
        {
            // Only outputs that carry a hardware_type child are recorded; their id child is read
            // without a null check, so an output with a type but no id throws.
            string id, type;
            foreach (XmlNode centralOutput in centralOutputTypeList)
            {
                if (centralOutput[HARDWARE_TYPE] != null)
                {
                    id = centralOutput[ID].InnerText;
                    type = centralOutput[HARDWARE_TYPE].InnerText;

                    if (centralOutputsType != null)
                    {
                        centralOutputsType.Add(new CentralOutputType(id, type));
                    }
                }
            }
        }

        /// <summary>
        /// Methode de reconnaissance des outputs
        /// </summary>
        /// <param name="centralOutputList"></param>
        /// <param name="parentId"></param>
        private void AddCentralOutputs(XmlNodeList centralOutputList, long parentId)
        {
            // Outputs whose id matches an output already kept for one of the modules read by
            // ReadCentralModules are skipped here.
            int nb;
            string id;
            foreach (XmlNode centralOutput in centralOutputList)
            {
                if (centralOutput[NR] != null)
                {
                    nb = int.Parse(centralOutput[NR].InnerText);
                    id = centralOutput[ID].InnerText;

                    if (GetUCS6000OutputXMLById(id) == null)
                    {
                        // An output whose id has no recorded hardware type creates nothing, yet
                        // its progress line is still shown.
                        CentralOutputType cot = this.GetCentralOutputXMLById(id);

                        if (cot != null)
                        {
                            this.AddCentralOutput(parentId, nb, cot.Type);
                        }

                        DisplayStatus("", nb, 0, 2);
                    }
                }
            }
        }

        /// <summary>
        /// Methode de suprimare de l'ancienne configuration
        /// </summary>
        /// <param name="listAppObjects"></param>
        private void RemoveOldConfiguration(ref List<AppObject> listAppObjects)
        {
            // Works on the copy from ReadPolon4000Configuration_FromXML and removes the central's
            // previous subtree at most three levels deep: zones, their elements and the inputs and
            // outputs of linear elements.
            List<AppObject> appOb1 = listAppObjects.Where(appOb => appOb is SystemElem && ((SystemElem)appOb).ParentId == copySelectedObject.Id).ToList();
            if (appOb1.Count() > 0)
            {
                foreach (AppObject ob in appOb1)
                {
                    if (ob is PolonLinearElement)
                    {
                        // The children of a linear element directly under the central are its
                        // inputs and outputs.
                        foreach (AppObject appOb in listAppObjects.Where(appOb => appOb is SystemElem && ((SystemElem)appOb).ParentId == ob.Id).ToList())
                        {
                            listAppObjects.Remove(appOb);
                        }
                    }

                    if (ob is PolonZone)
                    {
                        // Each zone child is removed, and when it is a linear element its own
                        // children go first.
                        foreach (AppObject childZone in listAppObjects.Where(appOb => appOb is SystemElem && ((SystemElem)appOb).ParentId == ob.Id).ToList())
                        {
                            if (childZone is PolonLinearElement)
                            {
                                foreach (AppObject appOb in listAppObjects.Where(appOb => appOb is SystemElem && ((SystemElem)appOb).ParentId == childZone.Id).ToList())
                                {
                                    listAppObjects.Remove(appOb);
                                }
                            }

                            listAppObjects.Remove(childZone);
                        }
                    }
                    // The object itself is removed last, after its descendants were looked up
                    // through its Id.
                    listAppObjects.Remove(ob);
                }
            }
        }

        /// <summary>
        /// Methode de prise d'un element de configuration
        /// </summary>
        /// <param name="sId"></param>
        /// <returns></returns>
        private ConfigElement GetConfigElementXMLById(string sId)
        {
            // Returns the first recorded element with this id, or null; the list shrinks as
            // BuildZones removes placed elements.
            return (from c in configPolonElements where c.Id == sId select c).FirstOrDefault();
        }

        /// <summary>
        /// Methode de prise d'une sortie
        /// </summary>
        /// <param name="sId"></param>
        /// <returns></returns>
        private CentralOutputType GetCentralOutputXMLById(string sId)
        { 
            // First recorded hardware type for this output id, or null when the id had no
            // hardware_type.
            return (from c in centralOutputsType where c.Id == sId select c).FirstOrDefault();
        }

        /// <summary>
        /// Methode de prise d'un module
        /// </summary>
        /// <param name="sId"></param>
        /// <returns></returns>
        private UCS6000Module GetUCS6000ModuleXMLById(string sId)
        {
            // Searches the modules read by ReadCentralModules; returns null when no module has
            // this id.
            return (from um in listUCS6000Modules where um.Id == sId select um).FirstOrDefault();
        }

        /// <summary>
        /// Methode de prise d'une sortie
        /// </summary>
        /// <param name="sId"></param>
        /// <returns></returns>
        private UCS6000Output GetUCS6000OutputXMLById(string sId)
        {
            // Scans every output of every module read by ReadCentralModules and returns the first
            // with this id, or null.
            foreach (UCS6000Module module in listUCS6000Modules)
            {
                for (int i = 0; i < module.ListUCS6000Outputs.Count; i++)
                {
                    if (module.ListUCS6000Outputs[i].Id == sId)
                    {
                        return module.ListUCS6000Outputs[i];
                    }
                }
            }

            return null;
        }

        #region Add

        /// <summary>
        /// Methode de creation d'un objet input central
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="loopNb"></param>
        /// <param name="name"></param>
        private void AddCentralInput(long parentId, int loopNb, string name)
        {
            // Central inputs are created with number 0; the input number is carried in the loop
            // number argument.
            newPolonAppObjects.Add(new PolonInputControl(name, 0, parentId, loopNb, PolonIOType.Control));
        }

        /// <summary>
        /// Methode de creation d'un objet output central
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="loopNb"></param>
        /// <param name="sType"></param>
        private void AddCentralOutput(long parentId, int loopNb, string sType)
        {
            // Hardware type "1" gives a relay output and "2" a potential output; any other type
            // string creates nothing.
            if (sType == "1")
            {
                newPolonAppObjects.Add(new PolonCentralOutputRelay(Translation.dictionary.Instance["RelayOutput"] + " " + loopNb, 0, parentId, loopNb, PolonIOType.RelayOutput));
            }
            else
            {
                if (sType == "2")
                {
                    newPolonAppObjects.Add(new PolonCentralOutputPotential(Translation.dictionary.Instance["PotentialOutput"] + " " + loopNb, 0, parentId, loopNb, PolonIOType.PotentialOutput));
                }
            }
        }
        
        /// <summary>
        /// Methode de creation d'un PolonFireDetector
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="loopNb"></param>
        /// <param name="nb"></param>
        /// <param name="name"></param>
        private void AddPolonFireDetector(long parentId, int loopNb, int nb, string name)
        {
            // Created directly under the given parent, which is a zone's Id or the central's Id.
            PolonFireDetector pFDetector = new PolonFireDetector(name, nb, parentId, loopNb);
            newPolonAppObjects.Add(pFDetector);
        }

        /// <summary>
        /// Methode de creation d'un PolonACR4001
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="loopNb"></param>
        /// <param name="nb"></param>
        /// <param name="name"></param>
        private void AddPolonACR4001(long parentId, int loopNb, int nb, string name)
        {
            PolonACR4001 pACR = new PolonACR4001(name, nb, parentId, loopNb);
            newPolonAppObjects.Add(pACR);
        }

        /// <summary>
        /// Methode de creation d'un PolonADC4001
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="loopNb"></param>
        /// <param name="nb"></param>
        /// <param name="name"></param>
        private void AddPolonADC4001(long parentId, int loopNb, int nb, string name)
        {
            PolonADC4001 adc = new PolonADC4001(parentId, name, nb, loopNb);
            newPolonAppObjects.Add(adc);
        }

        /// <summary>
        /// Methode de creation de PolonROP
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="loopNb"></param>
        /// <param name="nb"></param>
        /// <param name="name"></param>
        private void AddROP(long parentId, int loopNb, int nb, string name)
        {
            PolonROP rop = new PolonROP(name, nb, parentId, loopNb);
            newPolonAppObjects.Add(rop);
        }

        /// <summary>
        /// Methode de creation d'un PolonUCS4000
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="loopNb"></param>
        /// <param name="nb"></param>
        /// <param name="name"></param>
        /// <param name="outputList"></param>
        private void AddUCS4000(long parentId, int loopNb, int nb, string name, List<int> outputList)
        {
            // The element is added before the input and output objects returned by its GenerateIO,
            // with null passed for inputs.
            PolonUCS4000 ucs4000 = new PolonUCS4000(name, nb, parentId, loopNb);
            newPolonAppObjects.Add(ucs4000);
            newPolonAppObjects.AddRange(ucs4000.GenerateIO(ucs4000, null, outputList));
        }

        /// <summary>
        /// Methode de creation d'un PolonUCS6000
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="loopNb"></param>
        /// <param name="nb"></param>
        /// <param name="name"></param>
        /// <param name="modulesList"></param>
        /// <param name="zonesList"></param>
        private void AddUCS6000(long parentId, int loopNb, int nb, string name, List<UCS6000Module> modulesList, List<int> zonesList)
        {
            PolonUCS6000 ucs6000 = new PolonUCS6000(name, nb, parentId, loopNb);
            newPolonAppObjects.Add(ucs6000);
            // The numbers in zonesList are first turned into zone objects by SelectZones, and both
            // the objects and the numbers are handed to GenerateIOWithZones.
            newPolonAppObjects.AddRange(ucs6000.GenerateIOWithZones(SelectZones(zonesList), ucs6000, modulesList, zonesList));
        }

        /// <summary>
        /// Methode de creation d'un PolonEWS4001
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="loopNb"></param>
        /// <param name="nb"></param>
        /// <param name="name"></param>
        /// <param name="outputList"></param>
        private void AddEWS(long parentId, int loopNb, int nb, string name, List<int> outputList)
        {
            PolonEWS4001 ews = new PolonEWS4001(name, nb, parentId, loopNb);
            newPolonAppObjects.Add(ews);
            // Same pattern as AddUCS4000: the element first, then its outputs, with no input list.
            newPolonAppObjects.AddRange(ews.GenerateIO(ews, null, outputList));
        }

        /// <summary>
        /// Methode de creation d'Polon EWK4001
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="loopNb"></param>
        /// <param name="nb"></param>
        /// <param name="name"></param>
        /// <param name="inputList"></param>
        /// <param name="outputList"></param>
        private void AddEWK(long parentId, int loopNb, int nb, string name, List<int> inputList, List<int> outputList)
        {
            PolonEWK4001 ewk = new PolonEWK4001(name, nb, parentId, loopNb);
            newPolonAppObjects.Add(ewk);
            // outputList holds zone numbers here, and SelectZones turns them into zone objects for
            // GenerateIOWithZones.
            newPolonAppObjects.AddRange(ewk.GenerateIOWithZones(SelectZones(outputList), ewk, inputList, outputList));
        }

        /// <summary>
        /// Methode de SELECTION des zones existantes
        /// </summary>
        /// <param name="outputList"></param>
        /// <returns></returns>
        private List<AppObject> SelectZones(List<int> outputList)
        {
            // For each number, the first PolonZone created so far with that Nb; numbers with no
            // zone, including -1, add nothing, so the result can hold fewer entries than
            // outputList.
            List<AppObject> zoneOutputs = new List<AppObject>();
            for (int i = 0; i < outputList.Count; i++)
            {
                AppObject appOb = newPolonAppObjects.Cast<AppObject>().Where(ao => ao is PolonZone && (ao as PolonZone).Nb == outputList[i]).FirstOrDefault();
                if (appOb != null)
                {
                    zoneOutputs.Add(appOb);
                }
            }
            return zoneOutputs;
        }

        /// <summary>
        /// Methode de creation d'Polon EKS4001
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="loopNb"></param>
        /// <param name="nb"></param>
        /// <param name="name"></param>
        /// <param name="inputList"></param>
        /// <param name="outputList"></param>
        private void AddEKS(long parentId, int loopNb, int nb, string name, List<int> inputList, List<int> outputList)
        {
            PolonEKS4001 eks = new PolonEKS4001(name, nb, parentId, loopNb);
            newPolonAppObjects.Add(eks);
            // Both inputs and outputs of the element are passed to GenerateIO.
            newPolonAppObjects.AddRange(eks.GenerateIO(eks, inputList, outputList));
        }

        /// <summary>
        /// Methode de creation d'Polon SAL4001
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="loopNb"></param>
        /// <param name="nb"></param>
        /// <param name="name"></param>
        /// <param name="outputList"></param>
        private void AddSAL(long parentId, int loopNb, int nb, string name, List<int> outputList)
        {
            PolonSAL4001 sal = new PolonSAL4001(name, nb, parentId, loopNb);
            newPolonAppObjects.Add(sal);
            // An empty input list is passed for this type and for the other types in this group;
            // only the outputs come from the file.
            newPolonAppObjects.AddRange(sal.GenerateIO(sal, new List<int>(), outputList));
        }

        /// <summary>
        /// Methode de creation d'Polon SAW6006
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="loopNb"></param>
        /// <param name="nb"></param>
        /// <param name="name"></param>
        /// <param name="outputList"></param>
        private void AddSAW6006(long parentId, int loopNb, int nb, string name, List<int> outputList)
        {
            PolonSAW6006_4000 saw6006 = new PolonSAW6006_4000(name, nb, parentId, loopNb);
            newPolonAppObjects.Add(saw6006);
            newPolonAppObjects.AddRange(saw6006.GenerateIO(saw6006, new List<int>(), outputList));
        }

        /// <summary>
        /// Methode de creation d'Polon SAW6001
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="loopNb"></param>
        /// <param name="nb"></param>
        /// <param name="name"></param>
        /// <param name="outputList"></param>
        private void AddSAW6001(long parentId, int loopNb, int nb, string name, List<int> outputList)
        {
            PolonSAW6001_4000 saw6001 = new PolonSAW6001_4000(name, nb, parentId, loopNb);
            newPolonAppObjects.Add(saw6001);
            newPolonAppObjects.AddRange(saw6001.GenerateIO(saw6001, new List<int>(), outputList));
        }

        /// <summary>
        /// Methode de creation d'Polon SAB6006
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="loopNb"></param>
        /// <param name="nb"></param>
        /// <param name="name"></param>
        /// <param name="outputList"></param>
        private void AddSAB6006(long parentId, int loopNb, int nb, string name, List<int> outputList)
        {
            PolonSAB6006_4000 sab6006 = new PolonSAB6006_4000(name, nb, parentId, loopNb);
            newPolonAppObjects.Add(sab6006);
            newPolonAppObjects.AddRange(sab6006.GenerateIO(sab6006, new List<int>(), outputList));
        }

        /// <summary>
        /// Methode de creation d'Polon SAB6001
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="loopNb"></param>
        /// <param name="nb"></param>
        /// <param name="name"></param>
        /// <param name="outputList"></param>
        private void AddSAB6001(long parentId, int loopNb, int nb, string name, List<int> outputList)
        {
            PolonSAB6001_4000 sab6001 = new PolonSAB6001_4000(name, nb, parentId, loopNb);
            newPolonAppObjects.Add(sab6001);
            newPolonAppObjects.AddRange(sab6001.GenerateIO(sab6001, new List<int>(), outputList));
        }

        /// <summary>
        /// Methode de creation d'Polon SAB3001
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="loopNb"></param>
        /// <param name="nb"></param>
        /// <param name="name"></param>
        /// <param name="outputList"></param>
        private void AddSAB3001(long parentId, int loopNb, int nb, string name, List<int> outputList)
        {
            PolonSAB3001_4000 sab3001 = new PolonSAB3001_4000(name, nb, parentId, loopNb);
            newPolonAppObjects.Add(sab3001);
            newPolonAppObjects.AddRange(sab3001.GenerateIO(sab3001, new List<int>(), outputList));
        }

        /// <summary>
        /// Methode de creation d'Polon PZB6000
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="loopNb"></param>
        /// <param name="nb"></param>
        /// <param name="name"></param>
        /// <param name="inpList"></param>
        /// <param name="outputList"></param>
        private void AddPZB6000(long parentId, int loopNb, int nb, string name, List<int> inpList, List<int> outputList)
        {
            PolonPZB6000_4000 pzb6000 = new PolonPZB6000_4000(name, nb, parentId, loopNb);
            newPolonAppObjects.Add(pzb6000);
            // Receives both lists read for its type code.
            newPolonAppObjects.AddRange(pzb6000.GenerateIO(pzb6000, inpList, outputList));
        }

        /// <summary>
        /// Methode de creation d'Polon SAB3006
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="loopNb"></param>
        /// <param name="nb"></param>
        /// <param name="name"></param>
        /// <param name="outputList"></param>
        private void AddSAB3006(long parentId, int loopNb, int nb, string name, List<int> outputList)
        {
            PolonSAB3006_4000 sab3006 = new PolonSAB3006_4000(name, nb, parentId, loopNb);
            newPolonAppObjects.Add(sab3006);
            newPolonAppObjects.AddRange(sab3006.GenerateIO(sab3006, new List<int>(), outputList));
        }

        /// <summary>
        /// Methode de creation d'Polon SAW3006
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="loopNb"></param>
        /// <param name="nb"></param>
        /// <param name="name"></param>
        /// <param name="outputList"></param>
        private void AddSAW3006(long parentId, int loopNb, int nb, string name, List<int> outputList)
        {
            PolonSAW3006_4000 saw3006 = new PolonSAW3006_4000(name, nb, parentId, loopNb);
            newPolonAppObjects.Add(saw3006);
            newPolonAppObjects.AddRange(saw3006.GenerateIO(saw3006, new List<int>(), outputList));
        }

        /// <summary>
        /// Methode de creation d'Polon SAW3001
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="loopNb"></param>
        /// <param name="nb"></param>
        /// <param name="name"></param>
        /// <param name="outputList"></param>
        private void AddSAW3001(long parentId, int loopNb, int nb, string name, List<int> outputList)
        {
            PolonSAW3001_4000 saw3001 = new PolonSAW3001_4000(name, nb, parentId, loopNb);
            newPolonAppObjects.Add(saw3001);
            newPolonAppObjects.AddRange(saw3001.GenerateIO(saw3001, new List<int>(), outputList));
        }
        #endregion

        #region InvokeMethods

        /// <summary>
        /// Delegate pour invoke ShowStatusWindow
        /// </summary>
        private delegate void DelShowStatusWindow();
        /// <summary>
        /// Invocation de la methode ShowStatusWindow
        /// </summary>
        private void ShowStatusWindow()
        {
            // Runs on the calling thread, which during an import is the reading thread; the
            // delegate types in this region are declared but these wrappers call ConfigControl
            // directly.
            ConfigControl.ShowStatusWindow();
        }

        /// <summary>
        /// Delegate pour invoke DisplayStatus
        /// </summary>
        /// <param name="sZoneName"></param>
        /// <param name="loop"></param>
        /// <param name="nb"></param>
        /// <param name="type"></param>
        private delegate void DelDisplayStatus(string sZoneName, int loop, int nb, int type);
        /// <summary>
        /// Invocation de la methode DisplayStatus
        /// </summary>
        /// <param name="sZoneName"></param>
        /// <param name="loop"></param>
        /// <param name="nb"></param>
        /// <param name="type"></param>
        private void DisplayStatus(string sZoneName, int loop, int nb, int type)
        {
            // The last argument tells the kind of item: 0 element under the central, 1 central
            // input, 2 central output, 3 element in a zone.
            ConfigControl.DisplayStatus(sZoneName, loop, nb, type);
        }

        /// <summary>
        /// Delegate pour invoke HideStatusWindow
        /// </summary>
        private delegate void DelHideStatusWindow();
        /// <summary>
        /// Invocation de la methode HideStatusWindow
        /// </summary>
        private void HideStatusWindow()
        {
            ConfigControl.HideStatusWindow();
        }

        /// <summary>
        /// Delegate pour invoke DisplayXMLConfiguration
        /// </summary>
        /// <param name="listAppObjects"></param>
        private delegate void DelDisplayXMLConfiguration(List<AppObject> listAppObjects);
        /// <summary>
        /// Invocation de la methode DisplayXMLConfiguration
        /// </summary>
        /// <param name="listAppObjects"></param>
        private void DisplayXMLConfiguration(List<AppObject> listAppObjects)
        {
            // Receives the current list with the central's old subtree replaced by the newly read
            // objects.
            ConfigControl.DisplayXMLConfiguration(listAppObjects);
        }

        /// <summary>
        /// Delegate pour invoke ShowMessageWindow
        /// </summary>
        private delegate void DelShowMessageWindow();
        /// <summary>
        /// Invocation de la methode ShowMessageWindow
        /// </summary>
        private void ShowMessageWindow()
        {
            // Called only from the catch block of the import, with a null argument.
            ConfigControl.ShowMessageWindow(null);
        }

        #endregion

        #region actual Polon configuration

        /// <summary>
        /// Methode de actualizer pour la configuration Polon
        /// </summary>
        /// <param name="oldConfigurationList"></param>
        public void ActualizePolonConfiguration(ref List<AppObject> oldConfigurationList)
        {
            // Passing the field by ref lets the private overload clear newPolonAppObjects once its
            // objects have been reconciled into the caller's list.
            ActualizePolonConfiguration(ref oldConfigurationList, ref newPolonAppObjects);
            WasReadingXML = false;
        }

        /// <summary>
        /// Methode de actualizer pour la configuration Polon
        /// </summary>
        /// <param name="oldConfigurationList"></param>
        /// <param name="newConfigurationList"></param>
        private void ActualizePolonConfiguration(ref List<AppObject> oldConfigurationList, ref List<AppObject> newConfigurationList)
        {
            // Without a selected central nothing is merged, although WasReadingXML is still reset
            // by the caller.
            if (copySelectedObject != null)
            {
                // When the central had no children in the old list, every new object is appended
                // as it is; otherwise each kind is reconciled so matching old objects keep their
                // Ids.
                List<AppObject> oldAppObjects = oldConfigurationList.Where(appOb => appOb is SystemElem && ((SystemElem)appOb).ParentId == copySelectedObject.Id).ToList();
                if (oldAppObjects.Count > 0)
                {

                    // Zones and their elements go first, then linear elements directly under the
                    // central, then central inputs, relay outputs, potential outputs and TSR
                    // objects.
                    ActualizePolonZones(ref oldConfigurationList, ref newConfigurationList);
                    ActualizePolonLinearElements(ref oldConfigurationList, ref newConfigurationList);

                    ActualizePolonControlInput(ref oldConfigurationList, ref newConfigurationList);
                    ActualizePolonRelayOutputs(ref oldConfigurationList, ref newConfigurationList);
                    ActualizePolonPotentialOutputs(ref oldConfigurationList, ref newConfigurationList);
                    ActualizePolonTSR(ref oldConfigurationList, ref newConfigurationList);

                    // Cleared only in this branch; after a plain append the new objects stay in
                    // newPolonAppObjects as well.
                    newConfigurationList.Clear();
                }
                else
                {
                    oldConfigurationList.AddRange(newConfigurationList);
                }
            }
        }

        /// <summary>
        /// Methode de actualizer pour les zones
        /// </summary>
        /// <param name="oldListAppObjects"></param>
        /// <param name="newListAppObjects"></param>
        private void ActualizePolonZones(ref List<AppObject> oldListAppObjects, ref List<AppObject> newListAppObjects)
        {
            // Only zones directly under the selected central are compared.
            List<AppObject> oldZones = oldListAppObjects.Where(appOb => appOb is PolonZone && ((PolonZone)appOb).ParentId == copySelectedObject.Id).ToList();
            List<AppObject> newZones = newListAppObjects.Where(newAppOb => newAppOb is PolonZone && ((PolonZone)newAppOb).ParentId == copySelectedObject.Id).ToList();

            foreach (AppObject oldZone in oldZones)
            {
                // Zones match on Nb. The old zone is kept with its Id, and its elements are
                // reconciled with those of the new zone: same type, loop and number, as for the
                // central's linear elements. An old zone with no match is removed with its
                // elements and their inputs and outputs.
                AppObject newZone = newZones.FirstOrDefault(zone => (zone as PolonZone).Nb == (oldZone as PolonZone).Nb);
                // When no new zone matches, newElements is empty, so every old element of the zone
                // and its children are removed below.
                List<AppObject> oldElements = oldListAppObjects.Where(appOb => appOb is SystemElem && ((SystemElem)appOb).ParentId == oldZone.Id).ToList();
                List<AppObject> newElements = newZone == null ? new List<AppObject>()
                    : newListAppObjects.Where(newAppOb => newAppOb is SystemElem && ((SystemElem)newAppOb).ParentId == newZone.Id).ToList();
                foreach (AppObject oldElement in oldElements)
                {
                    // Tuples compare by value, so loop 2 number 14 matches loop 2 number 14; for
                    // types that are neither linear elements nor detectors both sides are null and
                    // any two objects of that type match.
                    AppObject newElement = newElements.FirstOrDefault(element => element.GetType() == oldElement.GetType()
                                && Equals(LoopAndNumber(element), LoopAndNumber(oldElement)));
                    if (newElement != null)
                    {
                        ActualizePolonLinearInputsOutputs(ref oldListAppObjects, ref newListAppObjects, oldElement, newElement);
                        // Removing the match stops it from pairing with a second old element and
                        // leaves only unmatched new elements for the move below.
                        newElements.Remove(newElement);
                    }
                    else
                    {
                        // The children go first, while oldElement.Id still identifies them.
                        oldListAppObjects.RemoveAll(appOb => appOb is SystemElem && ((SystemElem)appOb).ParentId == oldElement.Id);
                        oldListAppObjects.Remove(oldElement);
                    }
                }

                if (newZone == null)
                {
                    oldListAppObjects.Remove(oldZone);
                    continue;
                }

                // Elements new to the zone move under the kept zone, with their inputs and outputs.
                foreach (AppObject newElement in newElements)
                {
                    ((SystemElem)newElement).ParentId = oldZone.Id;
                    // The element's inputs and outputs keep the new element's Id as parent, which
                    // stays valid because the element object itself moves.
                    oldListAppObjects.Add(newElement);
                    oldListAppObjects.AddRange(newListAppObjects.Where(appOb => appOb is SystemElem && ((SystemElem)appOb).ParentId == newElement.Id));
                }
                // Removed so the loop below adds only zones whose number did not exist before.
                newZones.Remove(newZone);
            }

            // A new zone is added with its elements and their inputs and outputs.
            foreach (AppObject newZone in newZones)
            {
                // Unmatched new zones keep their own Ids, and their elements and those elements'
                // children are appended with them.
                oldListAppObjects.Add(newZone);
                foreach (AppObject newElement in newListAppObjects.Where(appOb => appOb is SystemElem && ((SystemElem)appOb).ParentId == newZone.Id).ToList())
                {
                    oldListAppObjects.Add(newElement);
                    oldListAppObjects.AddRange(newListAppObjects.Where(appOb => appOb is SystemElem && ((SystemElem)appOb).ParentId == newElement.Id));
                }
            }
        }

        /// <summary>
        /// The loop and number that place a detector or a linear element; null for other objects.
        /// </summary>
        private static Tuple<int, int> LoopAndNumber(AppObject element)
        {
            // Linear elements are tested first, so an object of both kinds is keyed by its linear
            // element values.
            if (element is PolonLinearElement linear)
            {
                return Tuple.Create(linear.LoopNb, linear.Nb);
            }
            if (element is FireDetector detector)
            {
                return Tuple.Create(detector.LoopNb, detector.Nb);
            }
            return null;
        }

        /// <summary>
        /// Methode de actualizer pour les elements envenueux de configuration Polon
        /// </summary>
        /// <param name="oldListAppObjects"></param>
        /// <param name="newListAppObjects"></param>
        private void ActualizePolonLinearElements(ref List<AppObject> oldListAppObjects, ref List<AppObject> newListAppObjects)
        {
            // Only linear elements directly under the central; those inside zones were reconciled
            // by ActualizePolonZones.
            List<AppObject> oldLinearsList = oldListAppObjects.Where(appOb => appOb is PolonLinearElement && ((PolonLinearElement)appOb).ParentId == copySelectedObject.Id).ToList();
            List<AppObject> newLinearsList = newListAppObjects.Where(newAppOb => newAppOb is PolonLinearElement && ((PolonLinearElement)newAppOb).ParentId == copySelectedObject.Id).ToList();
            for (int i = 0; i < oldLinearsList.Count; i++)
            {
                // A pair needs the same runtime type, loop number and element number; the old
                // element is kept and only its inputs and outputs are reconciled.
                AppObject newLinear = newListAppObjects.Where(linear => linear is PolonLinearElement && ((PolonLinearElement)linear).ParentId == copySelectedObject.Id
                            && linear.GetType() == oldLinearsList[i].GetType() && (linear as PolonLinearElement).LoopNb == (oldLinearsList[i] as PolonLinearElement).LoopNb
                            && (linear as PolonLinearElement).Nb == (oldLinearsList[i] as PolonLinearElement).Nb).FirstOrDefault();
                if (newLinear != null)
                {
                    ActualizePolonLinearInputsOutputs(ref oldListAppObjects, ref newListAppObjects, oldLinearsList[i], newLinear);
                    newLinearsList.Remove(newLinear);
                }
                else
                {
                    // An old element with no counterpart is removed together with its children,
                    // the children first.
                    foreach (AppObject appOb in oldListAppObjects.Where(appOb => appOb is SystemElem && ((SystemElem)appOb).ParentId == oldLinearsList[i].Id).ToList())
                    {
                        oldListAppObjects.Remove(appOb);
                    }

                    oldListAppObjects.Remove(oldLinearsList[i]);
                }
            }

            // New elements left unmatched are appended with their inputs and outputs, keeping
            // their own Ids.
            for (int i = 0; i < newLinearsList.Count; i++)
            {
                oldListAppObjects.Add(newLinearsList[i]);
                List<AppObject> inputsOutputs = newListAppObjects.Where(appOb => appOb is SystemElem && ((SystemElem)appOb).ParentId == newLinearsList[i].Id).ToList();
                oldListAppObjects.AddRange(inputsOutputs);
            }
            oldLinearsList.Clear();
            newLinearsList.Clear();
        }

        /// <summary>
        /// Methode de actualizer pour input/outputs
        /// </summary>
        /// <param name="oldListAppObjects"></param>
        /// <param name="newListAppObjects"></param>
        /// <param name="oldLinear"></param>
        /// <param name="newLinear"></param>
        private void ActualizePolonLinearInputsOutputs(ref List<AppObject> oldListAppObjects, ref List<AppObject> newListAppObjects, AppObject oldLinear, AppObject newLinear)
        {
            // The children of the old and of the new element are compared, and the old objects are
            // kept wherever a pair exists.
            List<AppObject> oldChildrenLinearList = oldListAppObjects.Where(appOb => appOb is SystemElem && ((SystemElem)appOb).ParentId == ((SystemElem)oldLinear).Id).ToList();
            List<AppObject> newChildrenLinearList = newListAppObjects.Where(newAppOb => newAppOb is SystemElem && ((SystemElem)newAppOb).ParentId == ((SystemElem)newLinear).Id).ToList();

            AppObject elementAlreadyExists = null;
            for (int i = 0; i < oldChildrenLinearList.Count; i++)
            {
                // Inputs pair on InpNb, and every other child is paired as an output on OutNb.
                if (oldChildrenLinearList[i] is PolonInput)
                {
                    elementAlreadyExists = newListAppObjects.Where(inputOutput => inputOutput is PolonInput && ((SystemElem)(inputOutput as PolonInput)).ParentId == ((SystemElem)newLinear).Id && (inputOutput as PolonInput).InpNb == (oldChildrenLinearList[i] as PolonInput).InpNb).FirstOrDefault();
                }
                else
                {
                    elementAlreadyExists = newListAppObjects.Where(inputOutput => inputOutput is PolonOutput && ((SystemElem)(inputOutput as PolonOutput)).ParentId == ((SystemElem)newLinear).Id && (inputOutput as PolonOutput).OutNb == (oldChildrenLinearList[i] as PolonOutput).OutNb).FirstOrDefault();
                }

                if (elementAlreadyExists != null)
                {
                    string expr = " - ";
                    // Only inputs take the new name: when exactly one of the two names contains "
                    // - ", or both do and differ. "Input 1" against "Input 1 - Door" is renamed;
                    // "Input 1" against "Input 2" keeps the old name.
                    if (oldChildrenLinearList[i] is PolonInput &&
                        ((elementAlreadyExists.Name.Contains(expr) && !oldChildrenLinearList[i].Name.Contains(expr)) ||
                        (!elementAlreadyExists.Name.Contains(expr) && oldChildrenLinearList[i].Name.Contains(expr)) ||
                        (elementAlreadyExists.Name.Contains(expr) && oldChildrenLinearList[i].Name.Contains(expr) && elementAlreadyExists.Name != oldChildrenLinearList[i].Name)))
                    {
                        oldChildrenLinearList[i].Name = elementAlreadyExists.Name;
                    }
                    // A matched new child is dropped from the list, so only children without an
                    // old counterpart are added below.
                    newChildrenLinearList.Remove(elementAlreadyExists);
                }
                else
                {
                    // An old child with no counterpart in the new element is removed.
                    oldListAppObjects.Remove(oldChildrenLinearList[i]);
                }
            }

            if (newChildrenLinearList.Count > 0)
            {
                for (int i = 0; i < newChildrenLinearList.Count; i++)
                {
                    // Leftover new children are reparented to the old element, because the new
                    // element itself is not added to the old list.
                    if (newChildrenLinearList[i] is PolonInput)
                    {
                        (newChildrenLinearList[i] as PolonInput).ParentId = oldLinear.Id;
                    }
                    else
                    {
                        if (newChildrenLinearList[i] is PolonOutput)
                        {
                            (newChildrenLinearList[i] as PolonOutput).ParentId = oldLinear.Id;
                        }
                    }
                }
                oldListAppObjects.AddRange(newChildrenLinearList);
            }
            oldChildrenLinearList.Clear();
            newChildrenLinearList.Clear();
        }

        /// <summary>
        /// Methode de actualizer pour les inputs de control
        /// </summary>
        /// <param name="oldListAppObjects"></param>
        /// <param name="newListAppObjects"></param>
        private void ActualizePolonControlInput(ref List<AppObject> oldListAppObjects, ref List<AppObject> newListAppObjects)
        {
            // Only control inputs directly under the central are compared.
            List<AppObject> oldControlInputs = oldListAppObjects.Where(appOb => appOb is PolonInputControl && ((PolonInputControl)appOb).ParentId == copySelectedObject.Id).ToList();
            List<AppObject> newControlInputs = newListAppObjects.Where(newAppOb => newAppOb is PolonInputControl && ((PolonInputControl)newAppOb).ParentId == copySelectedObject.Id).ToList();

            for (int i = 0; i < oldControlInputs.Count; i++)
            {
                // Control inputs match on LoopNb. The old object is kept and the new one dropped, an
                // old one with no match is removed, and new ones left over are appended.
                AppObject elementAlreadyExists = newListAppObjects.Where(input => input is PolonInputControl && ((PolonInputControl)input).ParentId == copySelectedObject.Id && (input as PolonInputControl).LoopNb == (oldControlInputs[i] as PolonInputControl).LoopNb).FirstOrDefault();
                if (elementAlreadyExists != null)
                {
                    newControlInputs.Remove(elementAlreadyExists);
                }
                else
                {
                    oldListAppObjects.Remove(oldControlInputs[i]);
                }
            }

            if (newControlInputs.Count > 0)
            {
                oldListAppObjects.AddRange(newControlInputs);
            }
            oldControlInputs.Clear();
            newControlInputs.Clear();
        }

        /// <summary>
        /// Methode de actualizer pour les sorties Relais
        /// </summary>
        /// <param name="oldListAppObjects"></param>
        /// <param name="newListAppObjects"></param>
        private void ActualizePolonRelayOutputs(ref List<AppObject> oldListAppObjects, ref List<AppObject> newListAppObjects)
        {
            // Relay outputs pair on LoopNb: the old object is kept, an old one without a match is
            // removed, and leftover new ones are appended.
            List<AppObject> oldRelayOutputs = oldListAppObjects.Where(appOb => appOb is PolonCentralOutputRelay && ((PolonCentralOutputRelay)appOb).ParentId == copySelectedObject.Id).ToList();
            List<AppObject> newRelayOutputs = newListAppObjects.Where(newAppOb => newAppOb is PolonCentralOutputRelay && ((PolonCentralOutputRelay)newAppOb).ParentId == copySelectedObject.Id).ToList();
            
            for (int i = 0; i < oldRelayOutputs.Count; i++)
            {
                AppObject elementAlreadyExists = newListAppObjects.Where(output => output is PolonCentralOutputRelay && ((PolonCentralOutputRelay)output).ParentId == copySelectedObject.Id && (output as PolonCentralOutputRelay).LoopNb == (oldRelayOutputs[i] as PolonCentralOutputRelay).LoopNb).FirstOrDefault();
                if (elementAlreadyExists != null)
                {                    
                    newRelayOutputs.Remove(elementAlreadyExists);
                }
                else
                {
                    oldListAppObjects.Remove(oldRelayOutputs[i]);
                }
            }

            if (newRelayOutputs.Count > 0)
            {
                oldListAppObjects.AddRange(newRelayOutputs);
            }
            oldRelayOutputs.Clear();
            newRelayOutputs.Clear();
        }

        /// <summary>
        /// Methode de actualizer pour les sorties potentielle
        /// </summary>
        /// <param name="oldListAppObjects"></param>
        /// <param name="newListAppObjects"></param>
        private void ActualizePolonPotentialOutputs(ref List<AppObject> oldListAppObjects, ref List<AppObject> newListAppObjects)
        {
            // Potential outputs follow the same rule as relay outputs, pairing on LoopNb.
            List<AppObject> oldPotentialOutputs = oldListAppObjects.Where(appOb => appOb is PolonCentralOutputPotential && ((PolonCentralOutputPotential)appOb).ParentId == copySelectedObject.Id).ToList();
            List<AppObject> newPotentialOutputs = newListAppObjects.Where(newAppOb => newAppOb is PolonCentralOutputPotential && ((PolonCentralOutputPotential)newAppOb).ParentId == copySelectedObject.Id).ToList();

            for (int i = 0; i < oldPotentialOutputs.Count; i++)
            {
                AppObject elementAlreadyExists = null;
                elementAlreadyExists = newListAppObjects.Where(output => output is PolonCentralOutputPotential && ((PolonCentralOutputPotential)output).ParentId == copySelectedObject.Id && (output as PolonCentralOutputPotential).LoopNb == (oldPotentialOutputs[i] as PolonCentralOutputPotential).LoopNb).FirstOrDefault();

                if (elementAlreadyExists != null)
                {
                    newPotentialOutputs.Remove(elementAlreadyExists);
                }
                else
                {
                    oldListAppObjects.Remove(oldPotentialOutputs[i]);
                }
            }

            if (newPotentialOutputs.Count > 0)
            {
                oldListAppObjects.AddRange(newPotentialOutputs);
            }
            oldPotentialOutputs.Clear();
            newPotentialOutputs.Clear();
        }

        /// <summary>
        /// Methode de actualizer pour les sorties TSR
        /// </summary>
        /// <param name="oldListAppObjects"></param>
        /// <param name="newListAppObjects"></param>
        private void ActualizePolonTSR(ref List<AppObject> oldListAppObjects, ref List<AppObject> newListAppObjects)
        {
            // TSR objects pair on Nb rather than LoopNb; otherwise the rule is the same: old kept,
            // old without a match removed, leftover new appended.
            List<AppObject> oldTSRList = oldListAppObjects.Where(appOb => appOb is PolonTSR && ((PolonTSR)appOb).ParentId == copySelectedObject.Id).ToList();
            List<AppObject> newTSRList = newListAppObjects.Where(newAppOb => newAppOb is PolonTSR && ((PolonTSR)newAppOb).ParentId == copySelectedObject.Id).ToList();

            for (int i = 0; i < oldTSRList.Count; i++)
            {
                AppObject alreadyExists = newListAppObjects.Where(tsr => tsr is PolonTSR && ((PolonTSR)tsr).ParentId == copySelectedObject.Id && (tsr as PolonTSR).Nb == (oldTSRList[i] as PolonTSR).Nb).FirstOrDefault();
                if (alreadyExists != null)
                {
                    newTSRList.Remove(alreadyExists);
                }
                else
                {
                    oldListAppObjects.Remove(oldTSRList[i]);
                }
            }

            if (newTSRList.Count > 0)
            {
                oldListAppObjects.AddRange(newTSRList);
            }
            oldTSRList.Clear();
            newTSRList.Clear();
        }
        
        #endregion
    }
}
