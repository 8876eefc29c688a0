/*
 * Serializable copy of eight timer settings, all kept as strings: T1 to T5, plus enable flags for
 * T2 to T4. The converting constructor copies each field from the library's XML timer object, and
 * the empty constructor leaves them all null.
 */
using System;

namespace Calsavex.NIS.Common.P6000.ConfigurationXml
{
    [Serializable]
    public class Polon6000Timers 
    {

        public String T1 { get; set; }
        public String T2{ get; set; }
        public String T2Enabled{ get; set; }
        public String T3{ get; set; }
        public String T3Enabled{ get; set; }
        public String T4{ get; set; }
        public String T4Enabled{ get; set; }
        public String T5{ get; set; }

        public Polon6000Timers()
        {
        }

        public Polon6000Timers(Torlaren.Integrations.Polon.P6000.XmlPolonTimers timers)
        {
            T1 = timers.T1;
            T2 = timers.T2;
            T2Enabled = timers.T2Enabled;
            T3 = timers.T3;
            T3Enabled = timers.T3Enabled;
            T4 = timers.T4;
            T4Enabled = timers.T4Enabled;
            T5 = timers.T5;
        }
    }
}
