/*
 * Internal generic contract: a list of parameters of type T and a StartOffcet.
 */
using System.Collections.Generic;

namespace NorroTor.Interfaces
{
    internal interface IAmbientListParametersElem<T>
    {
        uint StartOffcet { get; set; }
        List<T> Parameters { get; set; }
    }
}
