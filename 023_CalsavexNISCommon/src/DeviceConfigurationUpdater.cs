/*
 * Base for per-device updaters: it holds the caller's element list, a progress callback and the
 * device id, and its default Update returns false, so a type without an override reports failure.
 */
using Utilities;
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    public class DeviceConfigurationUpdater
    {
        protected List<AppObject> NewElements;
        protected progressReportDel ProgressReporter;
        protected long DeviceId;

        public DeviceConfigurationUpdater(List<AppObject> newElements, progressReportDel progressReporter, long id)
        {
            NewElements = newElements;
            ProgressReporter = progressReporter;
            DeviceId = id;
        }

        public virtual bool Update(ref bool isActive, ref string message)
        {
            return false;
        }
    }
}
