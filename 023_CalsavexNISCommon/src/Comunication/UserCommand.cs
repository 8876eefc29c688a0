/*
 * Commands that create, edit, remove and refresh personnel on Integra, DSC Neo and Galaxy panels.
 * Each execute publishes an isWorking MessageTransfer under SyncStatus and reads its Target. It
 * gets the panel from AppObjects by the person's deviceId, or takes it straight from Target, makes
 * one device call, and replaces StatusMessage with an isFinish or errorResult message. Integra
 * commands answer with the panel's whole personnel list from GetSatelPersonnel. Refresh commands
 * answer with persons filtered from the shared Persons list by device id, and edit commands answer
 * with the edited person.
 */
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common.Comunication
{
    public class IntegraRemovePersonCommand:CommandBase
    {
        public IntegraRemovePersonCommand(Personnel person)
            : base(person)
        {
            StatusMessage.commandType = CommandType.integraRemovePerson;
        }
        public override void execute()
        {
            lock (SyncStatus)
            {
                StatusMessage = new MessageTransfer() { commandType = CommandType.integraRemovePerson , commandResult = CommandResult.isWorking, progress = 0 };
            }
            // Target is the Personnel passed in; its deviceId picks the IntegraEthn panel it is
            // stored on.
            Personnel p = (Personnel)Target;
            long devId = p.deviceId;
            IntegraEthn integraEthn = AppObjects.Instance.GetAppObjectById(devId) as IntegraEthn;
            if (integraEthn != null)
            {
                string error;
                // DeletePerson reports failure through its return value and an error text, which
                // is sent to the client as it is, without the translated text used when the panel
                // is not found.
                if (integraEthn.DeletePerson(p, out error))
                {
                    lock (SyncStatus)
                    {
                        // After a removal the whole personnel list of the panel is returned, not
                        // just the removed person.
                        StatusMessage = new MessageTransfer() { commandType = CommandType.integraRemovePerson, progress = 100, result = integraEthn.GetSatelPersonnel(), commandResult = CommandResult.isFinish };   
                    }
                }
                else
                {
                    lock (SyncStatus)
                    {
                        StatusMessage = new MessageTransfer() { commandType = CommandType.integraRemovePerson, commandResult = CommandResult.errorResult, result = error };
                    }
                }
            }
            else
            {
                lock (SyncStatus)
                {
                    StatusMessage = new MessageTransfer() { commandType = CommandType.integraRemovePerson, commandResult = CommandResult.errorResult, result = Translation.dictionary.Instance["Communication error"] };
                }
            }
        }
    }

    public class DscNeoRefreshPersonCommand : ReportingCommandBase
    {
        /// <summary>
        /// The panel itself becomes Target; execute casts it back to DSCNEO, so a Target of another
        /// type would throw InvalidCastException there.
        /// </summary>
        public DscNeoRefreshPersonCommand(DSCNEO device) : base(device)
        {
            StatusMessage.commandType = CommandType.dscNeoRefreshPerson;
        }

        public override void execute()
        {
            lock (SyncStatus)
            {
                StatusMessage = new MessageTransfer() { commandResult = CommandResult.isWorking, progress = 0, commandType = CommandType.dscNeoRefreshPerson };
            }

            DSCNEO device = (DSCNEO)Target;
            // UpdateAllUser gets reporterStatus to report progress while it runs; it returns only
            // success or failure, so any failure becomes the generic communication error.
            if (device.UpdateAllUser(reporterStatus))
            {
                lock (SyncStatus)
                {
                    StatusMessage = new MessageTransfer() { commandType = CommandType.dscNeoRefreshPerson, progress = 100, commandResult = CommandResult.isFinish };
                    // The result is rebuilt from the shared Persons list, keeping only
                    // DscNeoPersonel entries whose deviceId equals this panel's Id; with no match
                    // the list is empty.
                    List<DscNeoPersonel> lp = Persons.Instance.LPersons.Where(person => person is DscNeoPersonel && person != null && (person as DscNeoPersonel).deviceId == device.Id).Select(person => person as DscNeoPersonel).ToList();
                    // The list is attached inside the same lock as the new message, so a reader
                    // holding SyncStatus never sees this finished status without its list.
                    StatusMessage.result = lp;
                }
            }
            else
            {
                lock (SyncStatus)
                {
                    // Sent when UpdateAllUser returns false; no partial list is attached.
                    StatusMessage = new MessageTransfer() { commandType = CommandType.dscNeoRefreshPerson, commandResult = CommandResult.errorResult, result = Translation.dictionary.Instance["Communication error"] };
                }
            }
        }
    }

    public class DscNeoEditPersonCoomand : CommandBase
    {
        public DscNeoEditPersonCoomand(DscNeoPersonel dp) : base(dp)
        {
            StatusMessage.commandType = CommandType.dscNeoEditPerson;
        }

        public override void execute()
        {
            lock (SyncStatus)
            {
                StatusMessage = new MessageTransfer() { commandType = CommandType.dscNeoEditPerson , commandResult = CommandResult.isWorking, progress = 0 };
            }

            DscNeoPersonel dp = (DscNeoPersonel)Target;
            long devId = dp.deviceId;

            DSCNEO dsc = AppObjects.Instance.GetAppObjectById(devId) as DSCNEO;
            if (dsc != null)
            {
                // editPerson sends the changes, then getUserInfo reads the user with the same
                // number back from the panel; a failure of either step gives the same
                // communication error.
                if (dsc.editPerson(dp))
                {
                    if (dsc.getUserInfo(dp.number))
                    {
                        // GetOrCreatePerson returns the panel's entry for that number after the
                        // read-back, which may be a different object from the one sent, and that
                        // entry is the result.
                        DscNeoPersonel dpf = dsc.GetOrCreatePerson(dp.number);
                        lock (SyncStatus)
                        {
                            StatusMessage = new MessageTransfer() { commandType = CommandType.dscNeoEditPerson, progress = 100, result = dpf, commandResult = CommandResult.isFinish };
                        }
                    }
                    else
                    {
                        lock (SyncStatus)
                        {
                            StatusMessage = new MessageTransfer() { commandType = CommandType.dscNeoEditPerson, commandResult = CommandResult.errorResult, result = Translation.dictionary.Instance["Communication error"] };
                        }
                    }
                }
                else
                {
                    lock (SyncStatus)
                    {
                        StatusMessage = new MessageTransfer() { commandType = CommandType.dscNeoEditPerson, commandResult = CommandResult.errorResult, result = Translation.dictionary.Instance["Communication error"] };
                    }
                }
            }
            else
            {
                lock (SyncStatus)
                {
                    StatusMessage = new MessageTransfer() { commandType = CommandType.dscNeoEditPerson, commandResult = CommandResult.errorResult, result = Translation.dictionary.Instance["Communication error"] };
                }
            }
        }
    }

    public class GalaxyRefreshPersonCommand : ReportingCommandBase
    {
        /// <summary>
        /// As with the DSC Neo refresh, the panel object itself is Target and no AppObjects lookup
        /// is made.
        /// </summary>
        public GalaxyRefreshPersonCommand(Galaxy device) : base(device)
        {
            StatusMessage.commandType = CommandType.galaxyRefreshPerson;
        }

        public override void execute()
        {
            lock (SyncStatus)
            {
                StatusMessage = new MessageTransfer() { commandResult = CommandResult.isWorking, progress = 0, commandType = CommandType.galaxyRefreshPerson };
            }

            Galaxy device = (Galaxy)Target;
            if (device.UpdateAllUser(reporterStatus))
            {
                lock (SyncStatus)
                {
                    StatusMessage = new MessageTransfer() { commandType = CommandType.galaxyRefreshPerson, progress = 100, commandResult = CommandResult.isFinish };
                    // The result is a three-element array in fixed order: this panel's Galaxy
                    // persons from the shared Persons list, then getManagerCode() and
                    // getEngineerCode() of the same panel, so a client must read it by position.
                    StatusMessage.result = new object[] { Persons.Instance.LPersons.Where(person => person is GalaxyPersonel && person != null && (person as GalaxyPersonel).deviceId == device.Id).Select(person => person as GalaxyPersonel).ToList(), ((Galaxy)Target).getManagerCode(), ((Galaxy)Target).getEngineerCode() };
                }
            }
            else
            {
                lock (SyncStatus)
                {
                    StatusMessage = new MessageTransfer() { commandType = CommandType.galaxyRefreshPerson, commandResult = CommandResult.errorResult, result = Translation.dictionary.Instance["Communication error"] };
                }
            }
        }
    }

    public class GalaxyEditPersonCommand : CommandBase
    {
        public GalaxyEditPersonCommand(GalaxyPersonel gp) : base(gp)
        {
            StatusMessage.commandType = CommandType.galaxyEditPerson;
        }

        public override void execute()
        {
            lock (SyncStatus)
            {
                StatusMessage = new MessageTransfer() { commandType = CommandType.galaxyEditPerson, commandResult = CommandResult.isWorking, progress = 0 };
            }

            // Target is the GalaxyPersonel; its deviceId selects the panel.
            GalaxyPersonel dp = (GalaxyPersonel)Target;
            long devId = dp.deviceId;

            Galaxy gal = AppObjects.Instance.GetAppObjectById(devId) as Galaxy;
            if (gal != null)
            {
                if (gal.editPerson(dp))
                {
                    lock (SyncStatus)
                    {
                        // The finished status is published before updatePerson runs, so a client
                        // polling under SyncStatus may see isFinish while updatePerson is still
                        // working, and updatePerson's outcome is not reported.
                        StatusMessage = new MessageTransfer() { commandType = CommandType.galaxyEditPerson, progress = 100, result = dp, commandResult = CommandResult.isFinish };
                    }

                    // Runs only after editPerson succeeded.
                    gal.updatePerson(dp);                  

                    
                }
                else
                {
                    lock (SyncStatus)
                    {
                        StatusMessage = new MessageTransfer() { commandType = CommandType.galaxyEditPerson, commandResult = CommandResult.errorResult, result = Translation.dictionary.Instance["Communication error"] };
                    }
                }
            }
            else
            {
                lock (SyncStatus)
                {
                    StatusMessage = new MessageTransfer() { commandType = CommandType.galaxyEditPerson, commandResult = CommandResult.errorResult, result = Translation.dictionary.Instance["Communication error"] };
                }
            }
        }
    }

    public class IntegraCreatePersonCommand:CommandBase
    {
        public IntegraCreatePersonCommand(Personnel p):base(p)
        {
            StatusMessage.commandType = CommandType.integraCreatePerson;
        }
        public override void execute()
        {
            lock (SyncStatus)
            {
                StatusMessage = new MessageTransfer() { commandType = CommandType.integraCreatePerson , commandResult = CommandResult.isWorking, progress = 0};
            }
            Personnel p = (Personnel)Target;
            long devId = p.deviceId;
            IntegraEthn integraEthn = AppObjects.Instance.GetAppObjectById(devId) as IntegraEthn;
            if (integraEthn != null)
            {
                string error;
                // CreateNewPerson hands back an error text on failure; that text is sent unchanged
                // as the result.
                if (integraEthn.CreateNewPerson(p, out error))
                {
                    lock (SyncStatus)
                    {
                        // Success returns the panel's whole personnel list from GetSatelPersonnel
                        // rather than the single person sent.
                        StatusMessage = new MessageTransfer() { commandType = CommandType.integraCreatePerson, progress = 100, result = integraEthn.GetSatelPersonnel(), commandResult = CommandResult.isFinish };        
                    }
                }
                else
                {
                    lock (SyncStatus)
                    {
                        StatusMessage = new MessageTransfer() { commandType = CommandType.integraCreatePerson, commandResult = CommandResult.errorResult, result = error };
                    }
                }
            }
            else
            {
                // Also reached when deviceId points to an object that is not an IntegraEthn.
                lock (SyncStatus)
                {
                    StatusMessage = new MessageTransfer() { commandType = CommandType.integraCreatePerson, commandResult = CommandResult.errorResult, result = Translation.dictionary.Instance["Communication error"] };
                }
            }
        }
    }

    public class IntegraEditPersonCommand : CommandBase
    {
        public IntegraEditPersonCommand(Personnel p)
            : base(p)
        {
            StatusMessage.commandType = CommandType.integraEditPerson;
        }
        public override void execute()
        {
            lock (SyncStatus)
            {
                StatusMessage = new MessageTransfer() { commandType = CommandType.integraEditPerson, commandResult = CommandResult.isWorking, progress = 0 };
            }
            Personnel p = (Personnel)Target;
            long devId = p.deviceId;
            IntegraEthn integraEthn = AppObjects.Instance.GetAppObjectById(devId) as IntegraEthn;
            if (integraEthn != null)
            {
                string error;
                // A single EditPersonAndCardAndLocks call does the whole edit; on false its error
                // text is passed through unchanged, and on true the panel's whole personnel list
                // is returned, as in the create and remove commands.
                if (integraEthn.EditPersonAndCardAndLocks(p, out error))
                {

                    lock (SyncStatus)
                    {
                        StatusMessage = new MessageTransfer() { commandType = CommandType.integraEditPerson, progress = 100, result = integraEthn.GetSatelPersonnel(), commandResult = CommandResult.isFinish };        
                    }

                }
                else
                {
                    lock (SyncStatus)
                    {
                        StatusMessage = new MessageTransfer() { commandType = CommandType.integraEditPerson, commandResult = CommandResult.errorResult, result = error };
                    }
                }
            }
            else
            {
                lock (SyncStatus)
                {
                    StatusMessage = new MessageTransfer() { commandType = CommandType.integraEditPerson, commandResult = CommandResult.errorResult, result = Translation.dictionary.Instance["Communication error"] };
                }
            }
        }
    }
}
