using Quasaren.Common.Base.Accounts;
using Quasaren.Common.Base.Time;
using Quasaren.Common.Enums;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.NBuffer;
using Quasaren.Devices;
using QuasarenLogger;
using Quasaren.Common.Enums.InputOutput;
using static Quasaren.Common.InputOutput.IO.StreamSupervisor;

namespace Quasaren.Common.Interfaces.InputOutput
{
    /// <summary>
    /// Boolean input tied to a stream supervisor and identified by Id.
    /// </summary>
    public interface IInput_StreamSupervisor : IInputBoolElement
    {
        int Id { get; }
    }
}
