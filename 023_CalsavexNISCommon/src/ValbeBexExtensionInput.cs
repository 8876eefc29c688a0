/*
 * Handles an input on a ValbeBex extension. Its settings go to the controller found through
 * ValbeBexAppObjectsManager by ContID, and the result sets IsDirty and adds a
 * configuration-changed log. Everything else, including the schedule defaults and DoCommand, is
 * inherited from ValbeBexInput. DoCommand's sendSettings reaches the override of
 * SendSettings(elem) here because that method is virtual.
 */
using System;
using System.Xml.Serialization;
using Logs.Enum;
using Calsavex.NIS.Common.Entities;
using Calsavex.NIS.Common.HolidaySchedules;
using Calsavex.NIS.Common.Repositories;
using Calsavex.NIS.Common.WeekSchedules;
using ZENRIREN.Entities;
using ZENRIREN.Entities.Enums;
using Kernel = Calsavex.NIS.Common.Kernel;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// An extension input is a ValbeBexInput with its own settings push. The constructor order
    /// (parentId, contId) is reversed relative to the base.
    /// </summary>
    [Serializable]
    public class ValbeBexExtensionInput : ValbeBexInput, IValbeBexSettableExInput
    {
        public ValbeBexExtensionInput(string name, long parentId, long contId, int nb)
            : base(name, contId, parentId, nb)
        {

        }

        public ValbeBexExtensionInput()
        {
        }

        #region IValbeBexSettableExInput Members

        /// <summary>
        /// Sends this input. With no controller found, IsDirty is left unchanged and nothing is
        /// logged. The log text comes from the base GetConfChangedLog, which reads as an input
        /// configuration change.
        /// </summary>
        public override void SendSettings()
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
        /// This override passes this, not elem, to SETUP, so it behaves the same as the
        /// parameterless overload.
        /// </summary>
        public override void SendSettings(IValbeBexSettableElement elem)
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

        #endregion

        #region IAutomaObject Members

        /// <summary>
        /// Hides the base method of the same name, and both bodies set connected on the kernel.
        /// Which body runs depends on the compile-time type of the reference used.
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

        #region IAutomaObject Members


        /// <summary>
        /// Also hides the base method, with the same body. It resolves ArmHolidayScheduleId through
        /// the kernel's holiday schedules and converts the ValbeBex token to an array.
        /// </summary>
        public int[] GetInputHolidaySchedule()
        {
            return SingletonBase<Kernel, Kernel.KernelFactory>.Instance.Torlaren.HolidaySchedules.Get(ArmHolidayScheduleId).GetHolidaySchedule<IValbeBexHolidayScheduleToken>().ConvertToArray();

        }

        #endregion
    }
}
