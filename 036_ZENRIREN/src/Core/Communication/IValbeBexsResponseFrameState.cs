/*
 * State response: frame data plus the states of the controller's elements.
 */
using ZENRIREN.Core.Entities;

namespace ZENRIREN.Core.Communication
{
    public interface IValbeBexsResponseFrameState : IValbeBexResponseFrameData
    {
        ControllerElementsState ControllerElementStates { get; set; }
    }
}
