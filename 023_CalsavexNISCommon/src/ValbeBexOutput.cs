/*
 * Handles an output on a ValbeBex controller: an on/off delay, an association mode, and checked
 * lists of inputs, door magnets, exit buttons and readers that can drive it. DoCommand resolves
 * the controller in AppObjects by ContID and routes on/off through its ControllerManager.
 * sendSettings calls SendSettings, which looks the controller up through ValbeBexAppObjectsManager
 * and logs only when SETUP succeeds. Unlike inputs and doors, no shown method here sets IsDirty.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using ZENRIREN.Core.Entities;
using ZENRIREN.Core.Public.Entities;
using ZENRIREN.Entities;
using ZENRIREN.Entities.Enums;
using Utilities.Lists;
using Kernel = Calsavex.NIS.Common.Kernel;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ValbeBexOutput:Output,IValbeBexSettableOutput,IUndeletableElement
    {
        public ValbeBexOutput()
        {
        }

        /// <summary>
        /// The base receives nb before parentId. ContID is kept only in this class.
        /// </summary>
        public ValbeBexOutput(string name, long parentId, long contId, int nb)
            : base(name, nb, parentId)
        {
            ContID = contId;
        }

        #region IValbeBexSettableOutput Members

        public long ContID { get; set; }

        /// <summary>
        /// Orders are ignored when the controller cannot be resolved, and any other kind is ignored
        /// too.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            var contr = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(ContID) as ValbeBexControllerBase;
            if (contr != null)
            {
                switch (order.Kind)
                {
                    case OrderKind.turnOn:
                        contr.ControllerManager.ToggleOnOutput(this);
                        break;
                    case OrderKind.turnOff:
                        contr.ControllerManager.ToggleOffOutput(this);
                        break;
                    case OrderKind.sendSettings:
                        this.SendSettings();
                        break;
                    default:
                        break;
                } 
            }
        }
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // A new list on each read, offering a settings push plus on and off.
                return new List<Order>()
                    {
                        new Order(OrderKind.sendSettings),
                        new Order(OrderKind.turnOn),
                        new Order(OrderKind.turnOff)                     
                    };
            }
        }
       #endregion

        #region IAutomaObject Members

        public void SetConnected()
        {
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.connected, true);
        }

        public void SetDisconnected()
        {
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.connected, false);
        }

        #endregion

        # region IComparable

        /// <summary>
        /// Returns -1 for any object, including itself, without consulting the base comparison.
        /// </summary>
        public override int CompareTo(object obj)
        {
            return -1;
        }

        #endregion

        #region IValbeBexSettableOutput Members

        public int Delay { get; set; }
        public OUTPUT_ASSOCIATE_MODE AssociateMode { get; set; }
        private bool IsSame<T>(List<T> list) where T : IValbeBexSettableOutput
        {
            return true;
        }
        public virtual void SendSettings()
        {
            var controller = ValbeBexAppObjectsManager.GetControllerWhereId(ContID);
            // The && stops SETUP from being called when no controller is found. A failed SETUP
            // adds no log and leaves IsDirty unchanged.
            if ((controller != null) && (controller.ControllerManager.SETUP(this)))
            {
                // The log text is the fixed English string, not a translated one.
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(ConstantHelper.DEVICE_CONFIGURATIONCHANGED, this, Name,
                    "changed association of elements", DateTime.Now, true));
            }
        }

        public void SendSettings(IValbeBexSettableElement elem)
        {
        }
        public bool IsDirty { get; set; }
        #endregion

        #region IValbeBexSettableOutput Members


        /// <summary>
        /// None of the association lists is created by either constructor, so each stays null until
        /// assigned.
        /// </summary>
        public List<CheckedListItem<AssociatedInput>> AssociatedInputs { get; set; }

        public List<CheckedListItem<AssociatedDoorMagnet>> AssocietedDoorMagnetInputs { get; set; }

        public List<CheckedListItem<AssociatedExitButton>> AssocietedExitButtons { get; set; }

        public List<CheckedListItem<AssociatedReader>> AssociatedReadersValid { get; set; }

        public List<CheckedListItem<AssociatedReader>> AssociatedReadersInvalid { get; set; }

        public List<CheckedListItem<AssociatedReader>> AssociatedReadersThreatenCode { get; set; }
        #endregion
    }
}
