/*
 * Panels is the configuration collection of all Panel objects, built on OwnerItemsConfiguration;
 * Items and LPanels read and write the same list. Lookups and edits run under SyncRoot, and
 * SavePanel and ChangeDeviceApperanceOnOtherPanels call Save after changing panels. UseTypes
 * returns true, and GetTypes reports each concrete visual element type found on any panel plus
 * FisheyePosition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calsavex.NIS.Common.Comunication;
using Calsavex.NIS.Common.Essential;
using Utilities;
using Utilities.Enums;
using DorsaTor.Essential;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Holds panels.
    /// </summary>
    [Serializable]
    public class Panels : OwnerItemsConfiguration<Panels, Panel, Calsavex.NIS.Common.Essential.EF_XmlToDb.PanelXml>
    {
        /// <summary>
        /// Backs both LPanels and Items; nothing here initializes it, so it stays null until
        /// assigned.
        /// </summary>
        private List<Panel> _panelList;

        public Panels() : base()
        {
        }

        public List<Panel> LPanels
        {
            get
            {
                return _panelList;
            }
            set
            {
                _panelList = value;
            }
        }

        #region **** OwnerItemsConfiguration methods implementation *****
        /// <summary>
        /// Hidden from XML so the list is written once, under LPanels.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public override List<Panel> Items
        {
            get { return _panelList; }
            set { _panelList = value; }
        }

        protected override bool UseTypes
        {
            get { return true; }
        }

        public void Init()
        {
            LogsTools.AddLog("Panels module initiated", LogSectionType.Initialize, LogsType.Initialize);
        }

        /// <summary>
        /// Returns the first panel with the Id or null; the lock is re-entrant on one thread, so
        /// SavePanel can call this while holding it.
        /// </summary>
        public Panel GetPanelBy(long id)
        {
            lock (SyncRoot)
            {
                return (LPanels.Where(panel => panel.Id == id)).FirstOrDefault();
            }
        }

        /// <summary>
        /// Replaces a panel with the same Id at its list position, or appends a new one, then
        /// returns the result of Save. For an existing panel, the incoming panel's Name is
        /// overwritten with the stored name, so a rename never goes through this method.
        /// </summary>
        public bool SavePanel(Panel panel)
        {
            bool hasChanges = false;
            lock (SyncRoot)
            {
                var existing = GetPanelBy(panel.Id);
                if (existing != null)
                {
                    if(panel.Name != existing.Name)
                    {
                        panel.Name = existing.Name; // trick to save names
                    }
                    var indexInList = _panelList.IndexOf(existing);
                    _panelList[indexInList] = panel;
                    hasChanges = true;
                }
                else
                {
                    _panelList.Add(panel);
                    hasChanges = true;
                }
                if (hasChanges)
                {
                    return Save();
                }
            }
            return hasChanges;
        }

        /// <summary>
        /// Applies the packet to every panel, saves once if any changed, and returns the changed
        /// panels, which is empty when none matched.
        /// </summary>
        public List<Panel> ChangeDeviceApperanceOnOtherPanels(BitmapDevicePacket pack)
        {
            List<Panel> changedPanels = new List<Panel>();
            bool anChanged = false;
            lock (SyncRoot)
            {
                foreach (var item in LPanels)
                {
                    if (item.ChangeDeviceApperanceOnOtherPanel(pack))
                    {
                        changedPanels.Add(item);
                        anChanged = true;
                    }
                }
                if (anChanged)
                {
                    Save();
                }
            }
            return changedPanels;
        }

        /// <summary>
        /// Collects the Ids of all VirtualZone elements on all panels; a zone placed on several
        /// panels appears once per panel.
        /// </summary>
        public List<long> getVirtualZoneIdList()
        {
            List<long> aIds = new List<long>();
            lock (SyncRoot)
            {
                foreach (var panel in _panelList)
                {
                    var vzs = panel.GetElementsOfType<VirtualZone>();
                    foreach (VirtualZone vz in vzs)
                    {
                        aIds.Add(vz.Id);
                    }
                }
            }
            return aIds;
        }
        /// <summary>
        /// Like getVirtualZoneIdList this walks the list under SyncRoot. Returns the first zone
        /// with the id, or null.
        /// </summary>
        public VirtualZone getVirtualZoneById(long id)
        {
            lock (SyncRoot)
            {
                foreach (var panel in _panelList)
                {
                    var vzs = panel.GetElementsOfType<VirtualZone>();
                    foreach (VirtualZone vz in vzs)
                    {
                        if (vz.Id == id)
                            return vz;

                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the shared empty type array when there are no panels. Element types are gathered
        /// without repeats, and if anything throws, the error is logged and null is returned.
        /// </summary>
        protected override System.Type[] GetTypes()
        {
            if (LPanels == null) return ConfigurationBase<Panels, ManagerLoader<Panels>>.s_emptyTypes;
            HashSet<Type> retHash = new HashSet<Type>();

            try
            {
                foreach (var lPanels in LPanels)
                {
                    foreach (var lVisulaElements in lPanels.LVisulaElements)
                    {
                        var ltype = lVisulaElements.GetType();
                        if (!retHash.Contains(ltype))
                        {
                            retHash.Add(ltype);
                        }
                    }
                }
                //Custom type list
                retHash.Add(typeof(Quasaren.Common.Base.Fisheye.FisheyePosition));
            }
            catch (Exception e)
            {
                LogsTools.AddLogToFile("Panels GetTypes() " + e.ToString());
                return null;
            }
            return retHash.ToArray<Type>();
        }
        /// <summary>
        /// Return the list of <see cref="Panel"/> which are visible for Guard.<para/>
        /// If the group is of <see cref="UserType.Admin"/>, all <see cref="Panel"/> has been returned<para/>
        /// Otherwise, the list has been filtered by checking the ID of <see cref="Panel"/> in the group.
        /// </summary>
        /// <returns></returns>
        public List<Panel> ObtainPanelsForGroup(GroupWithUsers group)
        {
            // Administrators have access for all panels.
            if (group.Type == UserType.Admin)
            {
                return LPanels;
            }
            lock (SyncRoot)
            {
                // Non-admin groups get a new list of the panels whose Id is in group.PanelsIds, in
                // LPanels order; admins get the LPanels list itself.
                return (LPanels.Where(x => group.PanelsIds.Contains(x.Id)).ToList());
            }
        }
        #endregion
    }
}
