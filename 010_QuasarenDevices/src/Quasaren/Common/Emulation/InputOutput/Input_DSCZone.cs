using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.InputOutput;

namespace Quasaren.Common.Emulation.InputOutput
{
    #region ABSTRACT CLASSESS
    

    #endregion
}
