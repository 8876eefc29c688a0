/*
 * Serializable holder for a list of Scenario objects.
 */
using Calsavex.NIS.Common.Essential.Actions;
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class Actions
    {
        private List<Scenario> lScenarios;
        public List<Scenario> LScenarios
        {
            // Never returns null: a list that was never set or was set to null is replaced by a
            // new empty one.
            get
            {
                if (lScenarios == null)
                {
                    lScenarios = new List<Scenario>();
                }
                return lScenarios;
            }
            set
            {
                lScenarios = value;
            }
        }
    }
}
