/*
 * Converts every person attached to a KantechRestServer into a KantechRestPerson and clears each
 * such server's NoActualisation flag. Persons are first gathered per server, then each is removed
 * and re-added as a KantechRestPerson built from it. Both AppObjects and Persons are then saved.
 * Only the persons save decides the result, and a failed app object save is only logged. Returns
 * false when no app objects load.
 */
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using Utilities;

namespace Server.Core.ConfigurationUpdater
{
    public class KantechRestPersonUpdater : ConfigurationUpdaterBase
    {
        #region Constructors

        public KantechRestPersonUpdater(string configuratonDirectory, string logDirectory) : base(configuratonDirectory, logDirectory, new Version(1, 15, 68, 0))
        { }

        #endregion
        #region Public methods

        public override bool PerformUpdate(Version version)
        {
            var appobjects = Load<AppObjects>();
            var persons = Load<Persons>();
            // Persons are collected across all servers before any is replaced, so every lookup by
            // device id sees the unchanged person list.
            List<Person> kantechPersons = new List<Person>();
            if (appobjects != null)
            {
                foreach (var app in appobjects.LAppObjects)
                {
                    if (app is KantechRestServer)
                    {
                        kantechPersons.AddRange(persons.GetPersonsByDeviceId(app.Id));
                        (app as KantechRestServer).NoActualisation = false;
                    }
                }
                foreach (Person kantechPerson in kantechPersons)
                {
                    persons.RemovePerson(kantechPerson);
                    KantechRestPerson restKantech = new KantechRestPerson(kantechPerson);
                    persons.AddPerson(restKantech);
                }
                var appObjectsSaved = appobjects.Save(ConfigurationDirectory);
                var personsSaved = persons.Save(ConfigurationDirectory);
                if (!appObjectsSaved) Log("KantechRestPersonUpdater: Saving appobjects FAILED");
                if (!personsSaved) Log("KantechRestPersonUpdater: Saving persons FAILED");
                return personsSaved;
            }
            return false;
        }
        #endregion
    }
}
