using System.Collections.Generic;
using ZENRIREN.Core.Entities;
using ZENRIREN.Core.Enums;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Turns the door state codes of a controller's state reply into the door states to set:
    /// index i gives the states of door i + 1. A door in its normal state is closed with no
    /// alarm; open too long and break-in set openToLong and alarm, as the matching alarms do.
    /// </summary>
    public class ConverterControlToDoorsState
    {
        private readonly List<StateValuePair>[] doors;

        public ConverterControlToDoorsState(ControllerElementsState controllerState, int doorCount)
        {
            doors = new List<StateValuePair>[doorCount];
            for (int i = 0; i < doorCount; i++)
            {
                VALBEBEX_DOOR_STATE state = i < controllerState.DoorStates.Length ? controllerState.DoorStates[i] : VALBEBEX_DOOR_STATE.doorNormal;
                doors[i] = new List<StateValuePair>
                {
                    new StateValuePair(State.closed, state == VALBEBEX_DOOR_STATE.doorNormal ? 1 : 0),
                    new StateValuePair(State.openToLong, state == VALBEBEX_DOOR_STATE.doorOpenToLong ? 1 : 0),
                    new StateValuePair(State.alarm, state == VALBEBEX_DOOR_STATE.breakInto ? 1 : 0)
                };
            }
        }

        public IEnumerable<StateValuePair> this[int doorIndex]
        {
            get { return doors[doorIndex]; }
        }
    }
}
