using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Calsavex.NIS.Common;
using Translation;

namespace Calsavex.NIS.Simulator
{
    /// <summary>
    /// The simulator's configuration (Config\Calsavex.NIS.Simulator.DeviceSims.xml): the simulated
    /// panels and the elements below them in one list, and the language of the program.
    /// </summary>
    public class DeviceSims : ItemsConfigurationFromXML<DeviceSims, AppObject>
    {
        public List<AppObject> LDeviceSims { get; set; } = new List<AppObject>();

        public LanguageName ApplicationLang { get; set; }

        [XmlIgnore]
        public override List<AppObject> Items
        {
            get { return LDeviceSims; }
            set { LDeviceSims = value; }
        }

        protected override bool UseTypes => true;

        public void StartConnectCentrals()
        {
            foreach (var device in LDeviceSims.OfType<DeviceSim>())
            {
                device.StartListening();
            }
        }

        public void DisconnectAll()
        {
            foreach (var device in LDeviceSims.OfType<DeviceSim>())
            {
                device.Disconnect();
            }
        }

        /// <summary>
        /// An element still without an id gets one; a new panel starts listening.
        /// </summary>
        public void AddDeviceSim(AppObject element)
        {
            lock (SyncRoot)
            {
                if (element.Id == 0)
                {
                    element.Id = Kernel.GetNewId();
                }
                LDeviceSims.Add(element);
            }
            (element as DeviceSim)?.StartListening();
        }

        /// <summary>
        /// Removes the element with everything below it; a panel stops listening.
        /// </summary>
        public void RemoveDeviceSim(AppObject element)
        {
            lock (SyncRoot)
            {
                foreach (var removed in GetElementsBelow(element).Append(element))
                {
                    LDeviceSims.Remove(removed);
                }
            }
            (element as DeviceSim)?.Disconnect();
        }

        public bool CheckIfPortIsUsed(int port)
        {
            return LDeviceSims.OfType<DeviceSim>().Any(x => x.Port == port);
        }

        /// <summary>
        /// The elements whose chain of parents leads to the given one.
        /// </summary>
        public List<AppObject> GetElementsBelow(AppObject parent)
        {
            lock (SyncRoot)
            {
                var below = new List<AppObject>();
                var parentIds = new List<long> { parent.Id };
                for (int i = 0; i < parentIds.Count; i++)
                {
                    foreach (var element in LDeviceSims.OfType<SystemElem>().Where(x => x.ParentId == parentIds[i]))
                    {
                        below.Add(element);
                        parentIds.Add(element.Id);
                    }
                }
                return below;
            }
        }
    }
}
