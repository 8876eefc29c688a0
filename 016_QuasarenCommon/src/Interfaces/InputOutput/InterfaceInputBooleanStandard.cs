/*
 * Boolean input contracts that each add a small identity to IInputBoolElement. Most carry only a
 * read-only integer Id. The two recordings alerts also carry a settable configuration object, and
 * the login input carries a settable user string instead of an id. The alarm panel inputs are
 * split into one contract per partition or zone state, such as armed, alarm, fault or tamper. No
 * field holds the state, so a consumer selects it by interface type.
 */
using Quasaren.Common.Base.Accounts;
using Quasaren.Common.Enums.InputOutput;
using Quasaren.Common.RecordingsEvents;

namespace Quasaren.Common.Interfaces.InputOutput
{
    public interface IInput_RecordingsLengthAlert : IInputBoolElement
    {
        /// <summary>
        /// Configuration has a setter, so an alert's settings can be replaced, while the interface
        /// gives Id no setter.
        /// </summary>
        RecordingsLengthAlertConfiguration Configuration { get; set; }
        int Id { get; }
    }

    public interface IInput_RecordingsGapAlert : IInputBoolElement
    {
        RecordingsGapAlertConfiguration Configuration { get; set; }
        int Id { get; }
    }

    public interface IInput_ComunicateDetection : IInputBoolElement
    {
        int Id { get; }
    }

    public interface IInput_DSCOutput : IInputBoolElement
    {
        int Id { get; }
    }

    public interface IInput_DSCPartitionAlarm : IInputBoolElement
    {
        int Id { get; }
    }

    public interface IInput_DSCPartitionArmed : IInputBoolElement
    {
        int Id { get; }
    }

    public interface IInput_DSCPartitionDisarmed : IInputBoolElement
    {
        int Id { get; }
    }

    public interface IInput_DSCPartitionFault : IInputBoolElement
    {
        int Id { get; }
    }

    public interface IInput_DSCPartitionTamper : IInputBoolElement
    {
        int Id { get; }
    }

    public interface IInput_DSCZone : IInputBoolElement
    {
        int Id { get; }
    }

    public interface IInput_DSCZoneAlarm : IInputBoolElement
    {
        int Id { get; }
    }

    public interface IInput_DSCZoneOpen : IInputBoolElement
    {
        int Id { get; }
    }

    public interface IInput_DSCZoneTamper : IInputBoolElement
    {
        int Id { get; }
    }

    public interface IInput_DigitalInput : IInputBoolElement
    {
        int Id { get; }
    }

    public interface IInput_LoginOk : IInputBoolElement
    {
        string User { get; set; }
    }

    public interface IInput_MotionDetectionCounter : IInputBoolElement
    {
        int Id { get; }
    }

    public interface IInput_MotionDetectionZone : IInputBoolElement
    {
        int Id { get; }
    }

    public interface IInput_Pos : IInputBoolElement
    {
        int Id { get; }
    }

    public interface IInput_RecordInfo : IInputBoolElement
    {
        int Id { get; }
    }
}
