/*
 * Walks all action triggers and handles each send-mail reaction and each report reaction with
 * Email set. For these, a non-empty Password and Username are copied into DecryptedPassword and
 * DecryptedUsername, and the triggers are then saved to ConfigurationDirectory. Null triggers and
 * triggers without commands are logged and skipped. Unlike most steps here, a caught exception is
 * logged and rethrown instead of turning into false. A missing ActionTriggers object is logged but
 * still reported as success.
 */
using System;
using Calsavex.NIS.Common;
using Utilities;

namespace Server.Core.ConfigurationUpdater
{
    class MailActionEncryptUpdater : ConfigurationUpdaterBase
    {
        #region Constructors

        public MailActionEncryptUpdater(string configuratonDirectory, string logDirectory) : base(configuratonDirectory, logDirectory, new Version(1, 15, 100, 0))
        { }

        #endregion
        #region Public methods

        public override bool PerformUpdate(Version version)
        {
            // Loading happens outside the try, so an exception thrown by Load is not logged by the
            // handler below.
            ActionTriggers ActionTriggers = Load<ActionTriggers>();

            try
            {
                if (ActionTriggers != null)
                {
                    foreach (var trigger in ActionTriggers.TriggerList)
                    {
                        if (trigger == null)
                        {
                            Log("MailActionEncryptUpdater triggers is null");
                            continue;
                        }

                        if (trigger.Commands == null)
                        {
                            Log("MailActionEncryptUpdater commands is null");
                            continue;
                        }

                        foreach (var cmd in trigger.Commands)
                        {
                            var mail = cmd as SendMailReaction;
                            if (mail != null)
                            {
                                // Null or empty values are not copied, so the Decrypted properties
                                // keep whatever they held before.
                                if (!String.IsNullOrEmpty(mail.Password))
                                {
                                    mail.DecryptedPassword = mail.Password;
                                }
                                if (!String.IsNullOrEmpty(mail.Username))
                                {
                                    mail.DecryptedUsername = mail.Username;
                                }
                            }
                            else
                            {
                                var report = cmd as GenerateRaportReaction;
                                // Report reactions without Email are left as they are, credentials
                                // included.
                                if (report != null && report.Email)
                                {
                                    if (!String.IsNullOrEmpty(report.Password))
                                    {
                                        report.DecryptedPassword = report.Password;
                                    }
                                    if (!String.IsNullOrEmpty(report.Username))
                                    {
                                        report.DecryptedUsername = report.Username;
                                    }
                                }
                            }
                        }
                    }
                    var result = ActionTriggers.Save(ConfigurationDirectory);


                    if (!result)
                    {
                        Log("Saving ActionTriggers FAILED");
                    }

                    return result;
                }
                // Reached only when ActionTriggers is null; the method then falls through to
                // return true.
                Log("MailActionEncryptUpdater triggers is null");
            }
            catch (Exception ex)
            {
                Log("MailActionEncryptUpdater " + ex.Message + (ex.StackTrace ?? ""));
                // throw ex rethrows the same exception object, but its stack trace restarts at
                // this line; the original trace survives only in the log entry above.
                throw ex;
            }

            return true;
        }
        #endregion
    }
}
