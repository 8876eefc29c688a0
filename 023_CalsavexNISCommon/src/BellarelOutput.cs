/*
 * Represents a switchable output on a Bellarel device, identified by its number, DeviceAddress and
 * ParentDeviceType. DoCommand maps turnOn and turnOff orders to SetOutputState. SetOutputState
 * climbs the parent chain through AppObjects to the nearest BellarelCentral and asks its client to
 * set the output, logging an OrderError when the result is not completed.
 * CopyPropertiesFromAnother and IsTheSame rely on the same identifying fields.
 */
using Logs.Enum;
using Bellarel.Comunication.TCPFrame;
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class BellarelOutput : Output, INotLicensed, IUndeletableElement
    {
        /// <summary>
        /// No limit on output numbers for this type.
        /// </summary>
        public override int MaxNb => int.MaxValue; 
        public int DeviceAddress { get; set; }
        public Bellarel.Enums.BellarelDeviceType ParentDeviceType { get; set; }

        public BellarelOutput()
        {
            var x = DeviceAddress;
            var d = ParentDeviceType;
        }
        /// <summary>
        /// Shows the name followed by the output number, e.g. "Siren 3" for Name "Siren" and Nb 3.
        /// </summary>
        public override string DisplayName => $"{Name} {Nb.ToString()}";
        /// <summary>
        /// Nb goes to the base constructor. ParentDeviceType stays at its default and has to be set
        /// separately.
        /// </summary>
        public BellarelOutput(string name, Int64 parentId, int nb, int dev) : base(name, nb, parentId)
        {
            this.DeviceAddress = dev;
        }

        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // Base log types come first, then six output-specific ones; duplicates are not
                // removed.
                var res = new List<LogType>();
                res.AddRange(base.PossibleLogTypes);
                res.Add(LogType.info);
                res.Add(LogType.sensorAlarmed);
                res.Add(LogType.sensorRestored);
                res.Add(LogType.OrderError);
                res.Add(LogType.timedOutputActivated);
                res.Add(LogType.timedOutputReseted);
                return res;
            }
        }

        public override IEnumerable<State> PossibleStates
        {
            get
            {
                var res = new List<State>() { State.damage };
                res.AddRange(base.PossibleStates);
                return res;
            }
        }

        public override IEnumerable<Order> PossibleOrders { get { return new List<Order>() { new Order(OrderKind.turnOn), new Order(OrderKind.turnOff) }; } }

        /// <summary>
        /// Sends the on/off command through the BellarelCentral found among the ancestors. If the
        /// chain has no central, no command is sent.
        /// </summary>
        private void SetOutputState(bool state)
        {
            AppObject app = null;
            app = AppObjects.Instance.GetAppObjectById(this.ParentId);
            // The walk stops at the first BellarelCentral. It ends with null when an ancestor is
            // missing or is not a SystemElem, since only SystemElem exposes ParentId here.
            while (app != null && !(app is BellarelCentral))
            {
                app = app is SystemElem se ? AppObjects.Instance.GetAppObjectById(se.ParentId) : null;
            }
            if (app != null)
            {
                BellarelCentral p = app as BellarelCentral;
                if (p != null)
                {
                    var res = p.bellarelClient.GetControlOutput(DeviceAddress, Nb, state);
                    // A null response is not treated as an error; only a response whose result is
                    // not completed produces the OrderError log.
                    if (res != null && !res.Result.IsCempleted)
                    {
                        Kernel.Instance.AddLog(new DeviceLog(LogType.OrderError, this, this.Name, Translation.dictionary.Instance["Error in set output state"], DateTime.Now, true));
                    }
                }
            }
        }

        internal override void DoCommand(Order order)
        {
            // Null orders and kinds other than turnOn and turnOff are ignored without logging.
            if (order == null)
            {
                return;
            }
            switch (order.Kind)
            {
                case OrderKind.turnOn:
                    SetOutputState(true);
                    break;
                case OrderKind.turnOff:
                    SetOutputState(false);
                    break;
                default:
                    break;
            }
            return;
        }

        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
            // The device-specific fields are copied only when the source is also a BellarelOutput;
            // otherwise just the base properties are taken.
            if (anotherAppObject is BellarelOutput tmp)
            {
                this.DeviceElementInformation = tmp.DeviceElementInformation;
                this.DeviceAddress = tmp.DeviceAddress;
                this.ParentDeviceType = tmp.ParentDeviceType;
                this.Nb = tmp.Nb;
            }
        }

        public override bool IsTheSame(AppObject objectToCompare)
        {
            // Identity is the output number plus device address and parent device type. The name
            // is not compared, so a renamed output still matches.
            if (objectToCompare is BellarelOutput)
            {
                var tmp = objectToCompare as BellarelOutput;
                return tmp.Nb == Nb && tmp.DeviceAddress == DeviceAddress && tmp.ParentDeviceType == ParentDeviceType;
            }
            return false;
        }
    }

}
