using System;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.InputOutputModule.InputOutputEngine;

namespace Quasaren.Common.Base.InputOutput
{
    /// <summary>
    /// A yes/no input whose condition is read from a camera.
    /// </summary>
    [Serializable]
    public abstract class Input_BoolCamera : Input_BoolClass
    {
        protected ICamera camera;

        protected Input_BoolCamera(ICamera camera)
        {
            this.camera = camera;
        }
    }
}
