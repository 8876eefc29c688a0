using Quasaren.Common.Base.Accounts;
using Quasaren.Common.Base.DIO;
using Quasaren.Common.Structs;

namespace DorteZa.Interface
{
    /// <summary>
    /// The end of a DradeRaSession that takes the commands read from the link and the updates the
    /// session is asked to push.
    /// </summary>
    public interface IReciveElement
    {
        void NewMessage(Command.Command cmd);
        void SendEvent(CurrentLog log);
        void SendCountersUpdateList(object o);
        void SendPosUpdate();
        void SendPosTextUpdate(object o);
        void SendAnalyticsUpdate(object o);
        void SendThermalUpdate(object o);
        void SendActionCountersValueUpdate(object o);
        void SendIOStateChange(DIO io);
    }

    /// <summary>
    /// The server's end of a session: it knows whether the client has logged in, and as whom.
    /// </summary>
    public interface IReciveElementServer : IReciveElement
    {
        bool IsAuthorized { get; }
        User User { get; }
    }
}
