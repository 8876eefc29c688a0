/*
 * Removes every KantechRestPerson whose DeviceId matches no app object, then saves the persons to
 * ConfigurationDirectory. Returns the save result, or false when either AppObjects or Persons
 * fails to load.
 */
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.Linq;
using Utilities;

namespace Server.Core.ConfigurationUpdater
{
    public class KantechRestRemoveNotUsedPersonsUpdater : ConfigurationUpdaterBase
    {
        #region Constructors

        public KantechRestRemoveNotUsedPersonsUpdater(string configuratonDirectory, string logDirectory) : base(configuratonDirectory, logDirectory, new System.Version(1, 15, 85, 0))
        { }

        #endregion
        #region Public methods

        public override bool PerformUpdate(System.Version version)
        {
            AppObjects appobjects = Load<AppObjects>();
            Persons persons = Load<Persons>();

            if (appobjects != null && persons != null)

            {
                // ToList takes a snapshot, so RemovePerson can change persons.LPersons inside the
                // loop without altering the sequence being walked.
                List<KantechRestPerson> kantechPersons = persons.LPersons.Where(x => x is KantechRestPerson).Select(y => y as KantechRestPerson).ToList();
                if (kantechPersons != null)
                {
                    foreach (var kPerson in kantechPersons)
                    {
                        // Example: a person with DeviceId 5 is removed when no app object has Id
                        // 5, and kept when one does.
                        if (appobjects.LAppObjects.Where(x => x.Id == kPerson.DeviceId).FirstOrDefault() == null)
                        {
                            persons.RemovePerson(kPerson);
                        }
                    }
                }
                var result = persons.Save(ConfigurationDirectory);
                if (!result) Log("KantechRestRemoveNotUsedPersonsUpdater: Saving persons FAILED");
                return result;
            }
            return false;
        }
        #endregion
    }
}
