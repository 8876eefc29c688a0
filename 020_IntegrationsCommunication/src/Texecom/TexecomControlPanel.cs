/*
 * Describes the capacity of each supported panel model and picks one from an identification reply.
 * GetControlPanel maps the reported panel type to a subclass whose constructor fills the zone,
 * area and log counts. The base constructor runs first and gives every model 8 PC-controlled and 8
 * X10 outputs. A null identification or an unlisted type yields a bare base instance with zero
 * zones, areas and logs.
 */
namespace IntegrationsCommunication.Texecom
{
    public class TexecomControlPanel
    {
        public TexecomPanelType PanelType { get; protected set; }
        public int ZonesNumber { get; protected set; }
        public int AreasNumber { get; protected set; }
        public int PCControlledOutputsNumber { get; protected set; }
        public int X10OutputsNumber { get; protected set; }
        public int LogsNumber { get; protected set; }

        /// <summary>
        /// Protected setters and internal constructors mean only this assembly creates panels, and
        /// only subclasses change the counts.
        /// </summary>
        internal TexecomControlPanel()
        {
            PCControlledOutputsNumber = 8;
            X10OutputsNumber = 8;
        }

        internal static TexecomControlPanel GetControlPanel(PanelIdentification panelIdentification)
        {
            if (panelIdentification != null)
            {
                switch (panelIdentification.PanelType)
                {
                    case TexecomPanelType.Elite640:
                        return new TexecomPremierElite640();

                    case TexecomPanelType.Elite168:
                        return new TexecomPremierElite168();

                    case TexecomPanelType.Elite88:
                        return new TexecomPremierElite88();

                    case TexecomPanelType.Elite48:
                        return new TexecomPremierElite48();

                    case TexecomPanelType.Elite24:
                        return new TexecomPremierElite24();

                    case TexecomPanelType.Elite12:
                        return new TexecomPremierElite12();
                }
            }
            // Fallback for null or unmatched types. Callers get an object rather than null, and
            // code reading ZonesNumber, AreasNumber or LogsNumber sees 0.
            return new TexecomControlPanel();
        }
    }

    /// <summary>
    /// Each subclass sets only its own type and counts. The output counts come from the base
    /// constructor, which runs before this one.
    /// </summary>
    public class TexecomPremierElite12 : TexecomControlPanel
    {
        internal TexecomPremierElite12()
        {
            PanelType = TexecomPanelType.Elite12;
            ZonesNumber = 12;
            AreasNumber = 2;
            LogsNumber = 250;
        }
    }

    public class TexecomPremierElite168 : TexecomControlPanel
    {
        internal TexecomPremierElite168()
        {
            PanelType = TexecomPanelType.Elite168;
            ZonesNumber = 168;
            AreasNumber = 16;
            LogsNumber = 2000;
        }
    }

    public class TexecomPremierElite24 : TexecomControlPanel
    {
        internal TexecomPremierElite24()
        {
            PanelType = TexecomPanelType.Elite24;
            ZonesNumber = 24;
            AreasNumber = 2;
            LogsNumber = 250;
        }
    }

    public class TexecomPremierElite48 : TexecomControlPanel
    {
        internal TexecomPremierElite48()
        {
            PanelType = TexecomPanelType.Elite48;
            ZonesNumber = 48;
            AreasNumber = 4;
            LogsNumber = 500;
        }
    }

    public class TexecomPremierElite640 : TexecomControlPanel
    {
        internal TexecomPremierElite640()
        {
            PanelType = TexecomPanelType.Elite640;
            ZonesNumber = 640;
            AreasNumber = 64;
            LogsNumber = 5000;
        }
    }

    public class TexecomPremierElite88 : TexecomControlPanel
    {
        internal TexecomPremierElite88()
        {
            PanelType = TexecomPanelType.Elite88;
            ZonesNumber = 88;
            AreasNumber = 8;
            LogsNumber = 1000;
        }
    }
}
