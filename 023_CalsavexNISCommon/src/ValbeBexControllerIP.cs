/*
 * Describes a ValbeBex controller reached over IP: network settings, a port, and hardware counts
 * filled in from the controller type given to the constructor. Both constructors set the same
 * counts from a switch and then derive PossibleDoorCount from the chosen type. Only the
 * constructor that also takes mask, gateway and MAC sets DoorCount. CanAdd needs a non-empty IP
 * and DoorCount above zero, so it can return true only once DoorCount has been set another way
 * when the shorter constructor was used. ForceConnect builds the per-controller manager and event
 * builder that other code reaches through ControllerManager.
 */
using Calsavex.NIS.Common.Entities;
using System;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ValbeBexControllerIP : ValbeBexControllerBase, ZENRIREN.Entities.IValbeBexSettableControllerIP
    {
        public virtual string IP { get; set; }
        public virtual string Mask { get; set; }
        public virtual string Gateway { get; set; }
        /// <summary>
        /// XmlSerializer skips this array, so the MAC is not written to or read from XML with the
        /// other settings.
        /// </summary>
        [XmlIgnore]
        public virtual byte[] MAC { get; set; }
        public virtual int PortNb { get; set; }
        /// <summary>
        /// Overridden so that an IP controller carries its own address value; both constructors
        /// force it to 0.
        /// </summary>
        public override int Address { get; set; }

        public ValbeBexControllerIP()
        {
        }

        /// <summary>
        /// Sets no mask, gateway, MAC or DoorCount. For an ETHSB04 it sets 4 inputs, 5 outputs, 4
        /// readers, 4 doors max, 4 exit buttons and 4 door magnet inputs.
        /// </summary>
        public ValbeBexControllerIP(string name, string ip, int portNb, ZENRIREN.Entities.Enums.CONTROLLER_TYPE ct)
            : base(name)
        {
            IP = ip;
            PortNb = portNb;
            Address = 0;
            // A type with no matching case sets no counts, and ControllerType keeps whatever value
            // it had before the switch.
            switch (ct)
            {
                case ZENRIREN.Entities.Enums.CONTROLLER_TYPE.ETHSB02:
                    InputCount = 2;
                    OutputCount = 3;
                    ReaderCount = 2;
                    MaxDoorCount = 2;
                    ExitButtonCount = 2;
                    DoorMagnetInputCount = 2;
                    ControllerType = ZENRIREN.Entities.Enums.CONTROLLER_TYPE.ETHSB02;
                    break;
                case ZENRIREN.Entities.Enums.CONTROLLER_TYPE.ETHSB04:
                    InputCount = 4;
                    OutputCount = 5;
                    ReaderCount = 4;
                    MaxDoorCount = 4;
                    ExitButtonCount = 4;
                    DoorMagnetInputCount = 4;
                    ControllerType = ZENRIREN.Entities.Enums.CONTROLLER_TYPE.ETHSB04;
                    break;
                // The two INKBOARD cases set neither ExitButtonCount nor DoorMagnetInputCount, so
                // those keep their prior values.
                case ZENRIREN.Entities.Enums.CONTROLLER_TYPE.INKBOARD:
                    InputCount = 1;
                    OutputCount = 2;
                    ReaderCount = 1;
                    MaxDoorCount = 1;
                    ControllerType = ZENRIREN.Entities.Enums.CONTROLLER_TYPE.INKBOARD;
                    break;
                case ZENRIREN.Entities.Enums.CONTROLLER_TYPE.INKBOARD_ETH:
                    InputCount = 1;
                    OutputCount = 2;
                    ReaderCount = 1;
                    MaxDoorCount = 1;
                    ControllerType = ZENRIREN.Entities.Enums.CONTROLLER_TYPE.INKBOARD_ETH;
                    break;
            }
            // Computed from ControllerType rather than from ct, so the lookup follows what the
            // switch assigned.
            PossibleDoorCount = ValbeBexStaticTools.GetDoorPossibleCount(ControllerType);
        }

        /// <summary>
        /// Same as the shorter constructor, but it also stores the network settings and sets
        /// DoorCount equal to MaxDoorCount (2, 4, 1 or 1), so CanAdd can succeed whenever an IP is
        /// given.
        /// </summary>
        public ValbeBexControllerIP(string name, string ip, int portNb, string mask, string gateway, byte[] mac, ZENRIREN.Entities.Enums.CONTROLLER_TYPE ct)
            : base(name)
        {
            IP = ip;
            PortNb = portNb;
            Mask = mask;
            Gateway = gateway;
            MAC = mac;
            Address = 0;
            switch (ct)
            {
                case ZENRIREN.Entities.Enums.CONTROLLER_TYPE.ETHSB02:
                    InputCount = 2;
                    OutputCount = 3;
                    ReaderCount = 2;
                    MaxDoorCount = 2;
                    ExitButtonCount = 2;
                    DoorMagnetInputCount = 2;
                    DoorCount = 2;
                    ControllerType = ZENRIREN.Entities.Enums.CONTROLLER_TYPE.ETHSB02;
                    break;
                case ZENRIREN.Entities.Enums.CONTROLLER_TYPE.ETHSB04:
                    InputCount = 4;
                    OutputCount = 5;
                    ReaderCount = 4;
                    MaxDoorCount = 4;
                    ExitButtonCount = 4;
                    DoorMagnetInputCount = 4;
                    DoorCount = 4;
                    ControllerType = ZENRIREN.Entities.Enums.CONTROLLER_TYPE.ETHSB04;
                    break;
                case ZENRIREN.Entities.Enums.CONTROLLER_TYPE.INKBOARD:
                    InputCount = 1;
                    OutputCount = 2;
                    ReaderCount = 1;
                    MaxDoorCount = 1;
                    DoorCount = 1;
                    ControllerType = ZENRIREN.Entities.Enums.CONTROLLER_TYPE.INKBOARD;
                    break;
                case ZENRIREN.Entities.Enums.CONTROLLER_TYPE.INKBOARD_ETH:
                    InputCount = 1;
                    OutputCount = 2;
                    ReaderCount = 1;
                    MaxDoorCount = 1;
                    DoorCount = 1;
                    ControllerType = ZENRIREN.Entities.Enums.CONTROLLER_TYPE.INKBOARD_ETH;
                    break;
            }
            PossibleDoorCount = ValbeBexStaticTools.GetDoorPossibleCount(ControllerType);
        }

        #region IAccessController Members

        /// <summary>
        /// Replaces ControllerManager and the event builder on each call. The builder comes from
        /// the kernel singleton's factory and is bound to this controller. It returns false
        /// whatever IsControllerAvailable finds.
        /// </summary>
        protected override bool ForceConnect()
        {
            ControllerManager = new ZENRIREN.Core.Entities.ValbeBexManager(this);
            _eventBuilder = SingletonBase<Kernel, Kernel.KernelFactory>.Instance.Torlaren.ValbeBexEventBuilderFactory.CreateEventBuilder(this);
            
            // OnAccessResolved is attached before the availability check runs.
            _eventBuilder.AccessResolved += OnAccessResolved;
            IsControllerAvailable();
            return false;
        }

        public bool CanAdd()
        {
            if (!string.IsNullOrEmpty(IP) && DoorCount > 0)
            {
                return true;
            }
            return false;
        }

        #endregion
    }
}
