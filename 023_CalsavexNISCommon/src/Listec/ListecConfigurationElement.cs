/*
 * Holds plain data for configured elements: a base carrying number, name, type and free-text info,
 * plus sensor and line variants that add placement fields. Constructors set only the identifying
 * values.
 */
using Calsavex.NIS.Common.Essential.Integrations.Listec.ProtocolInfo;

namespace Calsavex.NIS.Common.Listec
{
    public class ListecConfigurationElement
    {
        public int Number { get; set; }

        public string Name { get; set; }

        public ListecElementType Type { get; set; }

        public string Info { get; set; }

        public ListecConfigurationElement(int nb, string name, ListecElementType type)
        {
            Number = nb;
            Name = name;
            Type = type;
            // Info starts empty rather than null.
            Info = "";
        }
    }

    public class ListecSensorConfigurationElement : ListecConfigurationElement
    {
        public int ZoneNumber { get; set; }

        public string Imprint { get; set; }

        public string Cable { get; set; }

        public int Line { get; set; }

        public string Address { get; set; }

        public ListecSensorConfigurationElement(int nb, int zone, string name, ListecElementType type) : base(nb, name, type)
        {
            // Imprint, Cable, Line and Address stay null or zero until assigned after
            // construction.
            ZoneNumber = zone;
        }
    }

    public class ListecLineConfigurationElement : ListecConfigurationElement
    {
        /// <summary>
        /// Declared separately from the sensor's Cable, since the base class has none.
        /// </summary>
        public string Cable { get; set; }

        public ListecLineConfigurationElement(int nb,string cable, string name, ListecElementType type) : base( nb, name, type)
        {
            Cable = cable;
        }
    }
}
