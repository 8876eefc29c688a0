/*
 * Groups Junson controllers whose parent id is this server's id, and derives its own connected
 * state from theirs. Connect and the timer callback both take one static lock, shared by every
 * server instance. That lock keeps connection passes from overlapping. A static 10-second timer,
 * shared by every instance, retries controllers that are not connected. Disconnect stops the timer
 * and pushes the disconnected state down to each controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using Logs.Enum;
using Utilities;
using System.Timers;


using Calsavex.NIS.Common.Essential.Integrations.Junson;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class JunsonServer : CommonSystem, IPermission
    {
        #region Non-serializable fields

        [NonSerialized]
        protected static System.Timers.Timer connectTimer;

        /// <summary>
        /// Static lock shared across instances; it serialises Connect and OnTimedEvent passes.
        /// </summary>
        private static object dual = new object();

        #endregion

        #region Properties

        #endregion

        #region Overrides

        public override LicenseOption getLicenseOption()
        {
            return LicenseOption.Basic;
        }

        #endregion

        public JunsonServer()
        {
        }

        public JunsonServer(string name)
            : base(name)
        {
           
        }

        #region Connect / Disconnect
        protected override bool Connect()
        {
            lock (dual)
            {
                var junsons = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id).OfType<JunsonController>().ToList();
                bool connected = false;
                // Every controller gets a Connect attempt, even after one succeeds. The result is
                // true if any of them connected.
                foreach (var rt in junsons)
                {
                    // The server is marked connected as soon as one controller connects.
                    if (rt.Connect())
                    {
                        Kernel.Instance.SetState(this, State.connected, true);
                        connected = true;
                    }
                }
                return connected;
            }
        }

        public override bool Disconnect()
        {
            // The children and the timer are only touched when the server was connected;
            // base.Disconnect runs in either case.
            if (IsConnected) {
                Kernel.Instance.SetState(this, State.connected, false);
                foreach (var appO in SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(this.Id))
                {
                    if (appO != null && appO is JunsonController)
                    {
                        (appO as JunsonController).SetDisconnectedState();
                    }
                }

                if (connectTimer != null)
                {
                    connectTimer.Enabled = false;
                    // Nulling the timer means the next OnTimedEvent builds a fresh one.
                    connectTimer = null;
                }
            }
           
            return base.Disconnect(); 
        }

        private void OnTimedEvent(object source, ElapsedEventArgs e)
        {
            lock (dual)
            {
                if (connectTimer != null)
                {
                    // Stops the timer during the pass so a slow reconnect cannot trigger an
                    // overlapping callback.
                    connectTimer.Enabled = false;
                }
                IEnumerable<JunsonController> junsons = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id).Where(ob => ob is JunsonController).Cast<JunsonController>();
                foreach (JunsonController junson in junsons)
                {
                    if (!junson.IsConnected)
                    {
                        if (junson.Connect())
                        {
                            // A controller that reconnects marks a disconnected server connected.
                            if (!this.IsConnected)
                            {
                                Kernel.Instance.SetState(this, State.connected, true);
                            }
                        }
                    }
                }
                // Created lazily here and re-enabled after each pass, so retries continue every 10
                // 000 ms.
                if (connectTimer == null)
                {
                    connectTimer = new System.Timers.Timer();
                    connectTimer.Interval = 10000;
                    connectTimer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
                }
                connectTimer.Enabled = true;
            }
        }

        internal void CheckConnectionState()
        {
            var stillConnected = false;
            foreach (JunsonController junson in SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(this.Id).Where(ao => ao is JunsonController).ToList())
            {
                if (junson.IsConnected)
                {
                    stillConnected = true;
                }
            }
            // True if any controller is connected; with no controllers the server is set
            // disconnected.
            Kernel.Instance.SetState(this, State.connected, stillConnected);
        }
        #endregion


        #region Overrides

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> list = new List<LogType>();
                list.AddRange(base.PossibleLogTypes);
                // List.Remove drops only the first matching entry; these three types are hidden
                // from the server's list.
                list.Remove(LogType.Device_ConnectionLost);
                list.Remove(LogType.Osd_Connected);
                list.Remove(LogType.Junson_LostCommunication);
                return list;
            }
        }

        #endregion

        public bool RemovePersonel()
        {
            return false;
        }
    }
}
