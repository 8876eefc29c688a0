/*
 * Describes a camera stream under a parent device, with its media path, the tracks that are
 * enabled and its QUASAREN identifiers. DoCommand maps PTZ-style orders onto camera functions and
 * passes them to the parent QUASAREN, or triggers an alarm there. Orders, states and log types are
 * offered as lists built on each read. StreamShot derives from Stream for a view tied to an
 * existing stream and carries rotation, tilt and zoom; it offers no orders or states and a reduced
 * set of log types.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Quasaren.Common.Enums.PTZ;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class Stream : SystemElem, IUndeletableElement
    {
        public string Path { get; set; }
        public string PathDivision { get; set; }
        public bool VideoEnable { get; set; }
        public bool AudioEnable { get; set; }
        public bool OtherEnable { get; set; }
        public bool IsFishEye { get; set; }
        public int QUASARENId { get; set; }
        public int OwnerQUASARENId { get; set; }
        public Stream() { }

        public Stream(string name, long parentId)
            : base(name, parentId)
        {
            // The owner is copied from the parent when the parent is already registered in
            // AppObjects; otherwise Owner keeps its default.
            if (AppObjects.Instance.GetAppObjectById(parentId) != null)
                this.Owner = AppObjects.Instance.GetAppObjectById(parentId).Owner;
        }

        public Stream(string name, long parentId, string path, bool video,
            bool audio, bool other, int quasaRenId, int ownerQUASARENId)
            : base(name, parentId)
        {
            Path = path;
            VideoEnable = video;
            AudioEnable = audio;
            OtherEnable = other;
            this.QUASARENId = quasaRenId;
            this.OwnerQUASARENId = ownerQUASARENId;
            if(AppObjects.Instance.GetAppObjectById(parentId) != null)
                this.Owner = AppObjects.Instance.GetAppObjectById(parentId).Owner;
        }

        internal override void DoCommand(Order order)
        {
            // Commands are acted on only when the direct parent is a QUASAREN; otherwise nothing
            // happens.
            if(AppObjects.Instance.GetAppObjectById(ParentId) is QUASAREN parent)
            {
                // Kinds not matched below keep the none function and are still forwarded.
                PTZcameraFunction function = PTZcameraFunction.none;
                switch(order.Kind)
                {
                    case OrderKind.preset:
                        function = PTZcameraFunction.moveToPreset; 
                        break;
                    case OrderKind.pattern:
                        function = PTZcameraFunction.movePatern; 
                        break;
                    case OrderKind.tour:
                        function = PTZcameraFunction.moveTour; 
                        break;
                    case OrderKind.autoscan:
                        function = PTZcameraFunction.moveAutoScan; 
                        break;
                    case OrderKind.home:
                        function = PTZcameraFunction.moveHome; 
                        break;
                    case OrderKind.autofocus:
                        function = PTZcameraFunction.moveFocusAuto; 
                        break;
                    case OrderKind.Alarm:
                        // An alarm order bypasses the PTZ path and returns before SetPTZCommand is
                        // called.
                        parent.TriggerAlarm(this);
                        return;
                }
                // The numeric argument travels with the order; an order that is not a NumericOrder
                // arrives here as null.
                parent.SetPTZCommand(this, order as NumericOrder, function);
            }
        }

        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                return new List<Order> 
                {
                    new NumericOrder(OrderKind.preset, 0, 1000, 0),
                    new NumericOrder(OrderKind.pattern, 0, 1000, 0),
                    new NumericOrder(OrderKind.tour, 0, 1000, 0),
                    new NumericOrder(OrderKind.autoscan, 0, 1000, 0),
                    new NumericOrder(OrderKind.home, 0, 0, 0),
                    new NumericOrder(OrderKind.autofocus, 0, 0, 0),
                    new Order(OrderKind.Alarm)
                };
            }
        }

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> states = new List<State> { State.motion, State.recording };
                states.AddRange(base.PossibleStates);
                return states;
            }
        }

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> logTypes = new List<LogType>
                {
                    LogType.StreamSignalLost,
                    LogType.StreamCameUp,
                    LogType.StreamCameDown,
                    LogType.StreamMotionStateChangedEvent,
                    LogType.StreamRecStatusKnown,
                    LogType.appObjectDeleteMade
                };
                logTypes.AddRange(base.PossibleLogTypes);
                return logTypes;
            }
        }
    }

    [Serializable]
    public class StreamShot : Stream, INotLicensed
    {
        /// <summary>
        /// Id of the Stream this shot was made from.
        /// </summary>
        public long parentStreamID { get; set; }
        public double RotationAngle { get; set; }
        public double TiltAngle { get; set; }
        public double Zoom { get; set; }

        public StreamShot() { }

        /// <summary>
        /// Only the source stream's name and parent are passed on, through the constructor that
        /// copies the parent's owner; path, flags and ids keep their defaults, and the source is
        /// remembered by its Id.
        /// </summary>
        public StreamShot(Stream s) : base(s.Name, s.ParentId)
        {
            this.parentStreamID = s.Id;
        }

        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                return new List<Order>();
            }
        }

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // Starts from everything Stream offers and removes three log types; List.Remove
                // drops only the first occurrence of each.
                List<LogType> logTypes = new List<LogType>();
                logTypes.AddRange(base.PossibleLogTypes);
                logTypes.Remove(LogType.StreamCameDown);
                logTypes.Remove(LogType.appObjectDeleteMade);
                logTypes.Remove(LogType.StreamCameUp);
                return logTypes;
            }
        }

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // A shot reports no states at all, not even those of its bases.
                return new List<State>();
            }
        }
    }

}
