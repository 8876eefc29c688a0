/*
 * Brings the log category configuration up to date. When no stored LogCategories can be loaded, it
 * initializes the shared LogCategories.Instance and saves it to ConfigurationDirectory. Otherwise
 * it refreshes that instance's system categories without saving here. The step returns true on a
 * successful save or refresh, and false on a failed save, an empty category set or any caught
 * exception.
 */
using Calsavex.NIS.Common;
using System;

namespace Server.Core.ConfigurationUpdater
{
    public class AddLogCategory : ConfigurationUpdaterBase
    {
        #region Constructors

        public AddLogCategory(string configuratonDirectory, string logDirectory) : base(configuratonDirectory, logDirectory, new Version(1, 15, 36, 1))
        { }

        #endregion
        #region Public methods

        public override bool PerformUpdate(Version version)
        {
            try
            {
                var logCategories = Load<LogCategories>();

                // A null result from Load means nothing is stored yet, so the singleton is built
                // with Init and written out.
                if (logCategories == null)
                {
                    LogCategories c = LogCategories.Instance;
                    c.Init();

                    // With zero system categories nothing is saved and control falls through to
                    // the final return false.
                    if (LogCategories.Instance.SystemCategories.Count > 0)
                    {
                        var result = c.Save(ConfigurationDirectory);
                        if (!result)
                        {
                            Log(" AddLogCategory: Saving LogCategory FAILED");
                        }

                        return result;
                    }
                }
                else
                {
                    LogCategories.Instance.UpdateSystemCategories();
                    return true;
                }
            }
            catch (Exception)
            {
                Log(" AddLogCategory: update LogCategory FAILED");
                return false;
            }

            return false;
        }
        #endregion
    }
}
