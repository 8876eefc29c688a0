using System.Collections.Generic;
using System.Linq;
using Calsavex.NIS.Common;

namespace Server.Core.ConfigurationUpdater
{
    /// <summary>
    /// Removes visual elements with repeated Ids from each panel and keeps only the first
    /// occurrence of each Id.
    /// </summary>
    class DuplicateVisualElementsCleaner : PanelsUpdaterBase
    {
        #region Constructors

        public DuplicateVisualElementsCleaner(string configuratonDirectory, string logDirectory)
            : base(configuratonDirectory, logDirectory, new System.Version(1, 15, 78, 0))
        { }

        #endregion
        #region Protected methods

        protected override void ActionOnPanel(Panel panel)
        {
            // on some panels there are same ids, because of it original list is first copied to empty one and than original one is cleared
            // and has added proper visual elements
            List<VisualElement> visuals = new List<VisualElement>();
            foreach (var item in panel.LVisulaElements)
            {
                // Clones are collected so the list can be cleared of originals and refilled.
                // Example: Ids 1,2,1 leave clones 1,2.
                var clone = Cloner.CloneObject(item);
                if (!visuals.Any(x => x.Id == clone.Id))
                {
                    visuals.Add(clone);
                }
            }

            // Every element whose Id is in the list is removed, which here means all of them, so
            // the panel ends up holding just the deduplicated clones.
            panel.LVisulaElements.RemoveAll(x => visuals.Any(y => y.Id == x.Id));
            panel.LVisulaElements.AddRange(visuals);
        }
        #endregion
    }
}
