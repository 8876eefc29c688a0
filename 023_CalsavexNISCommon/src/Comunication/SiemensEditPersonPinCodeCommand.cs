/*
 * Writes a new PIN for one Siemens person. execute takes the SiemensPersonel given to the
 * constructor and finds the Siemens device by that person's deviceId. It then calls setUserPin and
 * turns the returned integer code into a finished or error MessageTransfer published under
 * SyncStatus.
 */
namespace Calsavex.NIS.Common.Comunication
{
    public class SiemensEditPersonPinCodeCommand : CommandBase
    {
        public SiemensEditPersonPinCodeCommand(SiemensPersonel gp)
            : base(gp)
        {
            StatusMessage.commandType = CommandType.siemensSetPinPerson;
        }

        public override void execute()
        {
            lock (SyncStatus)
            {
                StatusMessage = new MessageTransfer() { commandResult = CommandResult.isWorking, progress = 0, commandType = CommandType.siemensSetPinPerson };
            }

            SiemensPersonel sp = (SiemensPersonel)Target;
            long devId = sp.deviceId;

            Siemens sie = AppObjects.Instance.GetAppObjectById(devId) as Siemens;
            if (sie != null)
            {
                // setUserPin answers with a code: 0 is success, 1 a PIN already in use or a bad
                // PIN length, 2 a communication failure, and any other value falls to the
                // unknown-error branch.
                int result=sie.setUserPin(sp);
                if (result == 0)
                {
                    lock (SyncStatus)
                    {
                        // On success the same person object that was sent is returned as the
                        // result.
                        StatusMessage = new MessageTransfer() { progress = 100, result = sp, commandResult = CommandResult.isFinish, commandType = CommandType.siemensSetPinPerson };
                    }
                }
                else if (result == 1)
                {
                    lock (SyncStatus)
                    {
                        StatusMessage = new MessageTransfer() { commandType = CommandType.siemensSetPinPerson, commandResult = CommandResult.errorResult, result = Translation.dictionary.Instance["Pin is already in use or pin length is badly configured."] };
                    }
                }
                else if (result == 2)
                {
                    lock (SyncStatus)
                    {
                        StatusMessage = new MessageTransfer() { commandType = CommandType.siemensSetPinPerson, commandResult = CommandResult.errorResult, result = Translation.dictionary.Instance["Communication error"] };
                    }
                }
                else
                {
                    // Covers every code other than 0, 1 and 2, for example 3 or a negative value.
                    lock (SyncStatus)
                    {
                        StatusMessage = new MessageTransfer() { commandType = CommandType.siemensSetPinPerson, commandResult = CommandResult.errorResult, result = Translation.dictionary.Instance["Unknown error"] };
                    }
                }
            }
            else
            {
                // Reached when no object has the person's deviceId or that object is not a
                // Siemens; the text matches code 2, so a client cannot tell the two cases apart.
                lock (SyncStatus)
                {
                    StatusMessage = new MessageTransfer() { commandType = CommandType.siemensSetPinPerson, commandResult = CommandResult.errorResult, result = Translation.dictionary.Instance["Communication error"] };
                }
            }
        }
    }
}
