/*
 * Keeps one DSCUdpPortManager per UDP port number for the whole process, created lazily through
 * double-checked locking on a static lock. getElement finds or creates the manager for a port
 * while holding a lock on the registry. Every caller asking for the same port, such as a com that
 * registers and later removes itself, therefore works with the same object.
 */
using System.Collections.Generic;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Communication
{
    public class DSCPortUdpManagerInstance
    {
        private static volatile DSCPortUdpManagerInstance instance;
        private List<DSCUdpPortManager> ports = new List<DSCUdpPortManager>();

        private DSCPortUdpManagerInstance()
        {
        }

        public static DSCPortUdpManagerInstance Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null) instance = new DSCPortUdpManagerInstance();
                    }
                }
                return instance;
            }
        }

        public DSCUdpPortManager getElement(int port)
        {
            DSCUdpPortManager result = null;
            lock (this)
            {
                foreach (DSCUdpPortManager element in ports)
                {
                    if (element.Port == port)
                    {
                        result = element;
                    }
                }

                if (result == null)
                {
                    result = new DSCUdpPortManager(port);
                    ports.Add(result);
                }
            }

            return result;
        }

        private static object syncRoot = new object();
    }
}
