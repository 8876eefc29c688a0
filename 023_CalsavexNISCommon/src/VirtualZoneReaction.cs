/*
 * Reaction aimed at a virtual zone element on a panel. Execute does nothing in this class. Desc
 * looks up the zone name across all panels from MessagesSender to build its display text.
 */
using System;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Индивидуальная реакция - переключеине виртуальной зоны на элементе схемы
    /// </summary>
    [Serializable]
    public class VirtualZoneReaction : CommandReaction
    {
        public VirtualZoneReactionType ReactionType { get; set; }
        public long virtualZoneElementId { get; set; }

        public VirtualZoneReaction()
        {
        }
        public override void Execute(object source)
        {
        }
        protected string GetVirtualZone()
        {
            // The translated "Unknown" is returned when there are no panels or no VirtualZone with
            // the id.
            var virtualZone = Translation.dictionary.Instance["Unknown"];

            var panels = Calsavex.NIS.Common.ClientSide.MessagesSender.Instance.GetPanels();
            if (panels != null)
            {
                foreach (var panel in panels)
                {
                    foreach (var el in panel.GetElementsOfType<VirtualZone>())
                    {
                        if (el.Id == virtualZoneElementId)
                        {
                            virtualZone = el.Name;
                            // The break leaves only the inner loop, so later panels are still
                            // searched. A matching zone on a later panel overrides the name.
                            break;
                        }
                    }
                }
            }
            return virtualZone;
        }

        public override string Desc
        {
            get
            {
                var item = GetVirtualZone();
                // Format: translated "Change:", then translated "Default template", then a dash
                // and the zone name.
                return string.Format("{0} {1} - {2}",
                    Translation.dictionary.Instance["Change:"], Translation.dictionary.Instance["Default template"], item);
            }

        }
    }
}
