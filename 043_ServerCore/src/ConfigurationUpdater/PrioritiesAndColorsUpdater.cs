/*
 * Regenerates the colour settings in the stored AppObjectsPriorities for app objects that have at
 * least one element priority failing ShouldntChangeColor. Those app objects and all loaded
 * AppObjects are passed to LogColorHelper.GenerateElemsPrioritiesList. Its result replaces the
 * stored items, and the outcome of saving is returned. An absent or empty priorities file counts
 * as success with nothing saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calsavex.NIS.Common;

namespace Server.Core.ConfigurationUpdater
{
    internal class PrioritiesAndColorsUpdater : ConfigurationUpdaterBase
    {
        public PrioritiesAndColorsUpdater(string configuratonDirectory, string logDirectory) : base(configuratonDirectory, logDirectory, new Version(1, 10, 0, 10))
        {
        }

        public override bool PerformUpdate(Version version)
        {
            List<ElementPriority> csvToGenerate = new List<ElementPriority>();
            var elemsPriorities = Load<AppObjectsPriorities>();
            if (elemsPriorities == null || elemsPriorities.Items.Count <= 0)
                return true;

            foreach (var appObject in elemsPriorities.LAppObjectsPriorities)
            {
                foreach (var logPriority in appObject.ElementPriorities)
                {
                    if (!logPriority.ShouldntChangeColor())
                    {
                        csvToGenerate.Add(appObject);
                        // One qualifying entry is enough; the break keeps an app object from being
                        // added more than once.
                        break;
                    }
                }
            }
            var updatedList = LogColorHelper.GenerateElemsPrioritiesList(Load<AppObjects>().Items, csvToGenerate);
            elemsPriorities.Items = updatedList;
            return elemsPriorities.Save(ConfigurationDirectory);
        }
    }

}
