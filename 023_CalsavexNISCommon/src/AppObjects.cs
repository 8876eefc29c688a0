/*
 * Keeps the application's device objects in a concurrent dictionary keyed by Id. OnInstanceCreated
 * builds that dictionary from the deserialized list, and Save persists a snapshot of it through
 * the base class. Replace merges an incoming list: unknown Ids are added, differing objects get
 * the new properties copied in, and objects of the caller's owner type that are missing from the
 * list are deleted. RemoveAppObjects carries each deletion through to panels, scenarios,
 * personnel, priorities, connections and SNMP bindings. After each successful save a tree-ordered
 * snapshot is rebuilt and broadcast to all connections. ConnectAll starts a background loop that
 * retries connections every 10 s, and CommitAlarm acknowledges an alarm and its enclosing zone or
 * device once no member still has an active alarm program.
 */
namespace Calsavex.NIS.Common
{
    using Calsavex.NIS.Common.Essential.EF_XmlToDb;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Xml.Serialization;
    using Logs.Enum;
    using Calsavex.NIS.Common.Collections;
    using Calsavex.NIS.Common.Comunication;
    using Calsavex.NIS.Common.Helpers;
    using Calsavex.NIS.Common.P6000.ConfigurationUpdater;
    using Translation;
    using Utilities;
    using Utilities.Communication;
    using DorsaTor;
    using DorsaTor.Essential;
    using Torlaren.Integrations.Polon.P6000;
    using EF_XmlToDb = Essential.EF_XmlToDb;

    /// <summary>
    /// LAppObjects and Items share the backing list _appObjectList, which is what the XML
    /// serializer reads and writes. At runtime, lookups go through concurrentDictionaryAppObjects;
    /// AddAppObject and RemoveFromCollection change only the dictionary, not this list.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(AppObject))]
    public class AppObjects : ItemsConfigurationFromDataBase<AppObjects, AppObject, DeviceXmlConfiguration>
    {
        /// <summary>
        /// Guards Replace. It is taken with Monitor.TryEnter, so a second concurrent Replace
        /// returns false at once instead of waiting.
        /// </summary>
        private readonly object replaceLock = new object();
        private List<AppObject> _appObjectList;

        #region Public Members

        public AppObjects()
        {
        }

        /// <summary>
        /// This is the serialized name of the list. ExcludeNewDevicesForGroups also reads it to
        /// tell which Ids in a snapshot are new.
        /// </summary>
        public List<AppObject> LAppObjects
        {
            get { return _appObjectList; }
            set { _appObjectList = value; }
        }

        /// <summary>
        /// Marked XmlIgnore so the shared list is not written a second time under this name.
        /// </summary>
        [XmlIgnore]
        public override List<AppObject> Items
        {
            get
            {
                return _appObjectList;
            }
            set
            {
                _appObjectList = value;
            }
        }

        protected override bool UseTypes
        {
            get
            {
                return true;
            }
        }


        /// <summary>
        /// The runtime registry. It stays null until OnInstanceCreated builds it, so Collection and
        /// every lookup below need that call to have run first.
        /// </summary>
        ConcurrentDictionary<long, AppObject> concurrentDictionaryAppObjects;

        /// <summary>
        /// ConcurrentDictionary.Values returns a snapshot. Each read of this property is therefore
        /// a fixed copy: adds and removes that happen during enumeration neither disturb it nor
        /// appear in it.
        /// </summary>
        [XmlIgnore]
        public IEnumerable<AppObject> Collection
        {
            get
            {
                return concurrentDictionaryAppObjects.Values.AsEnumerable();
            }
        }

        /// <summary>
        /// Ordered by ascending Id. GetSortedAppObjectsByTree uses it as input when building the
        /// tree.
        /// </summary>
        [XmlIgnore]
        public IEnumerable<AppObject> SortedCollection
        {
            get
            {
                return Collection.OrderBy(x => x.Id);
            }
        }

        /// <summary>
        /// Cached result of GetSortedAppObjectsByTree. It is refreshed in OnInstanceCreated and
        /// after each successful Save, and it is the payload of the AppObjectsAdded broadcast.
        /// </summary>
        [XmlIgnore]
        public IEnumerable<AppObject> SortedCollectionByTree { get; private set; }

        /// <summary>
        /// Runs under SyncRoot and persists a snapshot of the dictionary, not the Items list. Only
        /// when base.Save succeeds is the tree order rebuilt and sent to every connection. On
        /// failure, clients get no message and the cached order stays as it was.
        /// </summary>
        public override bool Save()
        {
            lock (SyncRoot)
            {
                System.Console.WriteLine("saving appobjects " + System.DateTime.Now.ToString());
                var t = this.Collection.ToList();
                this.ExcludeNewDevicesForGroups(t);
                var saved = base.Save(t);
                if (saved)
                {
                    this.SortedCollectionByTree = GetSortedAppObjectsByTree();
                    KernelFactory.Instance.Connections.SendToAll(MessageType.AppObjectsAdded, this.SortedCollectionByTree);
                }

                System.Console.WriteLine("saved appobjects " + System.DateTime.Now.ToString());

                return saved;
            }
        }

        private void ExcludeNewDevicesForGroups(List<AppObject> objects)
        {
            // Ids present in the snapshot but absent from LAppObjects count as new. For example,
            // with LAppObjects holding Ids {1,2} and the snapshot {1,2,5}, only object 5 is passed
            // on. The Where is lazy, so the test runs while GroupsWithUsers enumerates it.
            var newOb = objects.Where(x => !this.LAppObjects.Exists(y => y.Id == x.Id));
            GroupsWithUsers.Instance.ExcludeNewDevicesForGroups(newOb);
        }

        /// <summary>
        /// The list overload is blocked from outside. Persistence goes only through the
        /// parameterless Save, which hands its own snapshot to base.Save.
        /// </summary>
        public override bool Save(List<AppObject> newItems)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Each call starts another restorer loop, and the loop never ends.
        /// </summary>
        public void ConnectAll()
        {
            StartConnectionRestorer();
        }

        #endregion Public Members

        #region Private Members

