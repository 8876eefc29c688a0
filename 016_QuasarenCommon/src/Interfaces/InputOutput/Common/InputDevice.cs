namespace Quasaren.Common.Interfaces.InputOutput.Common
{
    /// <summary>
    /// Inputs that come from a device.
    /// </summary>
    public interface IInput_Device : IInputBaseElement
    {
    }

    /// <summary>
    /// A remote server (re)started.
    /// </summary>
    public interface IInputSignal_QuasarenStartUp : IInput_Device, IInputBoolElement
    {
    }
}
