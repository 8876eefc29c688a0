/*
 * Describes a controller element. It adds sabotage and damage states and line and communication
 * log types on top of the base lists. Two controllers are matched by ControllerId, falling back to
 * SerialNumber when either id is unset (long.MinValue). The door, input and output collections and
 * the server link are runtime-only, and CopyPropFromObject transfers only the identifying fields.
 */
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AssaController : SystemElem, IHasChildrenToChangeParentId
    {
        /// <summary>
        /// The child collections and the server link are NonSerialized, so binary deserialization
        /// does not restore them.
        /// </summary>
        [NonSerialized]
        private IEnumerable<AssaDoor> _doors;
        [NonSerialized]
        private IEnumerable<AssaInput> _inputs;
        [NonSerialized]
        private IEnumerable<AssaOutput> _outputs;
        [NonSerialized]
        private AssaServer _server;

        /// <summary>
        /// Starts each child collection as an empty sequence, so a freshly built controller
        /// enumerates as empty rather than null.
        /// </summary>
        public AssaController()
        {
            _doors = Enumerable.Empty<AssaDoor>();
            _inputs = Enumerable.Empty<AssaInput>();
            _outputs = Enumerable.Empty<AssaOutput>();
        }

        /// <summary>
        /// The controller's own states come first, followed by the base states; duplicates are not
        /// removed.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                var result = new List<State>
                {
                    State.sabotage,
                    State.damage
                };
                result.AddRange(base.PossibleStates);
                return result;
            }
        }

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                var result = new List<LogType>
                {
                    LogType.lineProblem,
                    LogType.documentEvent,
                    LogType.alert,
                    LogType.communicationLost,
                    LogType.communicationEstablished
                };
                result.AddRange(base.PossibleLogTypes);
                return result;
            }
        }

        internal IEnumerable<AssaDoor> Doors { get { return _doors; } }
        internal IEnumerable<AssaOutput> Outputs { get { return _outputs; } }
        internal IEnumerable<AssaInput> Inputs { get { return _inputs; } }
        internal AssaServer Server { get { return _server; } set { _server = value; } }

        public string SerialNumber { get; set; }

        public long ControllerId { get; set; }

        /// <summary>
        /// If either ControllerId is long.MinValue, matching falls back to SerialNumber, and both
        /// serials must be non-empty. For example, this = 5 and other = long.MinValue with equal
        /// serials "S1" gives true. Otherwise only the ids decide. Any other type gives false.
        /// </summary>
        public override bool IsTheSame(AppObject other)
        {
            if (other is AssaController)
            {
                var otherAC = ((AssaController)other);
                if (otherAC.ControllerId == long.MinValue || this.ControllerId == long.MinValue)
                {
                    if (string.IsNullOrEmpty(otherAC.SerialNumber) || string.IsNullOrEmpty(this.SerialNumber))
                        return false;
                    else
                        return otherAC.SerialNumber == this.SerialNumber;
                }
                else
                    return otherAC.ControllerId == this.ControllerId;
            }
            return false;
        }

        /// <summary>
        /// Copies Name, ControllerId, SerialNumber and ParentId. Other types are ignored, and
        /// children and Server are left untouched.
        /// </summary>
        internal override void CopyPropFromObject(AppObject device)
        {
            if (device is AssaController)
            {
                var controller = (AssaController)device;
                this.Name = controller.Name;
                this.ControllerId = controller.ControllerId;
                this.SerialNumber = controller.SerialNumber;
                this.ParentId = controller.ParentId;
            }
        }

        internal void Disconnect()
        {
           
        }
    }
}
