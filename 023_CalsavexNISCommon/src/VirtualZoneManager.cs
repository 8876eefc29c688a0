/*
 * Single shared instance that maps each virtual zone id to the composition assigned to it at run
 * time. Every change to the map is made under the same lock as the singleton creation.
 * setCompositions and removeCompostions fire ActionTriggers to switch the old composition off and
 * the new one on, add a log entry, and broadcast the result to every connection.
 * removeNotActualElement prunes the map silently.
 */
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common
{
    public class VirtualZoneManager
    {
        private Dictionary<long, long> dict = new Dictionary<long, long>();

        private VirtualZoneManager()
        {

        }

        /// <summary>
        /// volatile lets a reader outside the lock see a fully built instance. dual also serializes
        /// every change to dict.
        /// </summary>
        private static volatile VirtualZoneManager instance = null;
        private static object dual = new object();
        public static VirtualZoneManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (dual)
                    {
                        if (instance == null)
                        {
                            instance = new VirtualZoneManager();
                        }
                    }
                }
                return instance;
            }
        }

        
        public void setCompositions(long index, long value)
        {
            lock (dual)
            {
                bool needNotify = false;

                // Both ids must exist: index must be a virtual zone on some panel, and value must
                // be a known composition. Otherwise nothing happens, including no broadcast.
                if (getVirtualZones(Panels.Instance.LPanels).Any(x => x.Id == index)
                     && VirtualZoneCompositions.Instance.LvirtualZoneComposition.Any(x => x.Id == value))
                {
                    if (dict.ContainsKey(index))
                    {
                        if (dict[index] != value)
                        {
                            // The old composition is switched off before the new one goes on.
                            // Example: dict[7] is 3 and setCompositions(7, 4) is called, giving
                            // off(7, 3), then on(7, 4), then a log entry.
                            ActionTriggers.Instance.OnVirtualZoneAppChange(index, dict[index], false);
                            dict[index] = value;
                            ActionTriggers.Instance.OnVirtualZoneAppChange(index, value, true);
                            needNotify = true;
                        }
                    }
                    else
                    {
                        // A zone with no earlier entry uses 0 as the composition switched off.
                        ActionTriggers.Instance.OnVirtualZoneAppChange(index, 0, false);
                        dict.Add(index, value);
                        ActionTriggers.Instance.OnVirtualZoneAppChange(index, value, true);
                        needNotify = true;
                    }

                    if (needNotify)
                    {
                        Kernel.Instance.AddLog(new VirtualZoneLog(index, value));
                    }

                    // The broadcast goes out even when value equals the current entry, so clients
                    // receive the same composition again without a log entry.
                    SendVirtualZoneChange(index, value, VirtualZoneReactionType.ChangeCompositionOfZone);

                }
            }
        }

        void SendVirtualZoneChange(long idVirtualZone, long idComposition, VirtualZoneReactionType reactionType)
        {
            var composition = VirtualZoneCompositions.Instance.GetElementById(idComposition);
            Comunication.VirtualZoneCompositionChangePacket packet = new Comunication.VirtualZoneCompositionChangePacket(idVirtualZone, composition, reactionType);
            Kernel.Instance.Connections.SendToAll(Utilities.Communication.MessageType.VirtualZoneCompositionChange, packet);
        }

        void SendVirtualZoneChange(long idVirtualZone)
        {
            VirtualZone virtualZone = Panels.Instance.getVirtualZoneById(idVirtualZone);
            if (virtualZone != null)
            {
                long idComposition = virtualZone.CompositionId;
                SendVirtualZoneChange(idVirtualZone, idComposition, VirtualZoneReactionType.RevertCompositionOfZone);
            }
        }
        
        public void removeCompostions(long index)
        {
            lock (dual)
            {
                if (dict.ContainsKey(index))
                {
                    // Mirrors setCompositions: the current composition goes off, then 0 goes on. A
                    // log entry is added only if the zone still exists on some panel.
                    ActionTriggers.Instance.OnVirtualZoneAppChange(index, dict[index], false);
                    dict.Remove(index);
                    ActionTriggers.Instance.OnVirtualZoneAppChange(index, 0, true);

                    if (getVirtualZones(Panels.Instance.LPanels).Any(x => x.Id == index))
                    {
                        Kernel.Instance.AddLog(new VirtualZoneLog(index));
                    }
                }
                // Sent even if index had no entry. The overload broadcasts only when Panels finds
                // the zone, and it sends that zone's own CompositionId with
                // RevertCompositionOfZone.
                SendVirtualZoneChange(index);
            }
        }

        public void removeNotActualElement(List<long> listElementId)
        {
            lock (dual)
            {
                // Keys not in listElementId are removed without triggers, logs or broadcasts. An
                // empty list clears every entry.
                for (int i = dict.Count - 1; i >= 0; i--)
                {
                    KeyValuePair<long, long> pair = dict.ElementAt(i);
                    if (listElementId.Any(x => x == pair.Key) == false)
                    {
                        dict.Remove(pair.Key);
                    }
                }
            }
        }

        public Dictionary<long, long> getDictValue
        {
            get
            {
                // Returns the live dictionary, not a copy, and callers read it without holding
                // dual.
                return this.dict;
            }
        }

        /// <summary>
        /// Возвращает список вузов из списка паннелей
        /// </summary>
        public static List<VirtualZone> getVirtualZones(List<Panel> panels)
        {
            // Each call renames every zone found using its panel's name, through
            // SetNameWithPanelName, on the objects the panels hold.
            List<VirtualZone> virtualZones = new List<VirtualZone>();
            foreach (Panel panel in panels)
            {
                IEnumerable<VirtualZone> virtualZonesPanel = panel.GetElementsOfType<VirtualZone>();
                
                foreach (VirtualZone virtualZone in virtualZonesPanel)
                {
                    virtualZone.SetNameWithPanelName(panel.Name);
                    virtualZones.Add(virtualZone);
                }
            }
            return virtualZones;
        }
    }
}
