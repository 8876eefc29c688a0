using Quasaren.Common.Base.Accounts;
using Quasaren.Common.Enums.InputOutput;
using Quasaren.Common.InputOutput.IO;

namespace Quasaren.Common.Interfaces.InputOutput.Engine
{
    /// <summary>
    /// SignalAnalysisPeriod is a float, so fractional periods can be set.
    /// </summary>
    public interface IInputOutputEngine
    {
        void SaveToFile();
        float SignalAnalysisPeriod { set; get; }

    }
}
