/*
 * Engine contract with a file save call and a settable float period for signal analysis.
 */
using Quasaren.Common.Base.Accounts;
using Quasaren.Common.Enums.InputOutput;

namespace Quasaren.Common.Interfaces.InputOutput.Engine
{
    public interface IInputOutputEngine
    {
        void SaveToFile();
        float SignalAnalysisPeriod { set; get; }

    }
}
