/*
 * Boolean input for a stream supervisor that adds only an integer id.
 */
using Quasaren.Common.Base.Accounts;
using Quasaren.Common.Base.Time;
using Quasaren.Common.Enums;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Devices;
using Quasaren.Common.Enums.InputOutput;

namespace Quasaren.Common.Interfaces.InputOutput
{
    public interface IInput_StreamSupervisor : IInputBoolElement
    {
        int Id { get; }
    }
}
