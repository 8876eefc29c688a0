/*
 * Reconciles the filters used by log control elements on panels with the stored filter list, then
 * saves that list. PerformUpdate stores the loaded list in a field before running the base update,
 * because ActionOnPanel reads and appends to that field. If no filters load, nothing changes and
 * true is returned.
 */
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Server.Core.ConfigurationUpdater
{
    class FilterTemplatesUpdater : PanelsUpdaterBase
    {
        private List<Filter> filters;
        private int newFiltersCount = 0;

        public FilterTemplatesUpdater(string configuratonDirectory, string logDirectory) : base(configuratonDirectory, logDirectory, new System.Version(1, 10, 0, 10))
        { }

        public override bool PerformUpdate(System.Version version)
        {
            Filters loadedFilters = Load<Filters>();
            if (loadedFilters != null)
            {
                filters = loadedFilters.LFilters;
                if(!base.PerformUpdate(version))
                    return false;

                if (!loadedFilters.Save(ConfigurationDirectory))
                {
                    Log("Saving Filters FAILED");
                    return false;
                }
            }
            return true;
        }

        protected override void ActionOnPanel(Panel panel)
        {
            foreach (NLogControlElement nLogElement in panel.GetElementsOfType<NLogControlElement>())
            {
                Filter usedFilter = nLogElement.MyFilter;

                if (usedFilter != null)
                {
                    // If a stored filter is equal (CompareTo returns 0), the element is pointed at
                    // that stored instance. Otherwise the element's filter gets a new id and a
                    // numbered name, with the count rising across all panels, and is added to the
                    // list. Later elements with an equal filter then reuse it.
                    Filter potentialDoppelganger = filters.FirstOrDefault(x => x.CompareTo(usedFilter) == 0);
                    if (potentialDoppelganger != null)
                        nLogElement.MyFilter = potentialDoppelganger;
                    else
                    {
                        newFiltersCount++;
                        usedFilter.Id = Kernel.GetNewId();
                        usedFilter.Name = $"{Translation.dictionary.Instance["Filter"]} {newFiltersCount}";
                        filters.Add(usedFilter);
                    }
                }
            }
        }
    }
}
