/*
 * Numbers the visual elements of a panel per element type, giving each type its own sequence 1, 2,
 * 3 and so on in list order.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Calsavex.NIS.Common;

namespace Server.Core.ConfigurationUpdater
{
    /// <summary>
    /// Sortowanie paska wykonawczego. Nadanie nowych numerów (indeksów) po sobie dla danego typu elementów na panelu 
    /// </summary>
    internal class SequenceNumberUpdater : PanelsUpdaterBase
    {
        public SequenceNumberUpdater(string configurationDirectory, string logDirectory) : base(configurationDirectory, logDirectory, new Version(1, 10, 0, 30))
        {
        }

        protected override void ActionOnPanel(Panel panel)
        {
            // Grouping uses the exact runtime type, so a subclass gets its own sequence apart from
            // its base type. Three elements of one type and two of another become 1, 2, 3 and 1,
            // 2.
            foreach (var elementsGroup in panel.LVisulaElements.GroupBy(x => x.GetType()))
            {
                int number = 1;
                foreach (var elem in elementsGroup)
                {
                    elem.SequenceNumber = number;
                    number++;
                }
            }
        }
    }
}
