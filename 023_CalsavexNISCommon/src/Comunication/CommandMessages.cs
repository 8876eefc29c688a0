/*
 * Runs commands in the background and lets callers poll or stop them by a small integer ticket.
 * createAndAddCommandMessage builds a command from the transfer's type and data, claims the lowest
 * free ticket in the shared set, starts the command on a background thread and returns the ticket.
 * checkResultOfCommand and stopCommand find the entry by ticket, and each call restarts that
 * entry's 30-second timer. When the timer runs out without a restart, the entry raises endWorking
 * and is removed from the set. Each lookup, insert and removal here locks on the set itself.
 */
using Calsavex.NIS.Common.Saik;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Calsavex.NIS.Common.Comunication
{

    public sealed class CommandMessages
    {
        // implement singleton
        private static volatile CommandMessages instance;
        /// <summary>
        /// Guards only the creation of the single instance in Instance; the set operations lock on
        /// the set instead.
        /// </summary>
        private static object syncRoot = new Object();

        /// <summary>
        /// Set membership depends only on CommandMessage.id, so Add fails when a ticket number is
        /// already taken. The set is touched by request threads and by timer callbacks under a
        /// lock on the set itself.
        /// </summary>
        private System.Collections.Generic.HashSet<CommandMessage> lcommandMessage =
            new HashSet<CommandMessage>();

        private CommandMessages()
        {

        }
        /// <summary>
        /// The outer null check skips the lock once the instance exists. The inner check stops two
        /// threads that both saw null from each building an instance.
        /// </summary>
        public static CommandMessages Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new CommandMessages();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Returns the live set, not a copy; the methods in this class lock on this same object.
        /// </summary>
        public HashSet<CommandMessage> LCommandMessages
        {
            get { return lcommandMessage; }
        }

        /// <summary>
        /// Matching uses the id alone, so any CommandMessage with the same id removes the stored
        /// entry.
        /// </summary>
        public void remove(CommandMessage cm)
        {
            lock (lcommandMessage)
            {
                lcommandMessage.Remove(cm);
            }
        }

        /// <summary>
        /// Picks the command class from commandType and casts data to what that case expects. A
        /// direct (long) or class cast throws if data is of another type, while an "as" cast passes
        /// null on to the command. Types not listed here return null.
        /// </summary>
        private CommandBase createCommand(MessageTransfer msgTransfer)
        {
            switch (msgTransfer.commandType)
            {
                case CommandType.galaxyEditPerson:
                    return new GalaxyEditPersonCommand(msgTransfer.data as GalaxyPersonel);
                case CommandType.galaxyRefreshPerson:
                    // Here data is an object id. The looked-up object is used only if it is a
                    // Galaxy; otherwise break falls through to return null. The DscNeo and Siemens
                    // cases work the same way.
                    long gal_id = (long)msgTransfer.data;
                    var gal = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(gal_id) as Galaxy;
                    if (gal != null)
                    {
                        if (gal != null)
                        {
                            return new GalaxyRefreshPersonCommand(gal);
                        }
                    }
                    break;
                case CommandType.dscNeoEditPerson:
                    return new DscNeoEditPersonCoomand(msgTransfer.data as DscNeoPersonel);
                case CommandType.dscNeoRefreshPerson:
                    long dsc_id = (long)msgTransfer.data;
                    var dsc = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(dsc_id) as DSCNEO;
                    if (dsc != null)
                    {
                        if (dsc != null)
                        {
                            return new DscNeoRefreshPersonCommand(dsc);
                        }
                    }
                    break;
                case CommandType.integraEditPerson:
                    return new IntegraEditPersonCommand(msgTransfer.data as Personnel);
                case CommandType.integraCreatePerson:
                    return new IntegraCreatePersonCommand(msgTransfer.data as Personnel);
                case CommandType.integraRefreshPerson:
                    return new IntegraRefreshPerson((long)msgTransfer.data);
                case CommandType.integraRemovePerson:
                    return new IntegraRemovePersonCommand(msgTransfer.data as Personnel);
                case CommandType.deviceUpdateConfiguration:
                    return new DeviceUpdateConfigurationCommand((long)msgTransfer.data);
                case CommandType.siemensRefreshPerson:
                    long sim_id = (long)msgTransfer.data;
                    var sim = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(sim_id) as Siemens;
                    if (sim != null )
                    {
                        if (sim != null)
                        {
                            return new SiemensRefreshPersonCommand(sim);
                        }
                    }
                    break;
                case CommandType.siemensSetPinPerson:
                    return new SiemensEditPersonPinCodeCommand(msgTransfer.data as SiemensPersonel);
                case CommandType.assaRefreshPersonnel:
                    return new AssaRefreshPersonnelCommand((long)msgTransfer.data);
                case CommandType.assaEditPersonnel:
                    return new AssaEditPersonnelCommand((AssaEditPersonnelInfo)msgTransfer.data);
                case CommandType.doBackup:
                    return new BackupCommand((BackupSettings)msgTransfer.data);
                case CommandType.KaDeGetControllerLAN:
                    return new KaDeGetControllerSearchLANCommand((KaDeSearchControllerPacket)msgTransfer.data);
                case CommandType.caltetoAddKey:
                    return new CaltetoAddKeyCommand((long)msgTransfer.data);
                case CommandType.caltetoUpdateKey:
                    return new CaltetoUpdateKeyCommand((long)msgTransfer.data);
                case CommandType.caltetoCancelKey:
                    return new CaltetoCancelKeyCommand((long)msgTransfer.data);
                case CommandType.caltetoRefreshPersons:
                    return new CaltetoRefreshPersonsCommand((long)msgTransfer.data);
                case CommandType.kantechRestRefreshCards:
                    return new KantechRestPersonelRefresh((long)msgTransfer.data);
                case CommandType.SaikRefreshPersons:
                    return new SaikPersonelRefresh((long)msgTransfer.data);
                case CommandType.SaikRefreshEmployeeGroups: 
                    return new SaikEmployeeGroupRefresh((long)msgTransfer.data);
                case CommandType.SaikSaveEmployeeGroups:
                    return new SaikEmployeeGroupSave((Calsavex.NIS.Common.Saik.SaikPersonnelInfo)msgTransfer.data);
                case CommandType.SaikRefreshTimezones:
                    return new SaikTimezoneRefresh((long)msgTransfer.data);
                case CommandType.SaikSaveTimezones:
                    return new SaikTimezonesSave((Calsavex.NIS.Common.Saik.SaikPersonnelInfo)msgTransfer.data);
                case CommandType.SaikRefreshKeyPermissions:
                    return new SaikKeyPermissionRefresh((long)msgTransfer.data);
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// Returns initialState with the new ticket id when the command starts. It returns
        /// errorResult with the translated "Unknown error" text both when createCommand gives null
        /// and when no ticket is free, and it logs the same line in both cases.
        /// </summary>
        public MessageTransfer createAndAddCommandMessage(MessageTransfer msgTransfer)
        {
            CommandMessage cm = null;
            CommandBase command = createCommand(msgTransfer);
            bool added = false;
            if (command != null)
            {
                lock (lcommandMessage)
                {
                    // HashSet.Add returns false when an entry with the same id already exists, so
                    // the first free id wins. For example, with 1 and 2 in use, i=1 and i=2 fail
                    // and 3 is added. Id 0 is never handed out, and the upper bound allows at most
                    // 9998 live entries.
                    for (int i = 1; i < 9999; i++)
                    {
                        cm = new CommandMessage(i);
                        if (lcommandMessage.Add(cm))
                        {
                            // The command and the handler are set while the lock is still held, so
                            // a lookup under the same lock never finds an entry without its
                            // command.
                            cm.command = command;
                            cm.endWorking += new CommandMessage.EndWorkingHandler(temp_endWorking);
                            added = true;
                            break;
                        }
                    }
                }
            }

            if (added)
            {
                // The timer and the worker thread are started after the lock is released.
                cm.start();
                return new MessageTransfer()
                {
                    commandResult = CommandResult.initialState,
                    id = cm.id
                };
            }

            Utilities.LogsTools.AddLogToFile("Commands messages, createAndAddCommandMessage id  - out of range");
            return new MessageTransfer()
            {
                commandResult = CommandResult.errorResult,
                result = Translation.dictionary.Instance["Unknown error"]
            };
        }

        /// <summary>
        /// Runs on a timer thread when an entry's countdown ends. If the entry is already gone, for
        /// example because remove() took it out first, only a log line is written.
        /// </summary>
        private void temp_endWorking(object sender, EventArgs e)
        {
            if (sender is CommandMessage)
            {
                CommandMessage cm = sender as CommandMessage;
                bool removed;
                lock (lcommandMessage)
                {
                    removed = lcommandMessage.Remove(cm);
                }
                if (!removed)
                {
                    Utilities.LogsTools.AddLogToFile("CommandMessages lcommandMessage.Remove not found");
                }
            }
        }

        /// <summary>
        /// Id 0 means no ticket. The entry is found by a scan under the lock, but its stop call
        /// runs outside the lock. Unknown or expired tickets give notFound.
        /// </summary>
        public MessageTransfer stopCommand(MessageTransfer msgTransfer)
        {
            int id = msgTransfer.id;
            if (id != 0)
            {
                CommandMessage cm;
                lock (lcommandMessage)
                {
                    cm = lcommandMessage.Where(message => message.id == id).FirstOrDefault();
                }
                if (cm != null)
                {
                    if (cm != null)
                    {
                        return cm.stopCommand();
                    }

                }
            }
            return new MessageTransfer()
            {
                commandResult = CommandResult.notFound
            };
        }

        /// <summary>
        /// Works the same way as stopCommand, but it returns the command's own status with the
        /// ticket id added by getStutus.
        /// </summary>
        public MessageTransfer checkResultOfCommand(MessageTransfer msgTransfer)
        {
            int id = msgTransfer.id;
            if (id != 0)
            {
                CommandMessage cm;
                lock (lcommandMessage)
                {
                    cm = lcommandMessage.Where(message => message.id == id).FirstOrDefault();
                }
                if (cm != null)
                {
                    if (cm != null)
                    {
                        return cm.getStutus();
                    }

                }
            }

            return new MessageTransfer()
            {
                commandResult = CommandResult.notFound
            };
        }
    }// end class

    /// <summary>
    /// Holds one ticketed command and the idle timer that decides when it is dropped. Equals and
    /// GetHashCode use only id, so the set treats two instances with the same id as one element,
    /// whatever their command.
    /// </summary>
    public class CommandMessage
    {
        public int id { get; set; }

        /// <summary>
        /// Set to 30000 ms and fires once because AutoReset is false. An entry lives on as long as
        /// it is polled or stopped at least every 30 seconds.
        /// </summary>
        private System.Timers.Timer timer = new System.Timers.Timer(30000) { AutoReset = false };

        public CommandMessage(int id)
        {
            this.id = id;
        }
        public override bool Equals(object obj)
        {
            if (obj is CommandMessage)
            {
                if ((((obj as CommandMessage).id == id)))
                    return true;
            }

            return false;
        }
        public override int GetHashCode()
        {
            return id;
        }

        public CommandBase command { get; set; }

        /// <summary>
        /// Each call subscribes one more Elapsed handler and starts one more thread, so it is
        /// called once per entry. Because the thread is a background thread, it does not keep the
        /// process alive.
        /// </summary>
        public void start()
        {
            timer.Enabled = true;
            timer.Elapsed += new System.Timers.ElapsedEventHandler(timer_Elapsed);
            new Thread(command.execute) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Only raises endWorking, which removes the entry from the set. It does not stop the
        /// command's thread.
        /// </summary>
        private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            OnEndWorking();
        }

        public MessageTransfer getStutus()
        {
            // Stopping and then starting resets the countdown to the full 30 seconds.
            timer.Stop();
            timer.Start();
            MessageTransfer result = command.getStatus();
            result.id = id;
            return result;
        }

        public MessageTransfer stopCommand()
        {
            timer.Stop();
            timer.Start();
            // The stop request is acknowledged with acceptStop at once, without waiting for the
            // command to finish. The entry stays in the set until its timer ends, so status polls
            // still work.
            command.stop();
            return new MessageTransfer()
            {
                commandResult = CommandResult.acceptStop
            };
        }

        public delegate void EndWorkingHandler(object sender, EventArgs e);
        public event EndWorkingHandler endWorking;
        protected virtual void OnEndWorking()
        {
            if (endWorking != null)
                endWorking(this, new EventArgs());
        }
    }
}
