/*
 * Gives every KantechRestServer in AppObjects whose Timeout is 0 the value from its
 * GetDefaultTimeout and leaves any nonzero timeout as stored. The app objects are then saved to
 * ConfigurationDirectory even when none changed. Returns the save result, and false when nothing
 * loads or an exception is caught and logged.
 */
using Calsavex.NIS.Common;
using System;
using Utilities;

namespace Server.Core.ConfigurationUpdater
{
    public class KantechRestTimeoutUpdater : ConfigurationUpdaterBase
    {
        #region Constructors

        public KantechRestTimeoutUpdater(string configurationDirectory, string logDirectory) : base(configurationDirectory, logDirectory, new Version(1, 15, 105, 0))
        { }

        #endregion
        #region Public methods

        public override bool PerformUpdate(Version version)
        {
            try
            {
                AppObjects AppObjects = Load<AppObjects>();
                if (AppObjects != null)
                {
                    foreach (var appObject in AppObjects.LAppObjects)
                    {
                        var kantech = appObject as KantechRestServer;
                        if (kantech != null)
                        {
                            // A timeout of 0 is treated as unset; for example, a stored 30 stays
                            // 30 while 0 becomes the server's default.
                            if (kantech.Timeout == 0)
                            {
                                kantech.Timeout = kantech.GetDefaultTimeout();
                            }
                        }
                    }

                    var result = AppObjects.Save(ConfigurationDirectory);
                    if (!result)
                    {
                        Log(" KantechRestTimeoutUpdater: Saving kantech rest  Failed");
                    }
                    return result;
                }
            }
            catch (Exception)
            {
                Log(" KantechRestTimeoutUpdater: update timeout FAILED");
                return false;
            }

            return false;
        }
        #endregion
    }
}
