/*
 * Carries copied visual elements together with the id of the panel they came from and that panel's
 * background proportions, so a paste can place them.
 */
using System.Collections.Generic;

using Calsavex.NIS.Common;

namespace Calsavex.NIS.Common
{
    public class CopyPasteContainer
    {
        public long SourcePanelId { get; set; }

        public List<VisualElement> VisualElements { get; set; }

        public Proportions SourceBackgroundProportions { get; set; }

        public CopyPasteContainer()
        {
        }

        public CopyPasteContainer(long panelId, List<VisualElement> list, Proportions backgroundProportions)
        {
            this.SourcePanelId = panelId;
            this.VisualElements = list;
            SourceBackgroundProportions = backgroundProportions;

        }
    }
}
