/*
 * Contract exposing a get-only list of AppObject items that callers can still modify.
 */
using Calsavex.NIS.Common;
using System.Collections.Generic;

namespace Calsavex.NIS.Client
{
    public interface INewDevice
    {
        List<AppObject> NewDevices { get; }
    }
}
