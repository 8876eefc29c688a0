/*
 * Contract for an element that has a name and is tied to a list of camera ids.
 */
using System.Collections.Generic;

namespace Quasaren.InputOutputCommon {
    public interface IStreamListIOElement {
        string Name { get; set; }
        List<int> CameraIdList { get; set; }

    }
}
