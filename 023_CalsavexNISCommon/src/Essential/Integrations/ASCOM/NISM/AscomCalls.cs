/*
 * Reads an ASCOM NISM location file into an XML tree, then merges that tree into the application's
 * object list under a selected server. LoadConfigurationFromFile must run first because it fills
 * XMLStructure; while XMLStructure is null, updateConfiguration skips the merge and returns false.
 * The merge walks the tree recursively. For each node it reuses an object with the same type, name
 * and parent or creates a new one, and it records every visited object in NewElements. The file
 * also defines log message holders and a state event that maps a device state and an on/off value
 * to a log type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Ascom.Xmls;

namespace Calsavex.NIS.Common.Essential.Integrations.ASCOM.NISM
{
    public class AscomNismConfiguration : DeviceFileConfiguration
    {
        /// <summary>
        /// Файл конфигуратора OAPX
        /// </summary> 
        public AscomNismXmlLocation XMLStructure;


        /// <summary>
        /// Perform conversion of OAPX configuration file information to list of virtual objects
        /// </summary>
        /// <param name="filename">filenames in array:
        /// path[0] - OAP ASCOM configuration file name
        /// </param>
        public override bool LoadConfigurationFromFile(params string[] filename)
        {
            // Only filename[0] is read. An empty array throws inside the try block and is reported
            // as a failed load.
            bool ret = false;
            try
            {
                XmlDocument locationsDocument = new XmlDocument();
                // With XmlResolver set to null, the document does not fetch external resources
                // such as DTDs while it loads.
                locationsDocument.XmlResolver = null;
                locationsDocument.Load(filename[0]);
                // "//Locations" selects the first Locations element anywhere in the document, and
                // that element becomes the root of XMLStructure.
                XmlNode LocationsRoot = locationsDocument.SelectSingleNode("//Locations");

                XMLStructure = Torlaren.Integrations.Polon.P6000.SerializationTool.ConvertNode<AscomNismXmlLocation>(LocationsRoot);
                ret = true;
                // FilesLoadedOk becomes true only after the conversion has succeeded.
                this.FilesLoadedOk = true;
            }
            catch (Exception e)
            {
                // On any failure the previous structure is discarded, so a later
                // updateConfiguration skips the merge; the exception is kept in Error for the
                // caller.
                this.ErrorMessage = Translation.dictionary.Instance["Error"];
                this.XMLStructure = null;
                
                this.Error = e;
                this.FilesLoadedOk = false;
                ret = false;
            }
            return ret;
        }
        

        /// <summary>
        /// Matches an existing building by LocationName under the same parent, so same-named
        /// buildings under different parents stay separate objects. The Add methods below follow
        /// the same rule for their own types.
        /// </summary>
        private AscomNismBuilding AddBuilding(List<AppObject> appObjectsList,AscomNismXmlLocation xmlLoc, 
            long parent)
        {
            // Scans the whole list for an object that is an AscomNismBuilding (subclasses
            // included) with the same LocationName and ParentId, and takes the first match.
            AscomNismBuilding ob = appObjectsList.Where(x => x is AscomNismBuilding && ((AscomNismBuilding)x).LocationName == xmlLoc.Name && ((AscomNismBuilding)x).ParentId == parent).Select(a => a as AscomNismBuilding).FirstOrDefault();

            if (ob == null)
            {
                ob = new AscomNismBuilding(xmlLoc.Name,parent);
                // New objects go into both NewElements and appObjectsList. Adding to the list lets
                // a later XML sibling with the same name and parent find this object instead of
                // creating another one.
                this.NewElements.Add(ob);
                appObjectsList.Add(ob);
            }
            else
            {
                // The reassignment keeps the name that was matched, since the match required it to
                // be equal. The object is still recorded in NewElements, so two same-named
                // siblings put it there twice.
                ob.LocationName = xmlLoc.Name;
                this.NewElements.Add(ob);
            }
            return ob;
        }

        private AscomNismFloor AddFloor(List<AppObject> appObjectsList,AscomNismXmlLocation xmlLoc, 
            long parent)
        {
            AscomNismFloor ob = appObjectsList.Where(x => x is AscomNismFloor && ((AscomNismFloor)x).LocationName == xmlLoc.Name && ((AscomNismFloor)x).ParentId == parent).Select(a => a as AscomNismFloor).FirstOrDefault();;

            if (ob == null)
            {
                ob = new AscomNismFloor(xmlLoc.Name,parent);
                this.NewElements.Add(ob);
                appObjectsList.Add(ob);
            }
            else
            {
                ob.LocationName = xmlLoc.Name;
                this.NewElements.Add(ob);
            }
            return ob;
        }

        private AscomNismLocation AddOther(List<AppObject> appObjectsList,AscomNismXmlLocation xmlLoc, 
            long parent)
        {
            AscomNismLocation ob = appObjectsList.Where(x => x is AscomNismLocation && ((AscomNismLocation)x).LocationName == xmlLoc.Name && ((AscomNismLocation)x).ParentId == parent).Select(a => a as AscomNismLocation).FirstOrDefault();;

            if (ob == null)
            {
                ob = new AscomNismLocation(xmlLoc.Name, parent);
                this.NewElements.Add(ob);
                appObjectsList.Add(ob);
            }
            else
            {
                ob.LocationName = xmlLoc.Name;
                this.NewElements.Add(ob);
            }
            return ob;
        }

        private AscomNismToilet AddToilet(List<AppObject> appObjectsList,AscomNismXmlLocation xmlLoc, 
            long parent)
        {
            AscomNismToilet ob = appObjectsList.Where(x => x is AscomNismToilet && ((AscomNismToilet)x).LocationName == xmlLoc.Name && ((AscomNismToilet)x).ParentId == parent).Select(a => a as AscomNismToilet).FirstOrDefault();;

            if (ob == null)
            {
                ob = new AscomNismToilet(xmlLoc.Name,parent);
                this.NewElements.Add(ob);
                appObjectsList.Add(ob);
            }
            else
            {
                ob.LocationName = xmlLoc.Name;
                this.NewElements.Add(ob);
            }
            return ob;
        }

        private AscomNismBed AddBed(List<AppObject> appObjectsList,AscomNismXmlLocation xmlLoc, long parent)
        {
            AscomNismBed ob = appObjectsList.Where(x => x is AscomNismBed && ((AscomNismBed)x).LocationName == xmlLoc.Name && ((AscomNismBed)x).ParentId == parent).Select(a => a as AscomNismBed).FirstOrDefault();;

            if (ob == null)
            {
                ob = new AscomNismBed(xmlLoc.Name,parent);
                this.NewElements.Add(ob);
                appObjectsList.Add(ob);
            }
            else
            {
                ob.LocationName = xmlLoc.Name;
                this.NewElements.Add(ob);
            }
            return ob;
        }

        private AscomNismRoom AddRoom(List<AppObject> appObjectsList, AscomNismXmlLocation xmlLoc, long parent)
        {
            AscomNismRoom ob = appObjectsList.Where(x => x is AscomNismRoom && ((AscomNismRoom)x).LocationName == xmlLoc.Name && ((AscomNismRoom)x).ParentId == parent).Select(a => a as AscomNismRoom).FirstOrDefault(); ;

            if (ob == null)
            {
                ob = new AscomNismRoom(xmlLoc.Name,parent);
                this.NewElements.Add(ob);
                appObjectsList.Add(ob);
            }
            else
            {
                ob.LocationName = xmlLoc.Name;
                this.NewElements.Add(ob);
            }
            return ob;
        }

        private AscomNismCorridor AddCorridor(List<AppObject> appObjectsList,AscomNismXmlLocation xmlLoc, 
            long parent)
        {
            AscomNismCorridor ob = appObjectsList.Where(x => x is AscomNismCorridor && ((AscomNismCorridor)x).LocationName == xmlLoc.Name && ((AscomNismCorridor)x).ParentId == parent).Select(a => a as AscomNismCorridor).FirstOrDefault();;

            if (ob == null)
            {
                ob = new AscomNismCorridor(xmlLoc.Name, parent);
                this.NewElements.Add(ob);
                appObjectsList.Add(ob);
            }
            else
            {
                ob.LocationName = xmlLoc.Name;
                this.NewElements.Add(ob);
            }
            return ob;
        }
        
        /// <summary>
        /// Works depth first: each child is added under parent, and then its own children are
        /// walked with the child's Id as their parent. Within one level the kinds are handled in a
        /// fixed order: buildings, floors, corridors, rooms, beds, toilets. Null lists are skipped,
        /// which ends the recursion at the leaves.
        /// </summary>
        private void AddLocations(List<AppObject> appobjectslist, AscomNismXmlLocation xmlLoc, long parent)
        {
            if (xmlLoc.Buildings != null)
            {            
                foreach (var x in xmlLoc.Buildings)
                {
                    var cur = AddBuilding(appobjectslist, x, parent);
                    // Passing the child's Id down makes the ParentId links mirror the nesting in
                    // the XML, for example room under floor under building under the server.
                    AddLocations(appobjectslist, x, cur.Id);
                }
            }

            if (xmlLoc.Floors != null)
            {
                foreach (var x in xmlLoc.Floors)
                {
                    var cur = AddFloor(appobjectslist, x, parent);
                    AddLocations(appobjectslist, x, cur.Id);
                }
            }
            
            if (xmlLoc.Corridors != null)
            {
                foreach (var x in xmlLoc.Corridors)
                {
                    var cur = AddCorridor(appobjectslist, x, parent);
                    AddLocations(appobjectslist, x, cur.Id);
                }
            }

            if (xmlLoc.Rooms!=null)
            {
                foreach (var x in xmlLoc.Rooms)
                {
                    var cur = AddRoom(appobjectslist, x, parent);
                    AddLocations(appobjectslist, x, cur.Id);
                }
            }

            if (xmlLoc.Beds != null)
            {
                foreach (var x in xmlLoc.Beds)
                {
                    var cur = AddBed(appobjectslist, x, parent);
                    AddLocations(appobjectslist, x, cur.Id);
                }
            }

            if (xmlLoc.Toilets != null)
            {
                foreach (var x in xmlLoc.Toilets)
                {
                    var cur = AddToilet(appobjectslist, x, parent);
                    AddLocations(appobjectslist, x, cur.Id);
                }
            }
            
        }

        /// <summary>
        /// Метод обновления конфигурации с учетом текущих созданных объектов
        /// </summary>
        /// <param name="appObjectsList">Список объектов для которых необходимо выполнить проверку и синхронизацию</param>
        public override bool updateConfiguration(List<AppObject> appObjectsList, AppObject selectedObject, progressTextPercentReportDel progressReporter)
        {
            // Returns true only when XMLStructure was loaded and the merge finished without an
            // exception.
            bool ret = false;
            try
            {
                this.AppObjects = appObjectsList;
                // The cast throws if selectedObject is not an AscomNismServer; the catch below
                // reports that as an error.
                this.SelectedElement = (AscomNismServer)selectedObject;

                // Progress is reported as 100 both when the work starts and when it completes.
                progressReporter(Translation.dictionary.Instance["Working"], 100);

                // When no structure was loaded, the method returns false without reporting
                // "Complete".
                if (this.XMLStructure != null)
                {
                    // appObjectsList is the same list as this.AppObjects, so objects the merge
                    // creates are already in it when GetAllChildren reads it on the next line.
                    AddLocations(appObjectsList,this.XMLStructure, SelectedElement.Id);
                    List<AppObject> oldChildren = GetAllChildren(this.AppObjects, SelectedElement.Id);

                    RemoveElements(oldChildren);
                    progressReporter(Translation.dictionary.Instance["Complete"], 100);
                    ret = true;
                }
            }
            catch (Exception e)
            {
                this.ErrorMessage = Translation.dictionary.Instance["Error"];
                ret = false;
                // On failure the progress is reset to 0 and the exception is logged together with
                // its inner exceptions.
                progressReporter(Translation.dictionary.Instance["Error"], 0);
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Ascom configuration update error: ", e);
            }
            return ret;
        }
    }

    /// <summary>
    /// Carries one log line: the text, the date kept as a string, the log type and the device id,
    /// which is 0 when not given.
    /// </summary>
    public class AscomNismLogMessage
    {
        public string EventText { get; set;}
        public string EventDate { get; set;}
        public global::Logs.Enum.LogType Log { get; set; }
        public long DevId { get; set; }

        public AscomNismLogMessage(global::Logs.Enum.LogType l, string text, string date, long dev = 0)
        {
            this.EventText = text;
            this.EventDate = date;
            this.Log = l;
            this.DevId = dev;
        }
    }
    /// <summary>
    /// Adds a card id and name to a log message for the given device.
    /// </summary>
    public class AscomNismCardLogMessage:AscomNismLogMessage
    {
        public long CardId { get; set; }
        public string Name { get; set; }
        public AscomNismCardLogMessage(long id, string name, global::Logs.Enum.LogType l, string text, string date, long devId)
            :base(l,text,date,devId)
        {
            this.CardId = id;
            this.Name = name;
        }
    }

    /// <summary>
    /// Describes a device state change. LogType is computed on every read from DeviceState,
    /// DeviceStateValue and Category, so changing any of them changes the reported type.
    /// </summary>
    public class AscomStateEvent
    {
        public long DeviceId { get; set; }
        public State DeviceState { get; set; }
        public bool DeviceStateValue { get; set; }
        public string EventDate { get; set; }
        public string Description { get; set; }
        public global::Logs.Enum.LogType LogType 
        { 
            get => GetLogTypeByStateAndValue(DeviceState, DeviceStateValue); 
        }

        public Ascom.Xmls.AscomCategory Category { get; set; }
        
        /// <summary>
        /// This constructor leaves Category at its enum default.
        /// </summary>
        public AscomStateEvent(long id, State s, bool val, string eventDate, string description)
        {
            this.DeviceId = id;
            this.DeviceState = s;
            this.DeviceStateValue = val;
            this.EventDate = eventDate;
            this.Description = description;
        }

        public AscomStateEvent(long id, State s, bool val, string eventDate, string description,Ascom.Xmls.AscomCategory c)
        {
            this.DeviceId = id;
            this.DeviceState = s;
            this.DeviceStateValue = val;
            this.EventDate = eventDate;
            this.Category = c;
            this.Description = description;
        }

        /// <summary>
        /// Each state maps to an on/off pair chosen by value, and states not listed give
        /// LogType.None. For alarm, Category is also checked: value true with Category GhostCall
        /// gives AscomNismRoomGhostCallSet, value true with any other category gives
        /// AbsenceCallPersonnel, and value false gives the matching clear or complete type.
        /// </summary>
        private global::Logs.Enum.LogType GetLogTypeByStateAndValue(State cat, bool value)
        {
            global::Logs.Enum.LogType ret = global::Logs.Enum.LogType.None;
            switch (cat)
            {
                case State.alarm:
                    ret = value ? global::Logs.Enum.LogType.AbsenceCallPersonnel : global::Logs.Enum.LogType.AbsenceCallPersonnelComplete;

                    switch (this.Category)
                    {
                        case Ascom.Xmls.AscomCategory.GhostCall:
                            {
                                ret = value ? global::Logs.Enum.LogType.AscomNismRoomGhostCallSet : global::Logs.Enum.LogType.AscomNismRoomGhostCallClear;
                                break;
                            }
                    }
                    break;
                case State.assistenceCall:
                    ret = value ? global::Logs.Enum.LogType.AscomNismAssistenceCallOn : global::Logs.Enum.LogType.AscomNismAssistenceCallOff;
                    break;
                case State.medicalCall:
                    ret = value ? global::Logs.Enum.LogType.AscomNismMedicalCallOn : global::Logs.Enum.LogType.AscomNismMedicalCallOff;
                    break;
                case State.damage:
                    ret = value ? global::Logs.Enum.LogType.AscomNismDamageCallOn : global::Logs.Enum.LogType.AscomNismDamageCallOff;
                    break;
                case State.staffPresence:
                    ret = value ? global::Logs.Enum.LogType.AscomNismStaffPresenceCallOn : global::Logs.Enum.LogType.AscomNismStaffPresenceCallOff;
                    break;
                case State.assistencePresence:
                    ret = value ? global::Logs.Enum.LogType.AscomNismAssistencePresenceCallOn : global::Logs.Enum.LogType.AscomNismAssistencePresenceCallOff;
                    break;
                case State.techAlarm:
                    ret = value ? global::Logs.Enum.LogType.TechAlarmOn : global::Logs.Enum.LogType.TechAlarmOff;
                    break;
                case State.ForcedOpen:
                    ret = value ? global::Logs.Enum.LogType.ForcedOpenOn : global::Logs.Enum.LogType.ForcedOpenOff;
                    break;
                case State.service:
                    ret = value ? global::Logs.Enum.LogType.ServiceOn : global::Logs.Enum.LogType.ServiceOff;
                    break;
            }
            return ret;
        }
    }
}
