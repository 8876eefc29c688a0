/*
 * Holds the user panel definitions in one process-wide list and forwards each incoming change to
 * every panel in turn, such as device states, troubles, logs, alarms, triggers and variables. The
 * list starts empty. SetUserPanels replaces it wholesale and AddPanelOrRefreshBackground grows it,
 * while GetAllUserPanels and GetUserPanels both hand out that same list. Value and measure changes
 * are passed through Tools.DispatcherBeginInvoke; the other broadcasts run on the caller's thread.
 * PanelInfo captures a panel's id and name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calsavex.NIS.Common.ClientSide;
using System.Xml.Serialization;
using Calsavex.NIS.Common.Comunication;
using System.Windows;
using Utilities;
using Calsavex.NIS.Common.DeviceTrouble;
using Dapper;

namespace Calsavex.NIS.Common.ClientSide
{
    public sealed class UserPanels
    {
        private readonly static UserPanels instance;
        /// <summary>
        /// Static list reference. SetUserPanels swaps in the caller's list rather than copying from
        /// it, so later changes the caller makes to that list show here.
        /// </summary>
        private static List<Panel> collection;

        static UserPanels()
        {
            instance = new UserPanels();
        }

        private UserPanels()
        {
            collection = new List<Panel>();
        }

        public static UserPanels Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Static accessor that returns the same list instance as GetUserPanels, not a copy.
        /// </summary>
        public static List<Panel> GetAllUserPanels
        {
            get
            {
                return collection;
            }
        }


        /// <summary>
        /// First panel with the id, or null; AddPanelOrRefreshBackground and GetUpdatedPanel rely
        /// on the null case.
        /// </summary>
        public Panel this[long panelId]
        {
            get
            {
                return collection.FirstOrDefault(p => p.Id == panelId);
            }
        }


        internal void UpdateCompositionVirtalZone(Dictionary<long, long> dict)
        {
            foreach (Panel panel in collection)
            {
                panel.UpdateCompositionVirtualZone(dict);
            }
        }

        internal void UpdateSynopticTables()
        {
            foreach (Panel panel in collection)
            {
                panel.UpdateSynopticTables();
            }
        }

        /// <summary>
        /// Unlike most broadcasts here, the loop is handed to Tools.DispatcherBeginInvoke at Normal
        /// priority instead of running directly; ChangeValue below does the same.
        /// </summary>
        internal void ChangeMeasure(AppObject ob)
        {
            Tools.DispatcherBeginInvoke(() =>
            {
                foreach (Panel panel in collection)
                {
                    panel.SetChangedMeasure(ob);
                }
            }, System.Windows.Threading.DispatcherPriority.Normal);
        }


        internal void ChangeValue(AppObject ob)
        {

            Tools.DispatcherBeginInvoke(() =>
            {
                foreach (Panel panel in collection)
                {
                    panel.SetChangedValue(ob);
                }
            }, System.Windows.Threading.DispatcherPriority.Normal);
        }

        internal void DeleteTrigger(long TriggerId)
        {
            foreach (Panel panel in collection)
            {
                panel.DeleteTrigger(TriggerId);
            }
        }

        internal void ChangeTrigger(DorsaTor.Essential.Trigger trigger)
        {
            foreach (Panel panel in collection)
            {
                panel.ChangeTrigger(trigger);
            }
        }

        internal void ChangeVariable(NumericVariableBase variable)
        {
            foreach (Panel panel in collection)
            {
                panel.ChangeVariable(variable);
            }
        }

        internal void ChangeDevice(AppObject ob)
        {
            foreach (Panel panel in collection)
            {
                panel.SetChangedDev(ob);
            }
        }

        /// <summary>
        /// For each panel, the appearance change for devices shown on other panels is applied
        /// before that panel's own device bitmaps are reloaded.
        /// </summary>
        internal void ReloadDeviceBitmapsBitmaps(BitmapDevicePacket pack)
        {
            foreach (Panel panel in collection)
            {
                panel.ChangeDeviceApperanceOnOtherPanel(pack);
                panel.ReloadBitmapDevices(pack);
            }
        }

        internal void StateChange(StateChangePacket stateChangePacket)
        {
            foreach (Panel panel in collection)
            {
                panel.SetState(stateChangePacket);
            }
        }

        internal void TroubleChange(TroublePacket stateChangePacket)
        {
            foreach (Panel panel in collection)
            {
                panel.TroubleChange(stateChangePacket);
            }
        }

        internal void GotNewLog(ILogAdapter log)
        {
            foreach (Panel panel in collection)
            {
                panel.GotNewLog(log);
            }
        }

        internal void DisplayPhoto(Log log)
        {
            foreach ( Panel panel in collection)
            {
                panel.TryToDisplayPersonPhoto(log);
            }
        }

        internal void ShowTexts(ACLog log)
        {
            foreach (Panel panel in collection)
            {
                panel.TryToShowText(log);
            }
        }

        internal void OnCallRequest(StentofonStation station)
        {
            foreach (Panel panel in collection)
            {
                panel.OnCallRequest(station);
            }
        }

        internal void GetConnectedUsers(List<ConnectedUser> users)
        {
            foreach (Panel panel in collection)
            {
                panel.OnGetUsers(users);
            }
        }

        internal void OnDamageCommit(Damage dmg)
        {
            foreach (Panel panel in collection)
            {
                panel.OnDamageCommit(dmg);
            }
        }

        internal void OnAlarmCommit(ILogAdapter al)
        {
            foreach (Panel panel in collection)
            {
                panel.OnAlarmCommit(al);
            }
        }

        internal void BlinkAlarmButtons(long panelId)
        {
            foreach (Panel panel in collection)
            {
                panel.BlinkAlarmButton(panelId);
            }
        }

        /// <summary>
        /// Acts only on panels whose id matches, so an unknown id changes nothing; ChangeLayer
        /// follows the same pattern.
        /// </summary>
        public void ChangeOpacity(long panel, long element, double opacity)
        {
            foreach (Panel pan in collection)
            {
                if (pan.Id == panel)
                {
                    pan.ChangeOpacity(element, opacity);
                }
            }
        }

        public void ChangeLayer(long panel, long element, SByte layer)
        {
            foreach (Panel pan in collection)
            {
                if (pan.Id == panel)
                {
                    pan.ChangeLayerNb(element, layer);
                }
            }
        }

        internal Panel GetPanelWithVisualElement(long id)
        {
            return collection.Where(x => x.HasVisualElement(id)).FirstOrDefault();
        }

        internal List<Panel> GetPanelsWithVisualElementOfType<T>()
        {
            return collection.Where(x => x.HasVisualElementOfType<T>()).ToList();
        }

        public void SetUserPanels(List<Panel> panels)
        {
            collection = panels;
        }

        public List<Panel> GetUserPanels()
        {
            return collection;
        }

        /// <summary>
        /// A new id is appended. For a known id, only BitmapId is taken from the incoming panel,
        /// and only when it differs; every shown copy of that panel then reloads its background.
        /// Other fields of the incoming panel are not copied.
        /// </summary>
        public void AddPanelOrRefreshBackground(Panel panel)
        {
            Panel sp = this[panel.Id];
            if (sp == null)
            {
                collection.Add(panel);
            }
            else 
            {
                if (sp.BitmapId != panel.BitmapId)
                {
                    sp.BitmapId = panel.BitmapId;
                    foreach (ShownPanel pshown in ShownPanels.Instance[panel.Id])
                    {
                        pshown.ReloadBackground();
                    }
                }
            }
        }

        /// <summary>
        /// Returns, in list order, the ids of panels holding a device element tied to devId.
        /// </summary>
        public List<long> GetIdsOfPanelsInAlarm(long devId)
        {
            return collection.Where(p => p.HasDeviceElementWithAppObject(devId)).Select(p => p.Id).ToList();
        }

        /// <summary>
        /// Calls Update on the panel before returning it; when the id is unknown, nothing is
        /// updated and null is returned.
        /// </summary>
        internal Panel GetUpdatedPanel(long panelId)
        {
            Panel panel = this[panelId];
            if (panel != null)
            {
                panel.Update();
            }
            return panel;
        }

        public void OnMuteAlarm(ILogAdapter al)
        {
            foreach (Panel panel in collection)
            {
                panel.OnMuteAlarm(al);
            }
        }
    }

    /// <summary>
    /// Read-only snapshot of a panel's id and name taken at construction; later changes to the
    /// panel do not show here.
    /// </summary>
    public class PanelInfo
    {
        public long Id
        {
            get;
            private set;
        }

        public string Name
        {
            get;
            private set;
        }

        public PanelInfo(Panel panel)
        {
            this.Id = panel.Id;
            this.Name = panel.Name;
        }
    }
}
