using ZENRIREN.Core.Entities;

namespace ZENRIREN.Core.Communication
{
    /// <summary>
    /// A state reply; the states block follows the reply type byte.
    /// </summary>
    internal sealed class ValbeBexResponseFrameState : IValbeBexsResponseFrameState
    {
        public ValbeBexResponseFrameState(ValbeBexResponseData frameData)
        {
            FrameData = frameData;
            ControllerElementStates = new ControllerElementsState(frameData.Frame, 4);
        }

        public ValbeBexResponseData FrameData { get; set; }
        public ControllerElementsState ControllerElementStates { get; set; }
    }
}
