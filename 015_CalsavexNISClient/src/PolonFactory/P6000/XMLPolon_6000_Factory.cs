/*
 * Loads a Polon 6000 panel configuration from an XML file on a background thread, builds new
 * application objects from it, and gathers the panel's existing element hierarchy. SetRefer
 * supplies the target panel, object list, file path and configuration control before the read
 * starts. StartReadingConfigurationXML6000 then runs ReadConfigurationFromXML6000, which parses
 * the file and passes it to XMLPolon6000Builder together with ExitReadingFromXML6000 as a
 * cancellation check. The worker then collects the old elements through recursive child lookups
 * ordered by NewSort, and strips the panel's subtree from a copy of the object list. xml6000Thread
 * serves as the running marker: StopXMLThread sets stopReadingFromXML6000 and waits for the worker
 * side to clear xml6000Thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml;
using Calsavex.NIS.Client.Devices.PolonFactory.P6000;
using Calsavex.NIS.Common;
using Utilities;
using Utilities.Enums;

using LogsTools = Utilities.LogsTools;

namespace Calsavex.NIS.Client.PolonFactory.P6000
{
    public class XMLPolon_6000_Factory
    {
        /// <summary>
        /// Objects created by the builder on the most recent successful read; each such read
        /// replaces the list.
        /// </summary>
        public List<AppObject> newPolonAppObjects;
        public EventHandler LoadFromFileCompleted;
        public Polon6000DeviceConfigurationWindow polonConfWindow;
        /// <summary>
        /// Set to true on every start request; nothing in this class's read path sets it back to
        /// false.
        /// </summary>
        private bool wasReadingXML = false;

        public bool WasReadingXML
        {
            get
            {
                return wasReadingXML;
            }

            set
            {
                wasReadingXML = value;
            }
        }

        /// <summary>
        /// Must be called before a read starts, because ReadConfigurationFromXML6000,
        /// RemoveOldConfiguration and the child lookups all use these stored values.
        /// </summary>
        internal void SetRefer(AppObject objectToConfigure, List<AppObject> appObjects, string filename, ConfigDevices ConfigControl)
        {
            this.appObjects = appObjects;
            this.filename = filename;
            this.objectToConfigure = objectToConfigure;
            configControl = ConfigControl;
        }

        public string filename;
        private ConfigDevices configControl;

        public AppObject objectToConfigure;
        private List<AppObject> appObjects;
        /// <summary>
        /// Raised by StopXMLThread and consumed by ExitReadingFromXML6000 when the builder polls
        /// it.
        /// </summary>
        private bool stopReadingFromXML6000 = false;
        /// <summary>
        /// Stays non-null from start until the worker clears it; StopXMLThread waits on this
        /// reference rather than on the thread itself.
        /// </summary>
        public Thread xml6000Thread = null;
        public XMLPolon6000Builder polonBuilder;

        /// <summary>
        /// A thread is created only when none is recorded, so a call during a running read just
        /// sets WasReadingXML again.
        /// </summary>
        public void StartReadingConfigurationXML6000()
        {
            WasReadingXML = true;

            if (this.xml6000Thread == null)
            {
                this.xml6000Thread = new Thread(this.ReadConfigurationFromXML6000);
                this.xml6000Thread.IsBackground = true;
                this.xml6000Thread.Start();
            }
        }
        /// <summary>
        /// Blocks the caller by spinning until xml6000Thread becomes null. That happens when the
        /// builder polls ExitReadingFromXML6000 after the stop request, or when the worker finishes
        /// on any path.
        /// </summary>
        public void StopXMLThread()
        {
            if (xml6000Thread != null)
            {
                stopReadingFromXML6000 = true;
            }
            while (xml6000Thread != null)
            {
            }
        }
        /// <summary>
        /// Returns true once per stop request; it resets the flag and clears the thread reference
        /// so the loop in StopXMLThread can end.
        /// </summary>
        private bool ExitReadingFromXML6000()
        {
            if (stopReadingFromXML6000)
            {
                xml6000Thread = null;
                stopReadingFromXML6000 = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shared ending for the non-success paths: it hides the status window, calls
        /// ShowMessageWindow with null, and resets the stop flag and thread reference.
        /// </summary>
        private void CleanReadingFromXML6000()
        {
            configControl.HideStatusWindow();
            configControl.ShowMessageWindow(null);
            stopReadingFromXML6000 = false;
            xml6000Thread = null;
        }

        public void ReadConfigurationFromXML6000()
        {
            // Only Polon6000 targets are processed.
            if (objectToConfigure is Polon6000)
            {
                try
                {
                    long polonId = objectToConfigure.Id;
                    polonBuilder = new XMLPolon6000Builder();
                    XmlDocument xDoc = new XmlDocument();
                    xDoc.Load(filename);

                    // A file with no "system" element is not read any further and goes straight to
                    // cleanup.
                    if (xDoc.GetElementsByTagName("system").Count > 0)
                    {
                        XMLPolon6000SetupSystem xmlSetup = XMLPolon6000SetupSystem.CreateNew(xDoc);

                        // The flag is copied to the field before the throw so the catch block
                        // cleans up without logging.
                        if (xmlSetup.HasSerializationError)
                        {
                            HasSerializationError = xmlSetup.HasSerializationError;
                            throw new Exception();
                        }

                        // The builder receives ExitReadingFromXML6000 so it can check for a stop
                        // request while it creates objects.
                        newPolonAppObjects = polonBuilder.CreatePolon6000(objectToConfigure as Polon6000, xmlSetup, polonId, ExitReadingFromXML6000);

                        // Removal works on this copy, so appObjects stays intact for
                        // GetAllChildrenForParentId below.
                        List<AppObject> objectsFromDbToRemove = new List<AppObject>(appObjects);
                        PolonOldElements.Clear();
                        PolonOldElements.Add(objectToConfigure);
                        // The list is rebuilt on every read as the panel plus every descendant
                        // found through parent and logical-parent links.
                        PolonOldElements.AddRange(GetAllChildrenForParentId(objectToConfigure.Id));

                        List<AppObject> alloldAppObjects;
                        // NewSort only emits elements reachable by ParentId from the panel, so the
                        // panel is put back at the front if it is missing.
                        alloldAppObjects = NewSort(PolonOldElements, objectToConfigure.Id);
                        if (!alloldAppObjects.Any(x => x.Id == objectToConfigure.Id))
                            alloldAppObjects.Insert(0, objectToConfigure);

                        PolonOldElements = alloldAppObjects;
                        RemoveOldConfiguration(objectsFromDbToRemove);
                        objectsFromDbToRemove.AddRange(newPolonAppObjects);

                        // The success path resets the state directly and leaves the status and
                        // message windows untouched.
                        stopReadingFromXML6000 = false;
                        xml6000Thread = null;
                    }
                    else
                    {
                        CleanReadingFromXML6000();
                    }
                }
                catch (Exception ex)
                {

                    // Serialization errors end in cleanup only; any other exception is logged
                    // first.
                    if (HasSerializationError)
                    {
                        CleanReadingFromXML6000();
                    }
                    else
                    {
                        LogsTools.AddLog("ReadConfiguration6000FromXML:  " + ex.Message, LogSectionType.VIDEO_SERVER, LogsType.FatalError);
                        CleanReadingFromXML6000();
                    }
                }
            }
        }

        /// <summary>
        /// Builds a depth-first order. At each level, children are grouped by type in a fixed order
        /// (groups, zones, nodes, lines, modules, loop elements, inputs, outputs), each group
        /// sorted by its number. Every item is followed immediately by its own ordered subtree.
        /// Only ParentId links are followed, so elements reachable solely through LogicalParentID
        /// are dropped. Duplicate ids keep their first position.
        /// </summary>
        private List<AppObject> NewSort(List<AppObject> source, long id)
        {
            var nSortList = new List<AppObject>();
            List<AppObject> children = source.Where(x => x is SystemElem a && a.ParentId == id).ToList();
            List<AppObject> newList = new List<AppObject>();

            if (children != null)
            {
                var PolonGroups = children.OfType<Polon6000Group>().ToList();
                var PolonZones = children.OfType<Polon6000Zone>().OrderBy(x => x.Nb).ToList();
                var PolonNodes = children.OfType<Polon6000Node>().OrderBy(x => x.NodeNumber).ToList();
                // ModuleType is compared as a string, so for example "128" sorts before "16".
                var Modules = children.OfType<Polon6000CentralModule>().OrderBy(x => x.ModuleType).ThenBy(x => x.Nb).ToList();
                var LinesAndSlots = children.OfType<Polon6000Line>().OrderBy(x => x.LineType).ThenBy(a => a.Nb).ToList();
                // Lines are excluded here so they appear only in the earlier line group.
                var Loops = children.OfType<Polon6000BaseLinearElement>().Where(a => !(a is Polon6000Line)).OrderBy(x => x.LoopNb).ThenBy(x => x.Nb).ToList();
                var PolonOutputs = children.OfType<Polon6000Output>().OrderBy(x => x.OutNb).ToList();
                var PolonInputs = children.OfType<Polon6000Input>().OrderBy(x => x.InpNb).ToList();

                newList.AddRange(PolonGroups);
                newList.AddRange(PolonZones);
                newList.AddRange(PolonNodes);
                newList.AddRange(LinesAndSlots);
                newList.AddRange(Modules);
                newList.AddRange(Loops);
                newList.AddRange(PolonInputs);
                newList.AddRange(PolonOutputs);
            }

            foreach (AppObject item in newList)
            {
                // If an element is already present from an earlier subtree, it is not added again,
                // so the first placement wins.
                if (!nSortList.Any(x => x.Id == item.Id))
                {
                    nSortList.Add(item);
                }
                List<AppObject> childrenNew = NewSort(source, item.Id);

                if (childrenNew != null)
                {
                    foreach (AppObject child in childrenNew)
                    {
                        if (!nSortList.Any(x => x.Id == child.Id))
                        {
                            nSortList.Add(child);
                        }
                    }
                }
            }

            return nSortList;
        }

        /// <summary>
        /// Returns only direct ParentId children, grouped by type. The order here differs from
        /// NewSort (nodes before modules before zones, and modules and loop elements are sorted by
        /// Nb alone); NewSort later reorders the combined result.
        /// </summary>
        public List<AppObject> GetChildrenForCurrentElementId(long id)
        {
            List<AppObject> modules = appObjects.Where(x => x is SystemElem && ((SystemElem)x).ParentId == id).ToList();
            var PolonGroups = modules.OfType<Polon6000Group>().ToList();
            var Nodes = modules.OfType<Polon6000Node>().OrderBy(x => x.NodeNumber).ToList();
            var Modules = modules.OfType<Polon6000CentralModule>().OrderBy(x => x.Nb).ToList();
            var PolonZones = modules.OfType<Polon6000Zone>().OrderBy(x => x.Nb).ToList();
            var LinesAndSlots = modules.OfType<Polon6000Line>().OrderBy(x => x.Nb).ToList();
            var Loops = modules.OfType<Polon6000BaseLinearElement>().Where(a => !(a is Polon6000Line)).OrderBy(x => x.Nb).ToList();
            var PolonOutputs = modules.OfType<Polon6000Output>().OrderBy(x => x.OutNb).ToList();
            var PolonInputs = modules.OfType<Polon6000Input>().OrderBy(x => x.InpNb).ToList();
            List<AppObject> newList = new List<AppObject>();
            newList.AddRange(PolonGroups);
            newList.AddRange(Nodes);
            newList.AddRange(Modules);
            newList.AddRange(PolonZones);
            newList.AddRange(LinesAndSlots);
            newList.AddRange(Loops);
            newList.AddRange(PolonInputs);
            newList.AddRange(PolonOutputs);

            return newList;
        }

        /// <summary>
        /// Children linked through LogicalParentID instead of ParentId.
        /// </summary>
        public List<AppObject> GetLogicalChildrenForCurrentElementId(long id)
        {
            return appObjects.Where(x => x is IPolon6000LogicalChild && ((IPolon6000LogicalChild)x).LogicalParentID == id).ToList();
        }

        /// <summary>
        /// Returns the code string listed for each concrete module class, or an empty string for
        /// any other object.
        /// </summary>
        private string GetModuleType(AppObject ob)
        {
            string moduleType = "";
            if (ob is PolonPS60_6000)
            {
                moduleType = "16";
            }
            else if (ob is PolonMSR60_6000)
            {
                moduleType = "17";
            }
            else if (ob is PolonMCS60_6000)
            {
                moduleType = "18";
            }
            else if (ob is PolonMLD61_6000)
            {
                moduleType = "64";
            }
            else if (ob is PolonMLD62_6000)
            {
                moduleType = "65";
            }
            else if (ob is PolonMLK60_6000)
            {
                moduleType = "79";
            }
            else if (ob is PolonMKS60_6000)
            {
                moduleType = "80";
            }
            else if (ob is PolonMWS60_6000)
            {
                moduleType = "81";
            }
            else if (ob is PolonMWK60_6000)
            {
                moduleType = "82";
            }
            else if (ob is PolonMPK60_6000)
            {
                moduleType = "83";
            }
            else if (ob is PolonMPW61_6000)
            {
                moduleType = "128";
            }
            else if (ob is PolonMZP60_6000)
            {
                moduleType = "177";
            }
            return moduleType;
        }

        /// <summary>
        /// Collects descendants in post-order. For each direct child it adds that child's full
        /// subtree, then its logical children, then the child itself, skipping ids already present.
        /// Logical children are not descended into. Example: for panel P with module M, M's element
        /// E and M's logical child L, the result is [E, L, M].
        /// </summary>
        public List<AppObject> GetAllChildrenForParentId(long parentId)
        {
            var directChildren = GetChildrenForCurrentElementId(parentId);
            var allChildren = new List<AppObject>();
            foreach (AppObject appOb in directChildren)
            {
                // A module with no ModuleType gets one derived from its class. This changes the
                // shared object, so NewSort has a value to order modules by.
                if (appOb is Polon6000CentralModule && ((Polon6000CentralModule)appOb).ModuleType == null)
                {
                    ((Polon6000CentralModule)appOb).ModuleType = GetModuleType(appOb);
                }

                foreach (AppObject ch in GetAllChildrenForParentId(appOb.Id))
                {
                    if (!allChildren.Any(x => x.Id == ch.Id))
                    {
                        allChildren.Add(ch);
                    }
                }

                foreach (AppObject Lch in GetLogicalChildrenForCurrentElementId(appOb.Id))
                {
                    if (!allChildren.Any(x => x.Id == Lch.Id))
                    {
                        allChildren.Add(Lch);
                    }
                }

                if (!allChildren.Any(x => x.Id == appOb.Id))
                {
                    allChildren.Add(appOb);
                }
            }

            return allChildren;
        }

        /// <summary>
        /// Removes the object, then recursively removes everything whose ParentId or
        /// LogicalParentID points to it. The child list is computed after the removal, from
        /// whatever remains in the list.
        /// </summary>
        private void RemoveOldConfigurationByObj(List<AppObject> listAppObjects6000, AppObject ob)
        {
            listAppObjects6000.Remove(ob);
            var children = listAppObjects6000.Where(appOb => appOb is SystemElem && ((SystemElem)appOb).ParentId == ob.Id ||
                                                             appOb is IPolon6000LogicalChild && ((IPolon6000LogicalChild)appOb).LogicalParentID == ob.Id).ToList();

            if (children.Any())
            {
                foreach (AppObject ch in children)
                {
                    RemoveOldConfigurationByObj(listAppObjects6000, ch);
                }
            }
        }

        /// <summary>
        /// Slave6000 direct children of the panel are removed first, without their descendants.
        /// Every remaining direct child is then removed with its full subtree. Finally, every entry
        /// carrying the panel's id is removed.
        /// </summary>
        private void RemoveOldConfiguration(List<AppObject> listAppObjects6000)
        {
            List<AppObject> slaveAppObjects = listAppObjects6000.Where(appOb => appOb is Slave6000 && ((SystemElem)appOb).ParentId == objectToConfigure.Id).ToList();
            for (int x = 0; x < slaveAppObjects.Count; x++)
            {
                listAppObjects6000.Remove(slaveAppObjects[x]);
            }

            List<AppObject> modules = listAppObjects6000.Where(appOb => appOb is SystemElem && ((SystemElem)appOb).ParentId == objectToConfigure.Id).ToList();
            if (modules.Count() > 0)
            {
                foreach (var m in modules)
                {
                    RemoveOldConfigurationByObj(listAppObjects6000, m);
                }
            }

            listAppObjects6000.RemoveAll(x => x.Id == objectToConfigure.Id);
        }

        /// <summary>
        /// After a successful read, holds the panel first, followed by its subtree in NewSort
        /// order.
        /// </summary>
        public List<AppObject> PolonOldElements = new List<AppObject>();

        public void LogDebugInformation(string text)
        {
        }

        /// <summary>
        /// Set only from a parsed setup that reports a serialization error; the catch block uses it
        /// to choose between logging and cleaning up without a log entry.
        /// </summary>
        private bool HasSerializationError;
    }
}
