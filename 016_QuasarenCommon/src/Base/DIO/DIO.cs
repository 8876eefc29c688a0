/*
 * Models one digital input or output channel of a device, holding its on/off state, an optional
 * on-timeout and a stream path. Setting Value sends each change of state to the Quasaren and
 * integration servers and records when the channel turned on. With a positive Timeout the reported
 * state is derived from that on-time instead. UpdatePath and IsPathReserved work together to give
 * the channel a path that no other channel of the same direction uses on any device, and setting
 * Dev derives the path again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Static;

namespace Quasaren.Common.Base.DIO
{
    [Serializable]
    public class DIO : IConfigurationSave
    {
        protected int id = -1;

        private DIOType ioType;
        protected bool value;

        [NonSerialized] protected IDevice dev;

        [NonSerialized] protected DateTime lastOnStamp = DateTime.MinValue;

        protected int valueOnCount = 0;

        [NonSerialized] protected DateTime lastValueSetStamp = DateTime.MinValue;
        protected string name = null;

        /// <summary>
        /// Zero or less turns off the timeout behaviour of Value.
        /// </summary>
        private int timeout = 0;

        public DIO()
        {
        }

        [XmlIgnore]
        public IDevice Dev
        {
            get { return dev; }
            set
            {
                dev = value;
                // The path suffix comes from the device's QuasarenId, so changing the device
                // rederives the path.
                UpdatePath();
            }
        }

        [XmlIgnore]
        public int Timeout
        {
            get { return timeout; }
            set { timeout = value; }
        }

        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        public DIOType IOType
        {
            get { return ioType; }
            set { ioType = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Charge timeout.
        /// </summary>
        /// <returns>true if fall off</returns>
        public bool ValueUpdate_Timeout()
        {
            // Only a stored on-state with a positive Timeout is checked, and Timeout is divided by
            // 1000 before the check, e.g. 2500 becomes 2.5.
            if (Timeout > 0)
                if (value)
                    if (Static.Time.IsTimeout(Timeout / 1000.0, lastOnStamp))
                    {
                        Value = false;
                        return true;
                    }

            return false;
        }

        public virtual bool Value
        {
            get
            {
                // With a positive Timeout the getter ignores the stored flag and reports on until
                // the scaled Timeout has passed since lastOnStamp.
                if (Timeout > 0)
                    return !(Static.Time.IsTimeout(Timeout / 1000.0, lastOnStamp));
                else
                    return value;
            }
            set
            {
                // The comparison uses the getter, so with a timeout it compares against the
                // derived state. Notifications and the on-stamp change only when the state
                // differs, while lastValueSetStamp and the log entry are updated on every set.
                if (Value != value)
                {
                    this.value = value;
                    if (Root.QuasarenServer != null)
                        Root.QuasarenServer.SendIOStateChange(this);
                    if (Root.IntegrationServer != null)
                        Root.IntegrationServer.SendIOStateChange(this);
                    if (value)
                    {
                        // Each switch to on restarts the timeout window that the getter measures.
                        lastOnStamp = DateTime.Now;
                        valueOnCount = 1;
                    }
                    else
                        valueOnCount = 0;
                }

                lastValueSetStamp = DateTime.Now;
                DeveloperMenager.Log("In: ", value.ToString());
            }
        }

        public override string ToString()
        {
            if (name != null)
                return id + ": " + name;
            return id.ToString();
        }

        /// <summary>
        /// Path for example in RTSP
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Popis pro livestreamy.
        /// </summary>
        public string RtspDescription { get; set; }

        /// <summary>
        /// Povolit pristup na path pokud to neni LocalHost adresa.
        /// </summary>
        public bool RemoteEnable { get; set; }

        /// <summary>
        /// Povolit nezabezpecene spojeni.
        /// </summary>
        public bool AllowUnauthorized { get; set; }

        /// <summary>
        /// Odvodi Cesty pokud je Path neplatny
        /// </summary>
        /// <returns>Aktualni Cesta</returns>
        public string UpdatePath()
        {
            global::Quasaren.Common.Base.DIO.DIO dio = this;

            // A new path is derived when Path is null, empty or whitespace, starts with '/', or is
            // already used by another channel of the same direction.
            if (!(!string.IsNullOrWhiteSpace(dio.Path) && dio.Path.First() != '/') || IsPathReserved(dio.Path))
            {
                string suffix = null;
                if (dio.Dev != null)
                    suffix = dio.Dev.QuasarenId.ToString();
                // Without a device a random GUID suffix is used, so each derivation gives a
                // different path.
                suffix = suffix ?? Guid.NewGuid().ToString();

                int num = dio.Id;
                string reserverd;
                // Numbering starts at Id + 1 and moves past paths that are taken, e.g. an input
                // with Id 3 tries suffix/I4, then suffix/I5 if I4 is reserved.
                do
                {
                    num++;
                    reserverd = suffix + "/" + ((dio.IOType == DIOType.Input) ? "I" : "O") + num;
                } while (IsPathReserved(reserverd));

                dio.Path = reserverd;
            }

            return dio.Path;
        }

        /// <summary>
        /// Path je zarezervovan
        /// </summary>
        public bool IsPathReserved(string path)
        {
            // Without a root object, no path counts as reserved.
            if (Root.BaseQuasarenRoot == null)
                return false;

            var devices = Root.BaseQuasarenRoot?.Devices?.Devices;
            var otherIOPaths = new List<string>();

            // Paths are gathered only from channels of the same direction, across every device and
            // leaving out this instance, so an input and an output may share a path string.
            if (IOType == DIOType.Input)
                otherIOPaths = devices.SelectMany(d => d.DIO?.Inputs?.Cast<global::Quasaren.Common.Base.DIO.DIO>()?.Where(i => i != this)
                    .Select(ii => ii.Path)).ToList();
            else
                otherIOPaths = devices.SelectMany(d => d.DIO?.Outputs?.Cast<global::Quasaren.Common.Base.DIO.DIO>()?.Where(i => i != this)
                    .Select(ii => ii.Path)).ToList();
            return otherIOPaths?.Contains(path) ?? false;
        }
    }
}
