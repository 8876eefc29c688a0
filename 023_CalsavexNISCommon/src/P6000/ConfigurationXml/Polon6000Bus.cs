/*
 * Serializable holder of a bus topology string, copied from the library's XML bus object or left
 * null by the empty constructor.
 */
using System;

namespace Calsavex.NIS.Common.P6000.ConfigurationXml
{
    [Serializable]
    public class Polon6000Bus
    {

        public String Topology { get; set; }

        public Polon6000Bus(Torlaren.Integrations.Polon.P6000.XmlPolonBus b)
        {
            Topology = b.Topology;
        }

        public Polon6000Bus()
        {
        }
    }
}
