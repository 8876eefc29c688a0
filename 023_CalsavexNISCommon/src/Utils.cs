/*
 * Serializable carriers for simulator state changes and id pairings: a single state change, one
 * change applied to a list of ids, an analog reading, an id with its state table, and a triple of
 * ids.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ChangeStateSim
    {
        public long IdSim { get; set; }
        public State State { get; set; }
        public int Val { get; set; }

        public ChangeStateSim()
        {

        }

        public ChangeStateSim(long id, State state, int val)
        {
            IdSim = id;
            State = state;
            Val = val;
        }
    }

    [Serializable]
    public class ChangeStateSimList
    {
        public System.Collections.Generic.List<long> IdSimList { get; set; }
        public State State { get; set; }
        public int Val { get; set; }

        public ChangeStateSimList()
        { }

        /// <summary>
        /// Stores the given list itself, so later changes the caller makes to that list show up
        /// here.
        /// </summary>
        public ChangeStateSimList(System.Collections.Generic.List<long> idList, State state, int val)
        {
            IdSimList = idList;
            State = state;
            Val = val;
        }
    }

    [Serializable]
    public class ChangeStateAnalogInputSim : ChangeStateSim
    {
        public double Temperature { get; set; }

        public ChangeStateAnalogInputSim()
        {

        }

        /// <summary>
        /// Sets only IdSim and Temperature. State and Val keep their defaults: the zero value of
        /// State, and 0.
        /// </summary>
        public ChangeStateAnalogInputSim(long id, double temperature)
        {
            this.IdSim = id;
            this.Temperature = temperature;

        }

    }

    [Serializable]
    public class IdAndStateTable
    {
        public long Id { get; set; }
        public StateTable StateTable { get; set; }

        /// <summary>
        /// No parameterless constructor is declared, so the object can only be built with both
        /// values.
        /// </summary>
        public IdAndStateTable(long id, StateTable stateTable)
        {
            Id = id;
            this.StateTable = stateTable;
        }
    }

    [Serializable]
    public class IdsSimTorlarenParent
    {
        public long IdSim { get; set; }
        public long IdTorlaren { get; set; }
        public long IdParent { get; set; }
        public IdsSimTorlarenParent(long simId, long torlarenId, long parentId)
        {
            IdSim = simId;
            IdTorlaren = torlarenId;
            IdParent = parentId;
        }
    }
}
