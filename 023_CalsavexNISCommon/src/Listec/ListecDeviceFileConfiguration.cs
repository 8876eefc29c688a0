/*
 * Imports a semicolon-separated sensor list into configuration elements, then merges the resulting
 * application objects into an existing object tree under one central. LoadConfigurationFromFile
 * clears the private element list and lets ReadSensorsAndZones validate each row and turn it into
 * line, sensor and zone elements. It then appends fixed sets of relays, outputs and inputs.
 * updateConfiguration turns those elements into AppObjects through BuildAppObjects, AddSensors and
 * AddGroup, reuses objects that already exist for the selected central, and removes that central's
 * device elements that the import no longer produces. The element list is the only state carried
 * from loading to updating, so a file must be loaded first.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using Calsavex.NIS.Common.Essential;
using System.Windows;
using Utilities;
using Calsavex.NIS.Common.Essential.Integrations;
using Calsavex.NIS.Common.Essential.Integrations.Listec.ProtocolInfo;

namespace Calsavex.NIS.Common.Listec
{
    public class ListecDeviceFileConfiguration : DeviceFileConfiguration
    {
        /// <summary>
        /// Exact first line required in every import file. Its eight fields fix the column count
        /// that every row must have, and the column order that ReadSensorsAndZones indexes by
        /// position: 0 sensor, 1 zone, 2 imprint, 3 cable, 4 zone info, 5 sensor info, 6 port, 7
        /// address.
        /// </summary>
        static public string Header = @"Sensor;Zone;Imprint;Cable;Zone Info.;Sensor Info.;Port;Address";
        private char separator = ';';
        /// <summary>
        /// Elements built from the last loaded file. LoadConfigurationFromFile replaces this list,
        /// and BuildAppObjects reads it and appends suffixes to output names and info.
        /// </summary>
        private List<ListecConfigurationElement> configurationElements = new List<ListecConfigurationElement>();

        /// <summary>
        /// Maps a row's port column to line number 1 or 2. It adds one line element per line the
        /// first time that line is seen, so the cable kept for a line is the one from its first
        /// row. A port containing "A", or "I" without "II", gives 1; one containing "B" or "II"
        /// gives 2. For example, "B / II" fails the first test because it contains "II", and
        /// returns 2. Any other port returns -1, and the caller then adds no sensor.
        /// </summary>
        private int BuildLineConfElem(string[] line)
        {
            int res = -1;
            if (line[6].Contains("A") || (line[6].Contains("I") && !line[6].Contains("II")))
            {
                if (!configurationElements.Any(x => x.Number == 1 && x.Type == ListecElementType.Line))
                {
                    ListecLineConfigurationElement a = new ListecLineConfigurationElement(1, line[3], (Translation.dictionary.Instance["Line"] + " A"), ListecElementType.Line);
                    configurationElements.Add(a);
                }
                res = 1;
            }
            else if (line[6].Contains("B") || (line[6].Contains("II")))
            {
                if (!configurationElements.Any(x => x.Number == 2 && x.Type == ListecElementType.Line))
                {
                    ListecLineConfigurationElement a = new ListecLineConfigurationElement(2, line[3], (Translation.dictionary.Instance["Line"] + " B"), ListecElementType.Line);
                    configurationElements.Add(a);
                }
                res = 2;
            }
            return res;
        }

        /// <summary>
        /// Reads the file, checks the header and column count, and converts each data row into a
        /// sensor element plus line and zone elements. It stops at the first bad row and sets a
        /// translated ErrorMessage. Returns false on any failure; elements added before the failing
        /// row stay in configurationElements.
        /// </summary>
        private bool ReadSensorsAndZones(string path)
        {
            bool res = true;
            // Distinct non-empty lines in file order. An exact duplicate row is dropped, so it
            // yields no second sensor.
            List<string> lst = new List<string>();
            // Maps each zone number to the zone info text of the first row that names that zone.
            Dictionary<int, string> zones = new Dictionary<int, string>();
            try
            {
                using (StreamReader sr = new StreamReader(path))
                {
                    string line = "";
                    while (!sr.EndOfStream)
                    {
                        line = sr.ReadLine();
                        if (!String.IsNullOrEmpty(line))
                        {
                            if (!lst.Contains(line))
                            {
                                lst.Add(line);
                            }
                            // lst[0] never changes once set, so this only acts on the first
                            // non-empty line. If that line differs from Header, reading stops and
                            // the file is rejected before the rest is read.
                            if (lst.Any() && lst[0] != Header)
                            {
                                res = false;
                                ErrorMessage = Translation.dictionary.Instance["Error"] + " " + Translation.dictionary.Instance["NoData"] + " " + Translation.dictionary.Instance["Header is required"];
                                break;
                            }
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                // A read failure is logged and recorded as the error, and the result becomes
                // false. lst keeps the lines read before the exception.
                Error = ex;
                ErrorMessage = Translation.dictionary.Instance["Error"];

                LogsTools.AddErrorToFileWithInnerExceptions("Listec file configuration error: ", ex);
                res = false;
            }
            // An empty or blank-only file, or one that failed before any line was read, ends here.
            // Its NoData message replaces any earlier message.
            if (lst.Count <= 0)
            {
                ErrorMessage = Translation.dictionary.Instance["Error"] + " " + Translation.dictionary.Instance["NoData"];
                return false;
            }
            if (res)
            {
                if (lst.Count > 0)
                {
                    if (lst[0] != Header)
                    {
                        res = false;
                        ErrorMessage = Translation.dictionary.Instance["Error"] + " " + Translation.dictionary.Instance["NoData"] + " " + Translation.dictionary.Instance["Header is required"];
                        return false;
                    }
                    // Every kept line, header included, must split into exactly as many fields as
                    // Header (eight). A semicolon inside a text field therefore fails the whole
                    // file.
                    if (lst.Where(x => !(x.Split(separator).Length == Header.Split(separator).Length)).FirstOrDefault() != null)
                    {
                        res = false;
                        ErrorMessage = Translation.dictionary.Instance["Error"] + " " + Translation.dictionary.Instance["Wrong columns count"];
                        return false;
                    }
                }
                for (int i = 0; i < lst.Count; i++)
                {
                    // The header line is skipped by comparing its text, not by its position.
                    if (lst[i] != Header)
                    {
                        string[] s = lst[i].Split(separator);
                        if (s != null)
                        {
                            int sensorNb = 0;
                            // The sensor column must parse as an integer; otherwise processing
                            // stops at this row.
                            if (!int.TryParse(s[0], out sensorNb))
                            {
                                ErrorMessage = Translation.dictionary.Instance["Error"] + " " + Translation.dictionary.Instance["WrongData"] + ". " + Translation.dictionary.Instance["Column"] + ": Sensor";
                                res = false;
                                break;
                            }
                            int zone = 0;
                            // An empty or non-numeric zone becomes 0, and zones above 254 are
                            // rejected. Zone 0 stays on the sensor but is never registered as a
                            // zone element.
                            if (!int.TryParse(s[1], out zone))
                            {
                                zone = 0;
                            }
                            if (zone > 254)
                            {
                                ErrorMessage = Translation.dictionary.Instance["Error"] + " " + Translation.dictionary.Instance["WrongData"] + ". " + Translation.dictionary.Instance["Column"] + ": Zone";
                                res = false;
                                break;
                            }
                            if (!zones.ContainsKey(zone) && zone != 0)
                            {
                                zones.Add(zone, s[4]);
                            }
                            // Each check below returns true on a bad value. HasLine does so when
                            // the port is blank or not one of the four accepted spellings; the
                            // others do so when the field is empty or whitespace. The checks run
                            // in this order, so the first bad column is the one reported.
                            if (HasLine(s[6]))
                            {
                                ErrorMessage = Translation.dictionary.Instance["Error"] + " " + Translation.dictionary.Instance["WrongData"] + ". " + Translation.dictionary.Instance["Column"] + ": Port";
                                res = false;
                                break;
                            }
                            if (HasAdress(s[7]))
                            {
                                ErrorMessage = Translation.dictionary.Instance["Error"] + " " + Translation.dictionary.Instance["WrongData"] + ". " + Translation.dictionary.Instance["Column"] + ": Address";
                                res = false;
                                break;
                            }
                            if (HasCable(s[3]))
                            {
                                ErrorMessage = Translation.dictionary.Instance["Error"] + " " + Translation.dictionary.Instance["WrongData"] + ". " + Translation.dictionary.Instance["Column"] + ": Cable";
                                res = false;
                                break;
                            }
                            // The imprint column gets the same blank test as the cable column.
                            if (HasCable(s[2]))
                            {
                                ErrorMessage = Translation.dictionary.Instance["Error"] + " " + Translation.dictionary.Instance["WrongData"] + ". " + Translation.dictionary.Instance["Column"] + ": Imprint";
                                res = false;
                                break;
                            }
                            // Also creates the line element for this row's port if it does not
                            // exist yet.
                            int line = BuildLineConfElem(s);
                            if (line != -1)
                            {
                                ListecSensorConfigurationElement sensorConf = new ListecSensorConfigurationElement(sensorNb, zone, Translation.dictionary.Instance["Sensor"], ListecElementType.Sensor);
                                // The imprint becomes the sensor's name as well as its Imprint.
                                // AddSensors later prefixes the name with the line name.
                                if (!String.IsNullOrEmpty(s[2]))
                                {
                                    sensorConf.Name = s[2];
                                }
                                sensorConf.Imprint = s[2];
                                sensorConf.Cable = s[3];
                                sensorConf.Info = (s[5] != null) ? s[5] : "";
                                sensorConf.Line = line;
                                // The address is stored as text; only its non-blankness was
                                // checked above.
                                sensorConf.Address = s[7];
                                configurationElements.Add(sensorConf);
                            }
                        }
                        else
                        {
                            res = false;
                            ErrorMessage = Translation.dictionary.Instance["Error during parse line"];
                            break;
                        }
                    }
                }
                // Zone elements are added only when every row passed, after all lines and sensors.
                // Each zone is named with the translated zone word followed by its info text.
                if (res)
                {
                    foreach (KeyValuePair<int, string> p in zones)
                    {
                        ListecConfigurationElement elem = new ListecConfigurationElement(p.Key, Translation.dictionary.Instance["Zone"] + " " + p.Value, ListecElementType.Zone);
                        elem.Info = (p.Value != null) ? p.Value : "";
                        configurationElements.Add(elem);
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Returns true when the address is empty or whitespace, which the caller treats as a bad
        /// address.
        /// </summary>
        private bool HasAdress(string adr)
        {
            return (String.IsNullOrEmpty(adr) || String.IsNullOrWhiteSpace(adr));
        }

        private bool HasCable(string adr)
        {
            return (String.IsNullOrEmpty(adr) || String.IsNullOrWhiteSpace(adr));
        }
        private bool HasImprint(string adr)
        {
            return (String.IsNullOrEmpty(adr) || String.IsNullOrWhiteSpace(adr));
        }
        /// <summary>
        /// Returns true for a blank port, or for any value other than A/I or B/II written with or
        /// without spaces around the slash. The comparison is exact, so letter case and extra
        /// spaces cause rejection.
        /// </summary>
        private bool HasLine(string adr)
        {
            List<string> availablePort = new List<string> { "A/I", "A / I", "B/II", "B / II" };

            return (String.IsNullOrEmpty(adr) || String.IsNullOrWhiteSpace(adr) || !availablePort.Contains(adr));
        }

        /// <summary>
        /// Only the first file name is read. An empty array throws IndexOutOfRangeException, which
        /// the catch turns into a false result. After a successful read, 16 relays, 16 outputs and
        /// 4 inputs, each numbered from 1, are appended whatever the file contains.
        /// </summary>
        public override bool LoadConfigurationFromFile(params string[] filename)
        {
            try
            {
                // Starts from an empty list so a reload never mixes with elements from a previous
                // file.
                configurationElements = new List<ListecConfigurationElement>();

                if (ReadSensorsAndZones(filename[0]))
                {
                    for (int i = 0; i < 16; i++)
                    {
                        configurationElements.Add(new ListecConfigurationElement(i + 1, Translation.dictionary.Instance["Relay"], ListecElementType.Relay));
                    }
                    for (int i = 0; i < 16; i++)
                    {
                        configurationElements.Add(new ListecConfigurationElement(i + 1, Translation.dictionary.Instance["Output"], ListecElementType.Output));
                    }
                    for (int i = 0; i < 4; i++)
                    {
                        configurationElements.Add(new ListecConfigurationElement(i + 1, Translation.dictionary.Instance["Input"], ListecElementType.Input));
                    }
                    FilesLoadedOk = true;
                }
                else
                {
                    // Keeps the specific message set by ReadSensorsAndZones and only falls back to
                    // the generic one.
                    if (String.IsNullOrEmpty(ErrorMessage))
                    {
                        ErrorMessage = Translation.dictionary.Instance["Error"];
                    }
                    FilesLoadedOk = false;

                }
            }
            catch (Exception ex)
            {
                // Unexpected failures are logged and make the result false, keeping any more
                // specific message already set.
                Error = ex;
                if (String.IsNullOrEmpty(ErrorMessage))
                {
                    ErrorMessage = Translation.dictionary.Instance["Error"];
                }

                LogsTools.AddErrorToFileWithInnerExceptions("Listec LoadConfigurationFromFile ", ex);
                FilesLoadedOk = false;
            }
            return FilesLoadedOk;
        }


        /// <summary>
        /// For one line, adds one AppObject for each sensor element whose Line equals the line's
        /// Nb, parented to that line's Id. More than 100 sensors on a line throws. That exception
        /// passes through BuildAppObjects and makes updateConfiguration report an error.
        /// </summary>
        private void AddSensors(ref List<AppObject> objects, ListecLine line)
        {
            List<ListecSensorConfigurationElement> sensors = configurationElements.Where(x => x.Type == ListecElementType.Sensor && x is ListecSensorConfigurationElement && ((ListecSensorConfigurationElement)x).Line == line.Nb).OfType<ListecSensorConfigurationElement>().ToList();

            if (sensors.Count > 100)
            {
                throw new Exception(Translation.dictionary.Instance["Sensors count is too much for one line"] + ". " + Translation.dictionary.Instance["Max"] + ListecTools.MaxSensorsOnLine.ToString());
            }
            if (sensors.Any())
            {
                foreach (ListecSensorConfigurationElement s in sensors)
                {
                    if (s != null)
                    {
                        ListecSensorConfigurationElement sensor = s;
                        // Name example: for a central named C1, a line element named "Line A" and
                        // imprint S12, the sensor is named C1-Line A-S12.
                        ListecSensor point = new ListecSensor(line.Name + "-" + s.Name, line.Id, sensor.ZoneNumber, s.Number, s.Line);
                        point.DeviceElementInformation = sensor.Info;
                        point.LineNb = sensor.Line;
                        point.Address = sensor.Address;
                        objects.Add(point);
                    }
                }
            }
        }

        /// <summary>
        /// Builds AppObjects from configurationElements in a fixed order: each line followed by its
        /// sensors, then a zones group and its zones, then the relay, input and output groups with
        /// their members. Returns false only when there are no elements; any exception is rethrown
        /// to the caller.
        /// </summary>
        private bool BuildAppObjects(ref List<AppObject> objects)
        {
            bool result = true;
            try
            {
                if (configurationElements.Any())
                {
                    List<ListecConfigurationElement> allLines = configurationElements.Where(x => x.Type == ListecElementType.Line).ToList();
                    if (allLines.Any())
                    {
                        foreach (ListecConfigurationElement l in allLines)
                        {
                            ListecLineConfigurationElement line = l as ListecLineConfigurationElement;
                            if (line != null)
                            {
                                // Line objects are parented directly to the selected central and
                                // named as the central's name, a dash, and the element name.
                                ListecLine linePoint = new ListecLine(SelectedElement.Name + "-" + line.Name, line.Number, SelectedElement.Id);
                                linePoint.DeviceElementInformation = "";
                                linePoint.Cable = line.Cable;
                                objects.Add(linePoint);
                                AddSensors(ref objects, linePoint);
                            }
                        }
                    }

                    List<ListecConfigurationElement> zones = configurationElements.Where(x => x.Type == ListecElementType.Zone).ToList();
                    //if any
                    if (zones.Any())
                    {
                        // Groups come from AddGroup, which reuses an existing group of the same
                        // type under this central so its Id is kept.
                        ListecGroup zonesGrp = AddGroup(Translation.dictionary.Instance["Zones"], ListecElementType.Zone);
                        objects.Add(zonesGrp);
                        foreach (ListecConfigurationElement elem in zones)
                        {
                            ListecZone listecZone = new ListecZone(SelectedElement.Name + "-" + elem.Name, zonesGrp.Id, elem.Number);
                            listecZone.DeviceElementInformation = elem.Info;
                            objects.Add(listecZone);
                        }
                    }

                    List<ListecConfigurationElement> Inputs = configurationElements.Where(x => x.Type == ListecElementType.Input).ToList();
                    List<ListecConfigurationElement> Outputs = configurationElements.Where(x => x.Type == ListecElementType.Output).ToList();
                    List<ListecConfigurationElement> relays = configurationElements.Where(x => x.Type == ListecElementType.Relay).ToList();

                    if (relays.Any())
                    {
                        ListecGroup relaysGrp = AddGroup(Translation.dictionary.Instance["Relays"], ListecElementType.Relay);
                        objects.Add(relaysGrp);
                        foreach (ListecConfigurationElement elem in relays)
                        {
                            ListecRelay diOut = null;
                            diOut = new ListecRelay(SelectedElement.Name + "-" + elem.Name, elem.Number, relaysGrp.Id);
                            diOut.DeviceElementInformation = "";
                            objects.Add(diOut);
                        }
                    }
                    if (Inputs.Any())
                    {
                        ListecGroup InputsGrp = AddGroup(Translation.dictionary.Instance["Inputs"], ListecElementType.Input);
                        objects.Add(InputsGrp);
                        foreach (ListecConfigurationElement elem in Inputs)
                        {
                            ListecInput diOut = new ListecInput(SelectedElement.Name + "-" + elem.Name, elem.Number, InputsGrp.Id);
                            diOut.DeviceElementInformation = "";
                            objects.Add(diOut);
                        }
                    }
                    if (Outputs.Any())
                    {
                        ListecGroup OutputsGrp = AddGroup(Translation.dictionary.Instance["Outputs"], ListecElementType.Output);
                        objects.Add(OutputsGrp);
                        foreach (ListecConfigurationElement elem in Outputs)
                        {
                            // Only outputs 9, 10 and 13 to 16 are created. For example, 12 passes
                            // the first test but fails both 12 < 11 and 12 > 12, and 5 fails the
                            // first test. Each kept output gets a fixed suffix on its name and
                            // info.
                            if (elem.Number > 8 && (elem.Number < 11 || elem.Number > 12))
                            {
                                if (elem.Number == 9)
                                {
                                    elem.Name += " OUT 1";
                                    elem.Info += " OUT 1";
                                }
                                if (elem.Number == 10)
                                {
                                    elem.Name += " OUT 2";
                                    elem.Info += " OUT 2";
                                }
                                if (elem.Number == 13)
                                {
                                    elem.Name += " A-ALARM";
                                    elem.Info += " A-ALARM";
                                }
                                if (elem.Number == 14)
                                {
                                    elem.Name += " A-FAULT";
                                    elem.Info += " A-FAULT";
                                }
                                if (elem.Number == 15)
                                {
                                    elem.Name += " B-ALARM";
                                    elem.Info += " B-ALARM";
                                }
                                if (elem.Number == 16)
                                {
                                    elem.Name += " B-FAULT";
                                    elem.Info += " B-FAULT";
                                }
                                // The suffix was written into the stored element, so both the
                                // object's name and its information carry it.
                                ListecMainBoardOutput relay = new ListecMainBoardOutput(SelectedElement.Name + "-" + elem.Name, elem.Number, OutputsGrp.Id);
                                relay.DeviceElementInformation = elem.Info;
                                objects.Add(relay);
                            }
                        }
                    }
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception ex)
            {
                result = false;
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Returns the existing group of type t under the selected central from AppObjects, so its
        /// Id survives a reimport; otherwise it creates a new group. It needs AppObjects and
        /// SelectedElement to be set, which updateConfiguration does first. A group without
        /// information gets the translated group text plus its name.
        /// </summary>
        private ListecGroup AddGroup(string name, ListecElementType t)
        {
            ListecGroup group = AppObjects.OfType<ListecGroup>().Where(x => x.ParentId == SelectedElement.Id && x.GroupType == t).FirstOrDefault();
            if (group == null)
            {
                group = new ListecGroup(name, SelectedElement.Id, t);
            }
            if (String.IsNullOrEmpty(group.DeviceElementInformation))
            {
                group.DeviceElementInformation = $"{Translation.Texts.Group} {name}";
            }
            return group;
        }

        /// <summary>
        /// Merges a freshly built object set into appObjectsList for the selected central, which
        /// must be a ListecCentral; any other type fails the cast, reports an error and returns
        /// false. Matching objects are updated in place and keep their Id, new ones are added, and
        /// the central's device elements that this import did not produce are removed, except
        /// CommonSystem items. Progress is reported as 0 at the start and 100 only on success.
        /// </summary>
        public override bool updateConfiguration(List<AppObject> appObjectsList, AppObject selectedObject, progressTextPercentReportDel progressReporter)
        {

            try
            {
                // The caller's list is modified in place, and AddGroup searches it for existing
                // groups.
                this.AppObjects = appObjectsList;
                progressReporter(Translation.dictionary.Instance["Working"], 0);
                List<long> itemIdsToRemove = new List<long>();
                SelectedElement = (ListecCentral)selectedObject;
                List<AppObject> objList = new List<AppObject>();

                if (SelectedElement != null)
                {

                    if (BuildAppObjects(ref objList))
                    {
                        foreach (AppObject obj in objList)
                        {
                            // FindTheSame looks for an existing counterpart of obj under this
                            // central. When one is found, obj's properties are copied into it, and
                            // the existing instance is the one kept.
                            var tmp = this.AppObjects.FindTheSame(obj, SelectedElement.Id);
                            if (tmp != null)
                            {
                                tmp.CopyPropertiesFromAnother(obj, true);
                                // For a parent, the built Id and the existing Id are passed to
                                // ChangeParentId on objList. BuildAppObjects adds each line before
                                // its sensors and each group before its members, so a parent is
                                // matched in this loop before its children.
                                if (tmp is IHasChildrenToChangeParentId)
                                {
                                    objList.ChangeParentId(obj.Id, tmp.Id);
                                    ListecSensor ls = tmp as ListecSensor;
                                    if (ls != null)
                                    {
                                        // A kept sensor is re-parented to the existing line with
                                        // the same number under the selected central.
                                        ListecLine l = this.AppObjects.OfType<ListecLine>().Where(x => x.Nb == ls.LineNb && x.ParentId == SelectedElement.Id).FirstOrDefault();
                                        if (l != null)
                                        {
                                            ls.ParentId = l.Id;
                                        }

                                    }
                                }
                                // NewElements collects every object kept or added; the removal
                                // step below spares only these.
                                NewElements.Add(tmp);
                            }
                            else
                            {
                                this.AppObjects.Add(obj);
                                NewElements.Add(obj);
                            }
                        }

                        // Any device element of this central missing from NewElements is removed,
                        // such as a sensor whose row is no longer in the file. CommonSystem items
                        // are never added to the removal list.
                        foreach (AppObject item in this.AppObjects.GetAllDeviceElements(SelectedElement.Id))
                        {
                            if (NewElements.FirstOrDefault(x => x.Id == item.Id) == null)
                            {
                                if (!(item is CommonSystem))
                                {
                                    itemIdsToRemove.Add(item.Id);
                                }
                            }
                        }
                        this.AppObjects.RemoveAll(x => itemIdsToRemove.Contains(x.Id));


                        progressReporter(Translation.dictionary.Instance["Complete"], 100);
                        return true;
                    }
                    else
                    {
                        // Reached when there are no configuration elements, for example before any
                        // file has been loaded.
                        progressReporter(Translation.dictionary.Instance["Error"], 0);
                    }
                }
                else
                {
                    // Reached when selectedObject is null.
                    progressReporter(Translation.dictionary.Instance["Error"], 0);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including the over-limit sensor count from AddSensors, ends with
                // an error report and a false result. Changes already made to appObjectsList stay
                // as they are.
                progressReporter(Translation.dictionary.Instance["Error"], 0);

                Error = ex;
                ErrorMessage = Translation.dictionary.Instance["Error"];
                LogsTools.AddErrorToFileWithInnerExceptions("Listec updateConfiguration ", ex);
            }
            return false;
        }
    }
}
