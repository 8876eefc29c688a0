/*
 * Represents a KaDe system whose connect step waits for its KaDeControlerD elements to appear.
 * ForceConnect first marks the system disconnected through the Kernel singleton. It then polls
 * AppObjects for controllers that belong to this system's Id.
 */
using System;
using System.Linq;
using System.Threading;
using Calsavex.NIS.Common.Entities;
using Logs.Enum;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class KaDeSystem : CommonSystem 
    {
        public KaDeSystem() { }

        public KaDeSystem(string name)
                : base(name)
        { }

        protected override bool ForceConnect()
        {
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.connected, false);
            int i = 0;
            var KadeControlers = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetSystemElemsOfType<KaDeControlerD>(this.Id);

            // Polls at most five more times and sleeps one second after each query, so it can
            // block the calling thread for about five seconds. The sleep also runs after the query
            // that finds controllers. ForceConnect returns true whether or not any controllers
            // were found.
            while (KadeControlers.Count() == 0 && i < 5)
            {
                KadeControlers = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetSystemElemsOfType<KaDeControlerD>(this.Id);
                i++;
                Thread.Sleep(1000);
            }
            foreach (var ctl in KadeControlers)
            {
            }
            return true;
        }
        
        /// <summary>
        /// Reports success without doing any work.
        /// </summary>
        public override bool Disconnect()
        {
            return true;
        }


        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> logTypes = new List<LogType>
                        {
                                LogType.KaDeServerRestart,
                                LogType.KaDeServerStart,
                                LogType.KaDeServerStop,
                                LogType.KeyboardZoneDoorActivated,
                                LogType.KeyboardZoneDoorUnsealed,
                                LogType.KeyboardZoneDoorSealed,
                                LogType.Bypassed,
                                LogType.Activated
                        };
                logTypes.AddRange(base.PossibleLogTypes);
                // The three connection log types inherited from the base are removed. List.Remove
                // drops only the first occurrence of each.
                logTypes.Remove(LogType.connectionEstablished);
                logTypes.Remove(LogType.connectionAlreadyEstablished);
                logTypes.Remove(LogType.connecting);
                return logTypes;
            }
        }
    }
}
