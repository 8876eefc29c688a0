/*
 * Keeps one DSCTcpPortManager per TCP port number for the whole process. The single instance is
 * created lazily with double-checked locking on a static lock. getElement and StartListing both
 * find or create the manager for a port while holding a lock on the registry, so two callers
 * asking for the same port receive the same object.
 */
using System.Collections.Generic;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Communication
{
    public class DSCPortTcpManagerInstance
    {
        private static volatile DSCPortTcpManagerInstance instance;
        private List<DSCTcpPortManager> ports = new List<DSCTcpPortManager>();

        private DSCPortTcpManagerInstance()
        {
        }

        public static DSCPortTcpManagerInstance Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null) instance = new DSCPortTcpManagerInstance();
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// A manager is added only when none with that port exists, so the list holds at most one
        /// per port and the scan finds at most one match.
        /// </summary>
        public DSCTcpPortManager getElement(int port)
        {
            DSCTcpPortManager result = null;
            lock (this)
            {
                foreach (DSCTcpPortManager element in ports)
                {
                    if (element.Port == port)
                    {
                        result = element;
                    }
                }

                if (result == null)
                {
                    result = new DSCTcpPortManager(port);
                    ports.Add(result);
                }
            }

            return result;
        }

        public void StartListing(int port)
        {
            DSCTcpPortManager result = null;
            lock (this)
            {
                foreach (DSCTcpPortManager element in ports)
                {
                    if (element.Port == port)
                    {
                        result = element;
                    }
                }

                if (result == null)
                {
                    result = new DSCTcpPortManager(port);
                    ports.Add(result);
                }
            }

            // Listing is called after the lock is released, on the caller's own thread. It runs
            // its accept loop there and returns only when listening stops, or at once if another
            // thread is already listening on this port.
            result.Listing();
        }

        private static object syncRoot = new object();
    }
}
