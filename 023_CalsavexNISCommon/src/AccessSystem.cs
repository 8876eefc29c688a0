/*
 * Drives an access-control system's connected state from the ValbeBex IP controllers listed by
 * ValbeBexAppObjectsManager. ConnectIfShoudBe reads IsConnected and the inherited
 * ifPermanentConnection flag, then marks the system connected or disconnected through
 * Kernel.Instance.SetState.
 */
using System;
using System.Collections.Generic;
using Calsavex.NIS.Common.Entities;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Access-control system whose connection state follows whether ValbeBex IP controllers are
    /// present.
    /// </summary>
    [Serializable]
    public class AccessSystem : CommonSystem, IAccessSystem
    {
        /// <summary>
        /// Holds the controller list from the latest ConnectIfShoudBe call that reached either
        /// branch.
        /// </summary>
        List<ValbeBexControllerIP> LControllers;

        public AccessSystem(string name)
            : base(name)
        {
        }

        public AccessSystem()
        {
        }

        /// <summary>
        /// Check if the system can be connected and try to do it
        /// </summary>
        internal override bool ConnectIfShoudBe()
        {
           

            // Only two combinations act. Disconnected without a permanent connection sets
            // connected, and connected with a permanent connection sets disconnected; the other
            // two leave the state alone. SetState runs once per non-null controller, so an empty
            // list changes nothing. Returns true in all cases.
            if (!this.IsConnected && !ifPermanentConnection)
                {
                LControllers = ValbeBexAppObjectsManager.GetAllControllersOfType<ValbeBexControllerIP>();
                foreach (ValbeBexControllerIP ppContr in LControllers)
                {
                    if (ppContr != null)
                    {
                        Kernel.Instance.SetState(this, State.connected, true);
                    }
                }
            }
            else if (ifPermanentConnection && this.IsConnected)
            {
                LControllers = ValbeBexAppObjectsManager.GetAllControllersOfType<ValbeBexControllerIP>();
                foreach (ValbeBexControllerIP ppContr in LControllers)
                {
                    if (ppContr != null)
                    {
                        Kernel.Instance.SetState(this, State.connected, false);
                    }
                }
            }
            return true;
        }
    }
}