        private void StartConnectionRestorer()
        {
            // LongRunning asks the scheduler for a dedicated thread, because ConnectionRestorer
            // never returns.
            Task.Factory.StartNew(ConnectionRestorer, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Every 10 s this starts a parallel pass over all CommonSystem objects and does not wait
        /// for it. A slow pass can still be running when the next one starts; TryConnectIfShoudBe
        /// skips systems whose lock is already held.
        /// </summary>
        private void ConnectionRestorer()
        {
            while (true)
            {
                Task.Run(() => Parallel.ForEach(Collection.OfType<CommonSystem>(), x => TryConnectIfShoudBe(x)));
                Thread.Sleep(10000);
            }
        }

        private void TryConnectIfShoudBe(CommonSystem commonSystem)
        {
            // A system that is busy, whether in an earlier pass or elsewhere under its SyncRoot,
            // is skipped until the next cycle instead of blocking a worker. Exceptions are logged
            // so one failing system does not abort Parallel.ForEach for the others.
            if (Monitor.TryEnter(commonSystem.SyncRoot))
            {
                try
                {
                    commonSystem.ConnectIfShoudBe();
                }
                catch (Exception e)
                {
                    LogsTools.AddLogToFile(e.ToString());
                }
                finally
                {
                    Monitor.Exit(commonSystem.SyncRoot);
                }
            }
        }

        /// <summary>
        /// Returns direct children only, matched on ParentId. Grandchildren and logical children
        /// are not included.
        /// </summary>
        public List<T> GetSystemElemsOfType<T>(long parentId) where T : SystemElem
        {
            return Collection
            .OfType<T>()
            .Where(x => x.ParentId == parentId)
            .ToList();
        }

        /// <summary>
        /// Returns a new list typed as AppObject. Callers such as CommitAlarmForDevice may append
        /// to it without touching the registry.
        /// </summary>
        public List<AppObject> GetAppObjectsForParentId(long parentId)
        {
            return GetSystemElemsOfType<SystemElem>(parentId)
                .ToList<AppObject>();
        }

        /// <summary>
        /// Matches on ILogicalChild.LogicalParentID, which is independent of the physical ParentId
        /// chain.
        /// </summary>
        public List<AppObject> GetAllChildrenForLogicalParent(long Id)
        {
            return Collection
                .Where(appObject => appObject is ILogicalChild && (appObject as ILogicalChild).LogicalParentID == Id)
                .ToList();
        }

        /// <summary>
        /// Same filter as above, but for the IPolon6000LogicalChild interface and its
        /// LogicalParentID.
        /// </summary>
        public List<AppObject> GetAllPolon6000ChildrenForLogicalParent(long Id)
        {
            return Collection
                .Where(appObject => appObject is IPolon6000LogicalChild && (appObject as IPolon6000LogicalChild).LogicalParentID == Id)
                .ToList();
        }

        /// <summary>
        /// Returns an empty list, never null, when there are no logical children or none are of
        /// type T.
        /// </summary>
        public List<T> GetAllChildrenForLogicalParentOfType<T>(long Id) where T : SystemElem
        {
            var val = new List<T>();
            var appOb = GetAllChildrenForLogicalParent(Id);
            if (appOb != null && appOb.Count > 0)
            {
                val = appOb.OfType<T>().ToList();
            }
            return val;
        }

        /// <summary>
        /// Uses the same predicate as GetAllChildrenForLogicalParent.
        /// </summary>
        public List<AppObject> GetLogicalChildrenForCurrentElementId(long id)
        {
            return Collection
                .Where(x => x is ILogicalChild && ((ILogicalChild)x).LogicalParentID == id)
                .ToList();
        }

        /// <summary>
        /// Maps a module class to a fixed code string, testing the types in the order written. It
        /// returns an empty string when none matches. GetAllChildrenForParentId uses it to fill a
        /// missing ModuleType.
        /// </summary>
        string GetModuleType(AppObject ob)
        {
            string val = "";
            if (ob is PolonPS60_6000)
            {
                val = "16";
            }
            else if (ob is PolonMSR60_6000)
            {
                val = "17";
            }
            else if (ob is PolonMCS60_6000)
            {
                val = "18";
            }
            else if (ob is PolonMLD61_6000)
            {
                val = "64";
            }
            else if (ob is PolonMLD62_6000)
            {
                val = "65";
            }
            else if (ob is PolonMLK60_6000)
            {
                val = "79";
            }
            else if (ob is PolonMKS60_6000)
            {
                val = "80";
            }
            else if (ob is PolonMWS60_6000)
            {
                val = "81";
            }
            else if (ob is PolonMWK60_6000)
            {
                val = "82";
            }
            else if (ob is PolonMPK60_6000)
            {
                val = "83";
            }
            else if (ob is PolonMPW61_6000)
            {
                val = "128";
            }
            else if (ob is PolonMZP60_6000)
            {
                val = "177";
            }
            return val;
        }

        /// <summary>
        /// Depth-first walk of the ParentId tree. For each direct child it adds the child's whole
        /// subtree, then the child's logical children, then the child itself, skipping Ids already
        /// present. Example: parent 1 has child 2, 2 has child 3, and 4 is a logical child of 2;
        /// the result is [3,4,2]. The starting parent and its own logical children are not
        /// included. Each duplicate check scans the result list.
        /// </summary>
        public List<AppObject> GetAllChildrenForParentId(long parentId)
        {
            var appObjects = this.GetAppObjectsForParentId(parentId);

            List<AppObject> appObjectsResult = new List<AppObject>();
            foreach (var appOb in appObjects)
            {
                // Side effect of the walk: a central module with a null ModuleType gets one here.
                // An empty-string result is not null, so GetModuleType is not asked again for that
                // module.
                if(appOb is Polon6000CentralModule)
                {
                    if (((Polon6000CentralModule)appOb).ModuleType == null)
                    {
                        ((Polon6000CentralModule)appOb).ModuleType = GetModuleType(appOb);
                    }
                }
                var children = GetAllChildrenForParentId(appOb.Id);
                foreach(var ch in children)
                {
                    if (!appObjectsResult.Any(x => x.Id == ch.Id))
                    {
                        appObjectsResult.Add(ch);
                    }
                }
                var logocalChildren = GetLogicalChildrenForCurrentElementId(appOb.Id);
                foreach (var Lch in logocalChildren)
                {
                    if (!appObjectsResult.Any(x => x.Id == Lch.Id))
                    {
                        appObjectsResult.Add(Lch);
                    }
                }
                if (!appObjectsResult.Any(x => x.Id==appOb.Id))
                {
                    appObjectsResult.Add(appOb);
                }
            }

            return appObjectsResult;

        }

        /// <summary>
        /// First throws InvalidOperationException when no zone has this Id.
        /// </summary>
        public Polon6000Zone GetPolon6000ZoneById(long id)
        {
            return Collection
                .OfType<Polon6000Zone>()
                .Where(x => x != null && x.Id == id)
                .First();
        }

        /// <summary>
        /// Only types 4100, 4500 and 4900 are considered. The MasterId != 0 test means a masterId
        /// of 0 never matches. Returns null when no central fits.
        /// </summary>
        public Polon GetPolonCentral(int nb, long masterId)
        {
            return Collection
                .OfType<Polon>()
                .Where(x => x is Polon4100 || x is Polon4500 || x is Polon4900)
                .Where(x => x.CentNb == nb && x.MasterId != 0 && x.MasterId == masterId)
                .FirstOrDefault();
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, the filter keeps centrals on this
        /// transmission, or centrals with no transmission (0) under this master. The transmission
        /// central itself is then dropped. The query is lazy and runs again on each enumeration.
        /// </summary>
        public IEnumerable<Polon> GetPolonCentralsInNetwork(long masterId, long transmisionId)
        {
            return Collection
                .OfType<Polon>()
                .Where(x => x is Polon4100 || x is Polon4500 || x is Polon4900)
                .Where(x => x.TransmisionId == transmisionId ||
                        x.TransmisionId == 0 && x.MasterId == masterId)
                .Where(x => !x.TransmissionCentral);
        }

        /// <summary>
        /// Loops only while the key is present and stops once TryGetValue succeeds. An absent key,
        /// or one removed concurrently, gives null.
        /// </summary>
        public AppObject GetAppObjectById(long id)
        {
            AppObject appOb = null;
            while (this.concurrentDictionaryAppObjects.ContainsKey(id))
            {
                if (this.concurrentDictionaryAppObjects.TryGetValue(id, out appOb))
                    break;
            }

            return appOb;
        }

        /// <summary>
        /// Walks up ParentId until it reaches a Polon6000, which is returned, or another Polon or a
        /// missing parent, which both give null. A non-Polon6000 Polon passed in directly also
        /// gives null. The input and each ancestor visited must be SystemElem, or the cast throws
        /// InvalidCastException.
        /// </summary>
        public Polon6000 FindPolon6000(AppObject appObject)
        {
            if (appObject == null)
                return null;

            if (appObject is Polon6000)
                return (Polon6000)appObject;

            if (appObject is Polon)
                return null;

            var val = default(Polon6000);

            var sys = default(SystemElem);

            AppObject pl6000 = appObject;

            do
            {
                sys = (SystemElem)pl6000;

                pl6000 = GetAppObjectById(sys.ParentId);

            } while (!(pl6000 is Polon) && pl6000 != null && !(pl6000 is Polon6000));

            if (pl6000 is Polon6000)
            {
                val = (Polon6000)pl6000;
            }
            else
            {
                val = null;
            }

            return val;
        }

        /// <summary>
        /// Climbs ParentId while the ancestor is a SystemElem. The first ancestor that is not a
        /// SystemElem is returned only if it is a CommonSystem; a missing parent or any other type
        /// gives null. A CommonSystem or a non-SystemElem input returns null at once.
        /// </summary>
        public AppObject FindRoot(AppObject appObject)
        {

            if ((appObject is CommonSystem) || !(appObject is SystemElem))
                return null;


            var sys = default(SystemElem);
            AppObject pl6000 = appObject;

            do
            {
                sys = (SystemElem)pl6000;

                pl6000 = GetAppObjectById(sys.ParentId);

            } while (pl6000 != null && pl6000 is SystemElem);

            if (!(pl6000 is CommonSystem))
            {
                return null;
            }
            else
            {
                return pl6000;
            }
        }

        /// <summary>
        /// If the Id is already registered the loop exits without storing anything, so the existing
        /// object is kept and the new one is dropped.
        /// </summary>
        public void AddAppObject(AppObject ob)
        {
            while (!this.concurrentDictionaryAppObjects.ContainsKey(ob.Id))
            {
                if (this.concurrentDictionaryAppObjects.TryAdd(ob.Id, ob))
                    break;
            }
        }

        /// <summary>
        /// Appends to objectsToDelete in place the StentofonInput and StentofonOutput objects whose
        /// ParentId is a deleted station. The stations are copied to a list first, so appending
        /// inside the loop does not modify the sequence being iterated. RemoveAppObjects calls this
        /// after RemoveFromCollection and the panel step, so the appended children reach only the
        /// later steps.
        /// </summary>
        private void AddRemovedStentofonStationsInputsAndOutputsToDelete(List<AppObject> objectsToDelete)
        {
            var stentofonStations = objectsToDelete.OfType<StentofonStation>().ToList();

            foreach (StentofonStation station in stentofonStations)
            {
                foreach (var input in Collection.OfType<StentofonInput>())
                {
                    if (input.ParentId == station.Id)
                    {
                        objectsToDelete.Add(input);
                    }
                }
                foreach (var output in Collection.OfType<StentofonOutput>())
                {
                    if (output.ParentId == station.Id)
                    {
                        objectsToDelete.Add(output);
                    }
                }
            }
        }

        /// <summary>
        /// Covers the whole subtree through GetAllChildrenForParentId, filtered to T, not just the
        /// direct children.
        /// </summary>
        public IEnumerable<T> GetChildren<T>(AppObject parent) where T : AppObject
        {
            return GetAllChildrenForParentId(parent.Id).OfType<T>();
        }

        /// <summary>
        /// For every device element on every panel that belongs to a changed object, copies the new
        /// properties into the element's bound _AppObject when there is one. Panels are saved once,
        /// and only if at least one element matched; changedElems is used only for that count.
        /// </summary>
        private void SavePanelsWithChangedElements(IEnumerable<AppObject> objectsToChange)
        {
            var saveRequired = false;
            foreach (var panel in Panels.Instance.LPanels)
            {
                List<VisualElement> changedElems = new List<VisualElement>();
                foreach (DeviceElement el in panel.GetElementsOfType<DeviceElement>())
                {
                    foreach (var a in objectsToChange)
                    {
                        if (el.ElementIsOwnedOfDevice(a))
                        {
                            if (el._AppObject != null)
                            {
                                el._AppObject.CopyPropFromObject(a);
                            }
                            changedElems.Add(el);
                        }
                    }
                }
                if (changedElems.Count > 0)
                {
                    saveRequired = true;
                }
            }

            if (saveRequired)
            {
                Panels.Instance.Save();
            }
        }

        /// <summary>
        /// Returns the panels that need a change notification. A panel qualifies when it had bound
        /// elements to delete, or when any QUASAREN is among the deleted objects, even if it had no
        /// bound elements. Panels are saved once at the end.
        /// </summary>
        private List<Panel> GetPanelsToSendChangeNotificationAndRemoveElementsFromPanel(IEnumerable<AppObject> objectsToDelete, List<AppObject> Polon6000deleted, List<Polon6000PreparedElement> Polon6000Changed)
        {
            var resultPanelContainer = new List<Panel>();
            var saveRequired = false;
            foreach (var panel in Panels.Instance.LPanels)
            {
                List<VisualElement> toDelete = new List<VisualElement>();
                // Each element is tested against every deleted object, so an element owned by two
                // of them is added to toDelete twice.
                foreach (DeviceElement el in panel.GetElementsOfType<DeviceElement>())
                {
                    foreach (var a in objectsToDelete)
                    {
                        if (el.ElementIsOwnedOfDevice(a))
                        {
                            toDelete.Add(el);
                        }
                    }
                }
                if (NeedToDeleteElemetsAndSendPanelChangeNotification(objectsToDelete, toDelete))
                {
                    saveRequired = true;
                    Stopwatch stopwatch1 = new Stopwatch();
                    stopwatch1.Start();
                    panel.DeleteElements(toDelete, Polon6000deleted, Polon6000Changed);
                    System.Console.WriteLine("Full Delete " + stopwatch1.ElapsedMilliseconds);
                    stopwatch1.Stop();
                    // Group restrictions are keyed by visual element Id, so they are cleared here,
                    // right after the elements leave the panel.
                    this.RemoveGroupRestrictionsForVisualElement(toDelete);
                    resultPanelContainer.Add(panel);
                }
            }
            if (saveRequired)
            {
                Panels.Instance.Save();
            }
            return resultPanelContainer;
        }

        /// <summary>
        /// Asks every group to drop a restriction for each element. GroupsWithUsers is saved once,
        /// and only if some group reported a removal.
        /// </summary>
        private void RemoveGroupRestrictionsForVisualElement(List<VisualElement> elements)
        {
            bool doSave = false;
            foreach (var element in elements)
            {
                foreach (var group in GroupsWithUsers.Instance.LGroupsWithUsersList)
                {
                    if (group.RemoveRestriction(element.Id))
                        doSave = true;
                }
            }
            if(doSave)
            {
                GroupsWithUsers.Instance.Save();
            }

        }
        private bool NeedToDeleteElemetsAndSendPanelChangeNotification(IEnumerable<AppObject> objectsToDelete, List<VisualElement> elementsToDelete)
        {
            return objectsToDelete.Any(x => x is QUASAREN) || elementsToDelete.Count > 0;
        }

        /// <summary>
        /// Broadcasts the list as given. RemoveAppObjects calls this unconditionally, so an empty
        /// list is also sent.
        /// </summary>
        private void SendPanelChangeNotification(List<Panel> p)
        {
            KernelFactory.Instance.Connections.SendToAll(MessageType.PanelsCfg, p);
        }

        /// <summary>
        /// For IPolon6000Element objects with a packet, commands are removed only when the packet
        /// marks that same element Deleted. For example, an element listed as Changed keeps its
        /// commands. Other objects, or any object when there is no packet, always have their
        /// commands removed. ActionTriggers is saved once, if anything was removed.
        /// </summary>
        private void RemoveFromScenarios(IEnumerable<AppObject> objectsToDelete, AppObjectsPolon6000Packet polonPacket = null)
        {
            bool doSave = false;
            foreach (AppObject ob in objectsToDelete)
            {
                if (ob is IPolon6000Element)
                {
                    if (polonPacket != null)
                    {
                        if (polonPacket.PreparedElements.Where(x => x.DeviceElement != null && x.DeviceElement.Id == ob.Id && x.ActionForElement == Polon6000DeviceAction.Deleted).FirstOrDefault() != null)
                        {
                            if (ActionTriggers.Instance.RemoveAppObjectCommands(ob.Id))
                            {
                                doSave = true;
                            }
                        }
                    }
                    else
                    {
                        if (ActionTriggers.Instance.RemoveAppObjectCommands(ob.Id))
                        {
                            doSave = true;
                        }
                    }
                }
                else
                {
                    if (ActionTriggers.Instance.RemoveAppObjectCommands(ob.Id))
                    {
                        doSave = true;
                    }
                }
            }
            if (doSave)
            {
                ActionTriggers.Instance.Save();
            }
        }

        /// <summary>
        /// Only IPermission objects are asked to drop their personnel links. Persons is saved if
        /// any of them reports a change.
        /// </summary>
        private void RemoveFromPersonel(IEnumerable<AppObject> objectsToDelete)
        {
            bool doSave = false;
            foreach (AppObject ob in objectsToDelete)
            {
                if (ob is IPermission)
                {
                    if ((ob as IPermission).RemovePersonel())
                    {
                        doSave = true;
                    }
                }
            }
            if (doSave)
            {
                Persons.Instance.Save();
            }
        }

        /// <summary>
        /// Applies the same packet rule as RemoveFromScenarios, but removes entries from the shared
        /// priorities list in place. A null list skips the step entirely. The counts returned by
        /// RemoveAll are summed, and the priorities are saved only when the sum is above zero.
        /// </summary>
        private void RemoveFromPriorities(IEnumerable<AppObject> objectsToDelete, AppObjectsPolon6000Packet polon6000Packet)
        {
            var prioritiesList = AppObjectsPriorities.Instance.LAppObjectsPriorities;

            if (prioritiesList != null)
            {
                int removed = 0;
                foreach (AppObject ob in objectsToDelete)
                {
                    if (ob is IPolon6000Element)
                    {
                        if (polon6000Packet != null)
                        {
                            if (polon6000Packet.PreparedElements.Where(x => x.DeviceElement != null && x.DeviceElement.Id == ob.Id && x.ActionForElement == Polon6000DeviceAction.Deleted).FirstOrDefault() != null)
                            {
                                removed += prioritiesList.RemoveAll(x => x.ElementID == ob.Id);
                            }
                        }
                        else
                        {
                            removed += prioritiesList.RemoveAll(x => x.ElementID == ob.Id);
                        }
                    }
                    else
                    {
                        removed += prioritiesList.RemoveAll(x => x.ElementID == ob.Id);
                    }
                }

                if (removed > 0)
                    AppObjectsPriorities.Instance.Save();
            }
        }

        /// <summary>
        /// Removes each Id from the registry. For a QUASAREN it also drops that Id's device
        /// counter. It ends with Save, which takes SyncRoot, persists the smaller set and
        /// broadcasts the new tree order.
        /// </summary>
        private void RemoveFromCollection(IEnumerable<AppObject> objectsToDelete)
        {
            foreach (AppObject ob in objectsToDelete)
            {
                while (this.concurrentDictionaryAppObjects.ContainsKey(ob.Id))
                {
                    AppObject appOb;
                    if (this.concurrentDictionaryAppObjects.TryRemove(ob.Id, out appOb))
                    {
                        if (ob is QUASAREN)
                            KernelFactory.Instance.Torlaren.DeviceCounters.Remove(ob.Id);
                        break;
                    }
                }
            }

            this.Save();
        }

        /// <summary>
        /// Disconnects all deleted CommonSystem objects in parallel and waits for all of them. Only
        /// then is every deleted object marked not connected. If any Disconnect throws, WaitAll
        /// raises an AggregateException and the state loop is not reached.
        /// </summary>
        private void DisconnectRemovedObjects(IEnumerable<AppObject> objectsToDelete)
        {
            var discTasks = new List<Task>();

            foreach (CommonSystem commonSystem in objectsToDelete.OfType<CommonSystem>())
            {
                // Local copy captured by the lambda, one per iteration.
                var cSystem = commonSystem;
                var discTask = new Action(() => { cSystem.Disconnect(); });
                discTasks.Add(Task.Run(discTask));
            }

            var tasksForAll = discTasks.ToArray();
            Task.WaitAll(tasksForAll);

            foreach (var ob in objectsToDelete)
            {
                KernelFactory.Instance.SetState(ob, State.connected, false);
            }
        }

        private void RemoveFromCategories(List<AppObject> objectsToDelete)
        {
            foreach (var appOb in objectsToDelete)
            {
            }
        }

        /// <summary>
        /// Unbinds each SNMP trap-receiving device from the listener on its TrapPort, so traps are
        /// no longer routed to it.
        /// </summary>
        private void RemoveFromSNMPTraps(List<AppObject> objectsToDelete)
        {
            List<AppObject> SNMPTrap = objectsToDelete.Where(x => x is ISNMPTrapReceivingDevice).ToList();
            if (SNMPTrap != null && SNMPTrap.Any())
            {
                foreach (AppObject ob in SNMPTrap)
                {
                    if (ob is ISNMPTrapReceivingDevice)
                    {
                        SNMPListener.Instance.RemoveDeviceFromListenerBinding(((ISNMPTrapReceivingDevice)ob).TrapPort, (ISNMPTrapReceivingDevice)ob);
                    }
                }
            }
        }


        /// <summary>
        /// An empty list does nothing. With a packet, the Deleted elements' DeviceElement objects
        /// and the Changed prepared elements are extracted first and passed to the panel step. The
        /// registry is cleared and saved before panels are updated and notified; the other
        /// references are cleaned after that.
        /// </summary>
        internal void RemoveAppObjects(List<AppObject> objectsToDelete, AppObjectsPolon6000Packet polonPacket = null)
        {
            if (objectsToDelete.Count > 0)
            {
                var deletedOriginalP6000Objects = new List<AppObject>();
                var changedOriginalP6000Objects = new List<Polon6000PreparedElement>();
                if (polonPacket != null)
                {
                    deletedOriginalP6000Objects = polonPacket.PreparedElements
                               .Where(x => x.ActionForElement == Polon6000DeviceAction.Deleted)
                               .Select(x => x.DeviceElement)
                               .ToList();
                    changedOriginalP6000Objects = polonPacket.PreparedElements
                        .Where(x => x.ActionForElement == Polon6000DeviceAction.Changed)
                        .ToList();
                }
                RemoveFromCollection(objectsToDelete);
                var panelsToUpdate = GetPanelsToSendChangeNotificationAndRemoveElementsFromPanel(objectsToDelete, deletedOriginalP6000Objects, changedOriginalP6000Objects);
                SendPanelChangeNotification(panelsToUpdate);
                this.AddRemovedStentofonStationsInputsAndOutputsToDelete(objectsToDelete);
                this.RemoveFromScenarios(objectsToDelete, polonPacket);
                this.RemoveFromPersonel(objectsToDelete);
                this.RemoveFromPriorities(objectsToDelete, polonPacket);
                this.DisconnectRemovedObjects(objectsToDelete);
                this.RemoveFromSNMPTraps(objectsToDelete);
                this.RemoveFromCategories(objectsToDelete);
                this.RemoveQUASAREN(objectsToDelete);
            }
        }

        /// <summary>
        /// ToList never returns null, so QUASARENRemoved is sent on every call, with an empty list
        /// when no QUASAREN was deleted.
        /// </summary>
        private void RemoveQUASAREN(List<AppObject> objectsToDelete)
        {
            List<QUASAREN> quasaren = objectsToDelete.OfType<QUASAREN>().ToList();
            if (quasaren != null)
            {
                KernelFactory.Instance.Connections.SendToAll(MessageType.QUASARENRemoved, quasaren);
            }
        }

        /// <summary>
        /// Ignored without notice when the Id is unknown, the license has expired, the object is
        /// not connected, or the order is null.
        /// </summary>
        public void DoCommand(Order order, long appObjectId)
        {
            var appOb = this.GetAppObjectById(appObjectId);
            if (appOb != null && !appOb.IsLicenseExpired && appOb.IsConnected && order != null)
            {
                appOb.DoCommand(order);
            }
        }

        /// <summary>
        /// Returns false without waiting if another Replace holds replaceLock. It also returns
        /// false if an exception is caught, which is logged. The lock is released in finally on
        /// both paths.
        /// </summary>
        public bool Replace(IEnumerable<AppObject> list, string userName, Calsavex.NIS.Common.ClientSide.ClientType clientType, AppObjectsPolon6000Packet polonPacket = null)
        {
            if (Monitor.TryEnter(replaceLock))
            {
                try
                {
                    var changed = new List<AppObject>();
                    var configurationHasChangedEventsManager = new ConfigurationHasChangedEventsManager();
                    var objectsToAdd = new List<AppObject>();
                    foreach (var ob in list)
                    {
                        // Each incoming object is matched to the registry by Id. An Id not found
                        // is queued for adding and skips the change check.
                        var appOb = this.GetAppObjectById(ob.Id);
                        if (appOb == null)
                        {
                            objectsToAdd.Add(ob);
                            continue;
                        }
                        if (appOb.CompareTo(ob) != 0)
                        {
                            // Called before CopyPropFromObject, while appOb still holds the old
                            // values, so the listener receives both the old and the new settings.
                            SNMPListener.Instance.ChangeSNMPDeviceSettings(appOb, ob);
                            appOb.CopyPropFromObject(ob);
                            // Clients receive the incoming object. The registry keeps its own
                            // instance, now updated by the copy above.
                            KernelFactory.Instance.Connections.SendToAll(MessageType.AppObjectChanged, ob);

                            configurationHasChangedEventsManager.ChangedElement(appOb, ConfigurationChangeTypeFlag.Changed);
                            changed.Add(appOb);
                            LogDebugInformation($"{"Replace"}: [{ob.Id}] - {ob.Name}");
                        }
                    }

                    // Added after the change loop. The new objects are in Collection during the
                    // delete scan but are not deleted, because their Ids are in the list.
                    AddAppObjects(objectsToAdd, configurationHasChangedEventsManager);

                    var objectsToDelete = new List<AppObject>();
                    foreach (var ao in this.Collection)
                    {
                        // Deletion is limited to objects owned by this client type, or covers
                        // everything when clientType is None. For example, a client of type A that
                        // leaves out Id 7 owned by type B does not delete it. The list is
                        // re-enumerated for each registry object.
                        if (ao.Owner == clientType || clientType == Calsavex.NIS.Common.ClientSide.ClientType.None)
                        {
                            if (list.Where(ob => ob.Id == ao.Id).Count() == 0)
                            {
                                objectsToDelete.Add(ao);
                                LogDebugInformation($"{"To delate"}: [{ao.Id}] - {ao.Name} -> {ao.GetType().ToString()}");
                                configurationHasChangedEventsManager.ChangedElement(ao, ConfigurationChangeTypeFlag.Deleted);
                            }
                        }
                    }

                    // Runs while the deleted objects are still registered. Every registered object
                    // loses StreamIds that point to a deleted Id.
                    this.RemoveStreamIds(objectsToDelete);
        
                    this.RemoveAppObjects(objectsToDelete, polonPacket);

                    // Device-level log entries are written only for deleted CommonSystem objects.
                    // The user name is included when one is given.
                    foreach (var item in objectsToDelete.OfType<CommonSystem>())
                    {
                        configurationHasChangedEventsManager.DeletedDevice(item);
                        if (!String.IsNullOrEmpty(userName))
                        {
                            KernelFactory.Instance.AddLog(new AppLog(LogType.OBJECTS, item.Name + " : " + dictionary.Instance["Device was removed by user:"] + " " + userName));
                        }
                        else KernelFactory.Instance.AddLog(new AppLog(LogType.OBJECTS, item.Name + " : " + dictionary.Instance["Device was removed"]));
                    }

                    configurationHasChangedEventsManager.FireEvents();

                    // Saves when anything was added, changed or deleted; RemoveAppObjects has
                    // already saved once when there were deletions. Commands and panels are
                    // refreshed only for changed objects.
                    if (objectsToAdd.Count > 0 || changed.Count > 0 || objectsToDelete.Count > 0)
                    {
                        this.Save();
                        if (changed.Count > 0)
                        {
                            foreach (var appOb in changed)
                            {
                                ActionTriggers.Instance.UpdateAppObjectCommands(appOb);
                            }
                            this.SavePanelsWithChangedElements(changed);
                        }
                    }

                    // Not awaited. Replace returns true without waiting for Load, Reload and
                    // Unload, which run on the thread pool.
                    Task.Run(() => { this.OnSaved(objectsToAdd, changed, objectsToDelete); });

                    return true;
                }
                catch (Exception e)
                {
                    LogsTools.AddLogToFile(e.ToString());
                }
                finally
                {
                    Monitor.Exit(replaceLock);
                }
            }

            return false;
        }

        /// <summary>
        /// Registers each new object and records an Added change before any SNMP binding is made.
        /// Trap-receiving devices are then bound to their TrapPort.
        /// </summary>
        private void AddAppObjects(List<AppObject> objectsToAdd, ConfigurationHasChangedEventsManager configurationHasChangedEventsManager)
        {
            foreach (var ob in objectsToAdd)
            {
                this.AddAppObject(ob);
                configurationHasChangedEventsManager.ChangedElement(ob, ConfigurationChangeTypeFlag.Added);
                LogDebugInformation($"{"Add"}: [{ob.Id}] - {ob.Name}");
            }

            if (objectsToAdd.Any(x => x is ISNMPTrapReceivingDevice))
            {
                foreach (AppObject ob in objectsToAdd)
                {
                    if (ob is ISNMPTrapReceivingDevice)
                    {
                        SNMPListener.Instance.AddDeviceToListenerBinding(((ISNMPTrapReceivingDevice)ob).TrapPort, (ISNMPTrapReceivingDevice)ob);
                    }
                }
            }
        }

        /// <summary>
        /// Acknowledges the parent's alarm only when none of its direct children still has
        /// alarmProgram active. For a PolonZone, other objects under the zone's parent are checked
        /// too: PolonInputEWK whose name contains both the zone name and " - ", and
        /// PolonInputUCS6000 with the zone's number. One active member blocks the commit.
        /// </summary>
        private void CommitAlarmForDevice(AppObject obParent)
        {
            var applyCommit = false;
            var children = Calsavex.NIS.Common.AppObjects.Instance.GetAppObjectsForParentId(obParent.Id);

            if (children != null)
            {
                if (obParent is PolonZone)
                {
                    var additional = this.GetAllChildrenForParentId(((PolonZone)obParent).ParentId).Cast<AppObject>().Where(euiz => (euiz is PolonInputEWK && ((euiz as PolonInputEWK).Name.Contains(obParent.Name)) && ((euiz as PolonInputEWK).Name.Contains(" - "))) || (euiz is PolonInputUCS6000 && (euiz as PolonInputUCS6000).ZoneNb == (obParent as PolonZone).Nb)).ToList();
                    if (additional != null)
                    {
                        children.AddRange(additional);
                    }
                }

                foreach (var nChild in children)
                {
                    if (nChild.HasActive(State.alarmProgram))
                    {
                        applyCommit = true;
                    }
                }
                if (!applyCommit)
                {
                    obParent.CommitAlarm();
                }
            }
        }

        private void CommitAlarmForZone(AppObject appOb, AppObject appObParent)
        {
            AppObject zone = null;
            var applyCommit = false;
            var name = appOb.Name;

            // The zone name is the text after the first " - ". For "In 3 - Hall", IndexOf gives 4,
            // and Substring(7, 11-4-3) gives "Hall". A name without " - " skips the zone entirely,
            // including in the UCS6000 case, where zoneName is not used.
            var index = name.IndexOf(" - ");
            if (index > -1)
            {
                string zoneName = name.Substring(index + 3, name.Length - index - 3);

                // Under a PolonEWK4001 the zone is found by name among the descendants of the
                // device's parent. Under a PolonUCS6000 it is found by the input's ZoneNb.
                if (appObParent is PolonEWK4001)
                {
                    zone = this.GetAllChildrenForParentId(((PolonEWK4001)appObParent).ParentId).Cast<AppObject>().Where(z => z is PolonZone && (z as PolonZone).Name == zoneName).FirstOrDefault();
                }
                else if (appObParent is PolonUCS6000)
                {
                    zone = this.GetAllChildrenForParentId(((PolonUCS6000)appObParent).ParentId).Cast<AppObject>().Where(z => z is PolonZone && (z as PolonZone).Nb == (appOb as PolonInputUCS6000).ZoneNb).FirstOrDefault();
                }

                // Same rule as CommitAlarmForDevice: the zone's direct children and its matching
                // inputs elsewhere must all be free of alarmProgram before the zone is
                // acknowledged.
                if (zone != null)
                {
                    var additionalZones = this.GetAllChildrenForParentId(((PolonZone)zone).ParentId).Cast<AppObject>().Where(euiz => (euiz is PolonInputEWK && ((euiz as PolonInputEWK).Name.Contains(zone.Name)) && ((euiz as PolonInputEWK).Name.Contains(" - "))) || (euiz is PolonInputUCS6000 && (euiz as PolonInputUCS6000).ZoneNb == (zone as PolonZone).Nb)).ToList();
                    var children = Calsavex.NIS.Common.AppObjects.Instance.GetAppObjectsForParentId(zone.Id);

                    if (children != null)
                    {
                        if(additionalZones != null)
                        {
                            children.AddRange(additionalZones);
                        }
                        
                        foreach (var nChild in children)
                        {
                            if (nChild.HasActive(State.alarmProgram))
                            {
                                applyCommit = true;
                            }
                        }
                        if (!applyCommit)
                        {
                            zone.CommitAlarm();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The root found by FindRoot is cast to ListecCentral, so any other root type throws.
        /// Members are all ListecSensor objects in the same ZoneNb, including ob itself. The zone
        /// is the ListecZone whose Nb equals that ZoneNb, and it is acknowledged only if no member
        /// is still in alarmProgram.
        /// </summary>
        private void CommitAlarmForListecZone(AppObject ob)
        {
            var applyCommit = false;
            var appOb = this.FindRoot(ob);
            if (appOb != null)
            {
                var additionalZones = ((ListecCentral)appOb).GetCurrentListecElements(appOb.Id).Cast<AppObject>().Where(eiz => eiz is ListecSensor && (eiz as ListecSensor).ZoneNb == (ob as ListecSensor).ZoneNb).ToList();
                var zone = ((ListecCentral)appOb).GetCurrentListecElements(appOb.Id).Cast<AppObject>().Where(z => z is ListecZone && (z as ListecZone).Nb == (ob as ListecSensor).ZoneNb).FirstOrDefault();
                if (zone != null)
                {
                    foreach (var nChild in additionalZones)
                    {
                        if (nChild.HasActive(State.alarmProgram))
                        {
                            applyCommit = true;
                        }
                    }
                    if (!applyCommit)
                    {
                        zone.CommitAlarm();
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as the Listec case. The root is cast to CDGCentral, members are
        /// CDGBaseElement objects sharing ob's Zone, and the zone is the CDGZone whose ZoneNb
        /// matches.
        /// </summary>
        private void CommitAlarmForCDGZone(AppObject ob)
        {
            var applyCommit = false;
            var appOb = this.FindRoot(ob);
            if (appOb != null)
            {
                var additionalZones = ((CDGCentral)appOb).GetCurrentCDGElements(appOb.Id).Cast<AppObject>().Where(eiz => eiz is CDGBaseElement && (eiz as CDGBaseElement).Zone == (ob as CDGBaseElement).Zone).ToList();
                var zone = ((CDGCentral)appOb).GetCurrentCDGElements(appOb.Id).Cast<AppObject>().Where(z => z is CDGZone && (z as CDGZone).ZoneNb == (ob as CDGBaseElement).Zone).FirstOrDefault();
                if (zone != null)
                {
                    foreach (var nChild in additionalZones)
                    {
                        if (nChild.HasActive(State.alarmProgram))
                        {
                            applyCommit = true;
                        }
                    }
                    if (!applyCommit)
                    {
                        zone.CommitAlarm();
                    }
                }
            }
        }

        /// <summary>
        /// Climbs to the CommonSystem root, following LogicalParentID for IPolon6000LogicalChild
        /// objects and ParentId otherwise. A missing ancestor ends the climb with null and nothing
        /// is acknowledged.
        /// </summary>
        private void CommitAlarmForZone6000(AppObject ob)
        {
            var applyCommit = false;
            AppObject appRoot = null;

            var parentId = 0L;
            if (ob is IPolon6000LogicalChild)
            {
                parentId = ((ob as SystemElem) as IPolon6000LogicalChild).LogicalParentID;
            }
            else
            {
                parentId = ((SystemElem)ob).ParentId;
            }

            do
            {
                appRoot = this.GetAppObjectById(parentId);
                if (appRoot == null)
                    break;
                if (appRoot is SystemElem)
                {
                    if (appRoot is IPolon6000LogicalChild)
                    {
                        parentId = ((appRoot as SystemElem) as IPolon6000LogicalChild).LogicalParentID;
                    }
                    else
                    {
                        parentId = ((SystemElem)appRoot).ParentId;
                    }
                }
            } while (!(appRoot is CommonSystem));

            if (appRoot != null)
            {
                // Members are the root's Polon6000 logical children in ob's zone number. The zone
                // is the Polon6000Zone with that number anywhere in the root's ParentId subtree.
                var additionalZones = this.GetAllPolon6000ChildrenForLogicalParent(appRoot.Id).Cast<AppObject>().Where(eiz => eiz is IInPolon6000Zone && (eiz as IInPolon6000Zone).ZoneNb == (ob as IInPolon6000Zone).ZoneNb).ToList();
                var zone = this.GetAllChildrenForParentId(appRoot.Id).Cast<AppObject>().Where(z => z is Polon6000Zone && (z as Polon6000Zone).Nb == (ob as IInPolon6000Zone).ZoneNb).FirstOrDefault();
                if (zone != null)
                {
                    foreach (var nChild in additionalZones)
                    {
                        if (nChild.HasActive(State.alarmProgram))
                        {
                            applyCommit = true;
                        }
                    }
                    if (!applyCommit)
                    {
                        zone.CommitAlarm();
                    }
                }
            }
        }

        /// <summary>
        /// Always acknowledges the object first, then at most one enclosing zone or device, chosen
        /// by family. The else-if chain means an IPolon6000Element never reaches the later
        /// branches, even when it is not in a zone. For CDG and Listec, a zone number of 0 means no
        /// zone, so nothing further happens.
        /// </summary>
        public void CommitAlarm(AppObject ob)
        {
            ob.CommitAlarm();

            if (ob is IPolon6000Element)
            {
                if (ob is IInPolon6000Zone)
                {
                    this.CommitAlarmForZone6000(ob);
                    return;
                }
            }
            else if (ob is CDGBaseElement)
            {
                var el = ob as CDGBaseElement;
                if (el.Zone > 0)
                {
                    this.CommitAlarmForCDGZone(el);
                    return;
                }
            }
            else if (ob is ListecSensor)
            {
                var el = ob as ListecSensor;
                if (el.ZoneNb > 0)
                {
                    this.CommitAlarmForListecZone(el);
                    return;
                }
            }
            else
                if (ob is PolonInputEWK || ob is PolonInputUCS6000)
            {
                // The parent must be a PolonEWK4001 or PolonUCS6000. The device is checked first,
                // then the zone named or numbered on the input.
                var appOb = this.GetAppObjectById(((SystemElem)ob).ParentId);
                if (appOb != null && (appOb is PolonEWK4001 || appOb is PolonUCS6000))
                {
                    CommitAlarmForDevice(appOb);
                    CommitAlarmForZone(ob, appOb);
                }
            }
            else if (ob is FireDetector || ob is PolonUCS4000)
            {
                var appOb = this.GetAppObjectById(((SystemElem)ob).ParentId);
                if (appOb != null && appOb is PolonZone)
                {
                    CommitAlarmForDevice(appOb);
                }
            }
        }

        /// <summary>
        /// Iterates backwards so RemoveAt does not shift indices not yet visited. Example:
        /// StreamIds [5,9,5] with Id 5 removed becomes [5,9] at i=2, stays so at i=1, and becomes
        /// [9] at i=0.
        /// </summary>
        private void RemoveStreamIds(List<AppObject> removedObjects)
        {
            if (removedObjects.Count > 0)
            {
                foreach (var appObject in this.Collection)
                {
                    for (int i = appObject.StreamIds.Count - 1; i >= 0; i--)
                    {
                        if (removedObjects.Exists(o => o.Id == appObject.StreamIds[i]))
                        {
                            appObject.StreamIds.RemoveAt(i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Static and independent of the registry. It sets the noLicense state from the flag. An
        /// expired, connected CommonSystem is disconnected; a renewed SNMP trap receiver is bound
        /// to its TrapPort again.
        /// </summary>
        internal static void SetLicenceExpiring(AppObject appObject, bool isExpired)
        {
            if (appObject != null)
            {
                KernelFactory.Instance.SetState(appObject, State.noLicense, Tools.BoolToInt(isExpired));
                if (isExpired)
                {
                    if (appObject is CommonSystem && appObject.IsConnected)
                    {
                        ((CommonSystem)appObject).Disconnect();
                    }
                }
                else
                {
                    if (appObject is ISNMPTrapReceivingDevice)
                    {
                        SNMPListener.Instance.AddDeviceToListenerBinding(((ISNMPTrapReceivingDevice)appObject).TrapPort, (ISNMPTrapReceivingDevice)appObject);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a tree from the Id-sorted objects with the logical-parent provider, then flattens
        /// it in pre-order. Objects that appear more than once keep only their first position. An
        /// empty registry gives an empty list.
        /// </summary>
        private List<AppObject> GetSortedAppObjectsByTree()
        {
            List<AppObject> listAppObjectSorted = new List<AppObject>();

            var listAppObject = SortedCollection.ToList();

            if (listAppObject != null && listAppObject.Count > 0)
            {
                DeviceTreeBuilder<DeviceElementBroker> builder = new DeviceTreeBuilder<DeviceElementBroker>(new DeviceElementBrokerFactory(), new AppObjectByLogicalParentsProvider());

                builder.AddRange(listAppObject);
                TreeNode<DeviceElementBroker> root = builder.ToTree();

                GetAppObjectFromTree(root, ref listAppObjectSorted);
            }

            return listAppObjectSorted.GroupBy(x => x.Id).Select(y => y.First()).ToList();
        }

        #endregion Private Members

        #region Overrides to Control Exceptions
        /// <summary>
        /// Ensures the backing list exists, then seeds the concurrent registry from it and computes
        /// the initial tree order. This must happen before any lookup.
        /// </summary>
        protected override void OnInstanceCreated(bool isDefault)
        {
            if (this._appObjectList == null)
            {
                this._appObjectList = new List<AppObject>();
            }

            var dictItems = new Dictionary<long, AppObject>();
            try
            {
                // For a duplicate Id the first object with that Id is kept. Any other error is
                // logged, and the registry starts with an empty dictionary.
                dictItems = _appObjectList.GroupBy(item => item.Id).ToDictionary(g => g.Key, g => g.First());
            }
            catch (Exception e)
            {
                LogsTools.AddLogToFile($"AppObjects.OnInstanceCreated() _appObjectList.ToDictionary(): {e}");
            }
            this.concurrentDictionaryAppObjects = new ConcurrentDictionary<long, AppObject>(dictItems);
            this.SortedCollectionByTree = GetSortedAppObjectsByTree();
        }

        /// <summary>
        /// Pre-order traversal: each node is added before its children. Nodes whose DeviceElementId
        /// is 0 add nothing but are still descended into.
        /// </summary>
        private void GetAppObjectFromTree(TreeNode<DeviceElementBroker> node, ref List<AppObject> listAppObjectSorted)
        {
            if (node.Value.DeviceElementId != 0)
            {
                listAppObjectSorted.Add(node.Value.DeviceElement);
            }

            if (node.HasChildren)
            {
                foreach (TreeNode<DeviceElementBroker> child in node.Children)
                {
                    GetAppObjectFromTree(child, ref listAppObjectSorted);
                }
            }
        }
        #endregion

        #region Debug
        private void LogDebugInformation(string text)
        {
        }
        #endregion Debug

        /// <summary>
        /// Runs Load on added objects, then Reload on changed ones, then Unload on removed ones.
        /// The first exception ends all remaining calls across the three loops and is logged.
        /// </summary>
        private void OnSaved(IEnumerable<AppObject> added, IEnumerable<AppObject> changed, IEnumerable<AppObject> removed)
        {
            try
            {
                foreach (var item in added)
                {
                    item.Load();
                }

                foreach (var item in changed)
                {
                    item.Reload();
                }

                foreach (var item in removed)
                {
                    item.Unload();
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddLogToFile(ex.ToString());
            }
        }
    }
}
