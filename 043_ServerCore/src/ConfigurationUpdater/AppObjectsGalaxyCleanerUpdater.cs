using Calsavex.NIS.Common;
using System.Linq;

namespace Server.Core.ConfigurationUpdater
{
    public class AppObjectsGalaxyCleanerUpdater : ConfigurationUpdaterBase
    {
        public AppObjectsGalaxyCleanerUpdater(string configuratonDirectory, string logDirectory) : base(configuratonDirectory, logDirectory, new System.Version(1, 10, 34, 15))
        { }

        public override bool PerformUpdate(System.Version version)
        {
            AppObjects appObjects = Load<AppObjects>();
            if (appObjects != null)
            {
                // Distinct keeps the first occurrence of each value in its original order;
                // galaxies with no mask stay null.
                foreach (Galaxy galaxy in appObjects.LAppObjects.OfType<Galaxy>())
                    if (galaxy.UserMask != null)
                        galaxy.UserMask = galaxy.UserMask.Distinct().ToList();

                bool result = appObjects.Save(ConfigurationDirectory);
                if (!result)
                    Log("Saving AppObjects FAILED");
                return result;
            }
            return false;
        }
    }
}
