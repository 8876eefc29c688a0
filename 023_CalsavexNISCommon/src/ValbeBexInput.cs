/*
 * Handles an input on a ValbeBex controller with arm week and holiday schedules, a NO/NC contact
 * type and dirty tracking for settings not yet pushed. DoCommand turns a sendSettings order into
 * SendSettings(this), which is virtual so subclasses can redirect it. SETUP runs on the
 * controller's manager, found by ContID through ValbeBexAppObjectsManager. Its result sets IsDirty
 * and adds a GRANTED or DENIED configuration-changed log. CompareTo also sets IsDirty whenever the
 * base comparison reports a difference, so edits mark the input for sending.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Logs.Enum;
using Calsavex.NIS.Common.Entities;
using ZENRIREN.Core.Entities;
using ZENRIREN.Entities;
using ZENRIREN.Entities.Enums;
using Calsavex.NIS.Common.HolidaySchedules;
using Calsavex.NIS.Common.WeekSchedules;
using Kernel = Calsavex.NIS.Common.Kernel;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ValbeBexInput : Input,ZENRIREN.Entities.IValbeBexSettableInput,ICloneable,IUndeletableElement
    {
        public ValbeBexInput()
        {
        }

        /// <summary>
        /// The base takes nb before parentId, unlike this constructor. Defaults are week schedule
        /// 301, holiday schedule 303 and a normally-open contact.
        /// </summary>
        public ValbeBexInput(string name,long contId,long parentId, int nb)
            : base(name,nb,parentId)
        {
            ContID = contId;
            ArmWeekScheduleId = 301;
            ArmHolidayScheduleId = 303;
            NO_NC = NO_NC.NO;
        }

        #region IValbeBexSettableInput Members

        public long ContID { get; set; }

        #endregion
        #region IAutomaObject Members

        /// <summary>
        /// Not virtual, so a subclass redeclaring it hides it instead of overriding it.
        /// </summary>
        public void SetConnected()
        {
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.connected, true);
        }

        public void SetDisconnected()
        {
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.connected, false);

        }
        #endregion
        #region ICloneable Members

        /// <summary>
        /// Shallow copy: any reference-typed state from Input is shared between the original and
        /// the clone.
        /// </summary>
        public object Clone()
        {
            return base.MemberwiseClone();
        }

        #endregion

        /// <summary>
        /// Any non-zero base result sets IsDirty, and the return is IsDirty as 1 or 0. Example:
        /// base returns -1 → IsDirty true → returns 1. Base returns 0 while IsDirty is already true
        /// → still 1, until a successful SendSettings clears it.
        /// </summary>
        public override int CompareTo(object obj)
        {
            if (Convert.ToBoolean(base.CompareTo(obj)))
            {
                IsDirty = true;
            }
            return Convert.ToInt16(IsDirty);
        }

        #region IValbeBexSettableElement Members
        /// <summary>
        /// Virtual so subclasses can supply their own message. The status maps true to GRANTED and
        /// false to DENIED.
        /// </summary>
        protected virtual DeviceLog GetConfChangedLog(bool status)
        {

            return new DeviceLog(ConstantHelper.DEVICE_CONFIGURATIONCHANGED, this, Name,
                                 Translation.dictionary.Instance["InputConfigurationHasBeenChanged"] + " ", DateTime.Now,
                                 status ? LogStatus.GRANTED : LogStatus.DENIED, true);
        }
        public int[] GetInputWeekSchedule()
        {
            // Resolves the arm week schedule id through the kernel and converts its ValbeBex token
            // into the array sent to the controller.
            return SingletonBase<Kernel, Kernel.KernelFactory>.Instance.Torlaren.WeekSchedules.Get(ArmWeekScheduleId).GetWeekSchedule<IValbeBexWeekScheduleToken>().ConvertToArray();
        }

        public int[] GetInputHolidaySchedule()
        {
            return SingletonBase<Kernel, Kernel.KernelFactory>.Instance.Torlaren.HolidaySchedules.Get(ArmHolidayScheduleId).GetHolidaySchedule<IValbeBexHolidayScheduleToken>().ConvertToArray();
        }

        /// <summary>
        /// With no controller found, IsDirty is left unchanged and nothing is logged. Otherwise
        /// IsDirty becomes the inverse of the SETUP result, and a log is added in both cases.
        /// </summary>
        public virtual void SendSettings()
        {
            var controller = ValbeBexAppObjectsManager.GetControllerWhereId(ContID);
            if (controller != null)
            {
                bool settingsStates = controller.ControllerManager.SETUP(this);
                if (settingsStates)
                {
                    IsDirty = false;
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(GetConfChangedLog(settingsStates));
                }
                else
                {
                    IsDirty = true;
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(GetConfChangedLog(settingsStates));
                }
            }
        }
        /// <summary>
        /// Sends elem, cast to a settable input (null when it is not one), while IsDirty and the
        /// log belong to this input.
        /// </summary>
        public virtual void SendSettings(IValbeBexSettableElement elem)
        {
            var controller = ValbeBexAppObjectsManager.GetControllerWhereId(ContID);
            if (controller != null)
            {
                bool settingsStates = controller.ControllerManager.SETUP(elem as IValbeBexSettableInput);
                if (settingsStates)
                {
                    IsDirty = false;
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(GetConfChangedLog(settingsStates));
                }
                else
                {
                    IsDirty = true;
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(GetConfChangedLog(settingsStates));
                }
            }
        }

        #endregion
        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // A new list on each read, listing the seven states an input of this kind can
                // show.
                return new List<State>()
                {
                    State.connected,
                    State.alarmProgram,
                    State.noLicense,
                    State.armed,
                    State.open,
                    State.alarm,
                    State.closed,
                };
            }
        }
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                return new List<Order>()
                    {
                        new Order(OrderKind.sendSettings)
                    };
            }
        }

        internal override void DoCommand(Order order)
        {
            if (order.Kind == OrderKind.sendSettings)
            {
                // Calls the elem overload with itself, so ValbeBexExtensionInput's override is the
                // one that runs for extension inputs.
                SendSettings(this);
            }
        }

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // NotResponding comes first, followed by every type the base class reports.
                var logs = new List<LogType>()
                               {
                                   LogType.NotResponding
                               };
                logs.AddRange(base.PossibleLogTypes);
                return logs;
            }
        }

        #region IValbeBexSettableInput Members

        public NO_NC NO_NC { get; set; }
        public long ArmWeekScheduleId { get; set; }
        public long ArmHolidayScheduleId { get; set; }
        public bool IsDirty { get; set; }

        #endregion
    }
}
