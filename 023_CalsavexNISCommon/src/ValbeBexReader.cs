/*
 * A controller's card reader, holding its authentication and anti-passback settings, which it can
 * push to that controller. The reader finds its controller through ContID and calls SETUP on its
 * ControllerManager. The result sets or clears IsDirty and is logged through Kernel.
 */
using Calsavex.NIS.Common.Essential.Integrations.KaDe;
using System;
using System.Collections.Generic;
using ZENRIREN.Entities;
using ZENRIREN.Entities.Enums;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
	[Serializable]
	public class ValbeBexReader : Reader, IValbeBexSettableReader, ICloneable, IUndeletableElement, Entities.IAccessReader
	{

		public ValbeBexReader()
		{
		}

		/// <summary>
		/// New readers default to confirm for controlled time, code for uncontrolled time and an
		/// empty ThreatenCode; other settings keep their type defaults.
		/// </summary>
		public ValbeBexReader(string name, long contId, long parentId, int nb) : base(name, nb, parentId) 
		{
			ContID = contId;
			AutModeControlTime = AUTHENTICATION_MODE_OF_CONTROLLED_TIME.confirm;
			AutModeUnControltime = AUTHENTICATION_MODE_OF_UNCONTROLLED_TIME.code;
			ThreatenCode = string.Empty;
		}

        public long ContID { get; set; }
		public AUTHENTICATION_MODE_OF_CONTROLLED_TIME AutModeControlTime { get; set; }
		public AUTHENTICATION_MODE_OF_UNCONTROLLED_TIME AutModeUnControltime { get; set; }
		public FIRST_CARD_AUTHENTICATION FirstCardAut { get; set; }
		public MULTI_CARD_AUTHENTICATION MultiCardAut { get; set; }
		public bool RemoteAut { get; set; }
		public bool AntiPassbackGroup1 { get; set; }
		public bool AntiPassbackGroup2 { get; set; }
		public string ThreatenCode { get; set; }
		public bool IsDirty { get; set; }

		public object Clone()
		{
			return this.MemberwiseClone();
		}

		/// <summary>
		/// IsDirty is sticky: a non-zero base result sets it, and a zero result never clears it.
		/// The method returns 1 while the reader is dirty and 0 otherwise; for example, a base
		/// result of -1 converts to true, sets IsDirty and returns 1.
		/// </summary>
		public override int CompareTo(object obj)
		{
			if (Convert.ToBoolean(base.CompareTo(obj)))
			{
				IsDirty = true;
			}
			return Convert.ToInt16(IsDirty);
		}

        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders => new List<Order> { new Order(OrderKind.sendSettings) };

        internal override void DoCommand(Order order)
        {
            if (order.Kind == OrderKind.sendSettings)
                SendSettings();
        }

        private DeviceLog GetConfChangedLog(bool status)
        {
            return new DeviceLog(Logs.Enum.LogType.KaDeReaderUpdated, this, Name, Translation.dictionary.Instance["ReaderConfigurationHasBeenChanged"] + " ",
                DateTime.Now, status ? LogStatus.successfull : LogStatus.failed, true);
        }

        /// <summary>
        /// If no controller matches ContID, nothing is sent, IsDirty keeps its value and nothing is
        /// logged. Otherwise success clears IsDirty, failure sets it, and both outcomes are logged.
        /// </summary>
        public virtual void SendSettings()
        {
            var contrObj = ValbeBexAppObjectsManager.GetControllerWhereId(this.ContID);
            if (contrObj != null)
            {
                var success = contrObj.ControllerManager.SETUP(this);
                if (success)
                {
					IsDirty = false;
					Kernel.Instance.AddLog(GetConfChangedLog(success));
                }
				else
                {
					IsDirty = true;
					Kernel.Instance.AddLog(GetConfChangedLog(success));
				}
			}
		}


        [IgnorePropertyOnComparasion]
		[XmlIgnore]
        private IValbeBexSettableController Controller => ValbeBexAppObjectsManager.GetControllerWhereId(this.ContID);

        /// <summary>
        /// Ignores elem unless it is an IValbeBexSettableReader. The outcome of sending elem
        /// updates this reader's IsDirty and log entry.
        /// </summary>
        public virtual void SendSettings(IValbeBexSettableElement elem)
		{
			if (elem is IValbeBexSettableReader)
			{
				var reader = elem as IValbeBexSettableReader;

				if (this.Controller != null)
                {
					var success = this.Controller.ControllerManager.SETUP(reader);
					if (success)
					{
						IsDirty = false;
						Kernel.Instance.AddLog(GetConfChangedLog(success));
					}
					else
					{
						IsDirty = true;
						Kernel.Instance.AddLog(GetConfChangedLog(success));

					}
				}
					
			}
		}

        public void SetConnected()
        {
            Kernel.Instance.SetState(this, State.connected, true);
        }
        public void SetDisconnected()
        {
            Kernel.Instance.SetState(this, State.connected, false);
        }


    }
}
