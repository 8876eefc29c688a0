/*
 * Copies identifiers down the Assa Abloy object tree held in AppObjects, following ParentId links
 * from each AssaServer to its alarm systems, their areas and the areas' sections. Each area
 * receives its system's SystemId, and each section receives both that SystemId and its area's
 * AreaId. The objects are saved whether or not anything changed. The step returns true only on a
 * successful save, and false on a failed save, a failed load or a logged exception.
 */
using Calsavex.NIS.Common;
using System;
using System.Linq;
using Utilities;

namespace Server.Core.ConfigurationUpdater
{
    public class AssaAbloyElementsUpdater : ConfigurationUpdaterBase
    {
        #region Constructors

        public AssaAbloyElementsUpdater(string configuratonDirectory, string logDirectory) : base(configuratonDirectory, logDirectory, new Version(1, 15, 80, 1))
        { }

        #endregion
        #region Public methods

        public override bool PerformUpdate(Version version)
        {
            try
            {
                var appObjects = Load<AppObjects>();
                if (appObjects != null)
                {
                    foreach (AssaServer ser in appObjects.LAppObjects.OfType<AssaServer>())
                    {
                        // Elements not reachable from an AssaServer through ParentId are left
                        // untouched; for example, a section under an area whose ParentId names no
                        // alarm system keeps its old ids.
                        foreach (AssaAlarmSystem sys in appObjects.LAppObjects.OfType<AssaAlarmSystem>().Where(x => x.ParentId == ser.Id))
                        {
                            foreach (AssaAlarmArea ar in appObjects.LAppObjects.OfType<AssaAlarmArea>().Where(x => x.ParentId == sys.Id))
                            {
                                ar.AlarmSystemId = sys.SystemId;
                                foreach (var sec in appObjects.LAppObjects.OfType<AssaAlarmSection>().Where(x => x.ParentId == ar.Id))
                                {
                                    sec.AlarmSystemId = sys.SystemId;
                                    sec.AreaId = ar.AreaId;
                                }
                            }
                        }
                    }

                    var result = appObjects.Save(ConfigurationDirectory);
                    if (!result)
                    {
                        Log("AssaAbloyElementsUpdater Failed ");
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Log("AssaAbloyElementsUpdater Failed: " + ex.Message);
            }

            return false;
        }
        #endregion
    }
}
