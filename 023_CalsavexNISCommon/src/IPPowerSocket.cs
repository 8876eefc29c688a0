/*
 * Driver for a six-socket power strip. The availability check fetches a dynamic reply (st0) and a
 * static reply (st2) through GetData. It then updates the socket states, four analog inputs and
 * the reset time of each socket. DoCommand turns socket orders into HTTP requests built from the
 * stored login, password, IP and port.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class IPPowerSocket: TinyControlDevice
    {
        public IPPowerSocket(){}

        public IPPowerSocket(string name, string ip, int port, string login, string password) : base(name, ip, port)
        {
            Login = login;
            DecryptedPassword = password;
        }

        protected override bool DeviceIsAnswering()
        {
            // Blocks the calling thread for 0.6 s before the dynamic query and for 0.4 s before
            // the static one.
            Thread.Sleep(600);

            string dynamicStr = GetData("st0");

            Thread.Sleep(400);

            string staticStr = GetData("st2");
                        
            // Both replies must be non-empty and ifPermanentConnection must be false. Only then
            // are the cached states refreshed and true returned. XML or number parse errors from
            // the updates propagate out of this method.
            if (!ifPermanentConnection && !string.IsNullOrEmpty(dynamicStr) && !string.IsNullOrEmpty(staticStr))
            {
                UpdateDynamicData(dynamicStr);
                UpdateStaticData(staticStr);
                return true;
            }
            
            return false;
        }

        protected override void UpdateDynamicData(string answer)
        {
            XElement xElement = XElement.Parse(answer);

            //Обновляем состояние розеток
            for (int i = 0; i < 6; i++)
            {
                // A raw value of 1 gives false and any other number gives true. A missing outN
                // element makes .Value throw a NullReferenceException.
                bool state = int.Parse(xElement.Element("out" + i.ToString()).Value) == 1 ? false : true;
                SetOutputState(i, state);
            }

            //Обновляем состояние аналоговых входов
            for (int i = 0; i < 4; i++)
            {
                // Elements ia1 to ia4 feed analog indices 0 to 3.
                double value = double.Parse(xElement.Element("ia" + (i + 1).ToString()).Value);
                SetAnalogInputValue(i, value);
            }
        }

        protected override void UpdateStaticData(string answer)
        {
            XElement xElement = XElement.Parse(answer);

            //Обновляем состояние розеток - время перезагрузки
            for (int i = 0; i < 6; i++)
            {
                // Elements r0 to r5 go to RefreshResetTime, which shifts them to socket numbers 1
                // to 6.
                int value = int.Parse(xElement.Element("r" + i.ToString()).Value);
                RefreshResetTime(i, value);
            }
        }

        protected override bool CanConnect()
        {
            // Connection is allowed only when the reported device type is IPPOWERSOCKET.
            if (GetDeviceType() == DeviceType.IPPOWERSOCKET)
                return true;
            else
                return false;
        }

        internal override void DoCommand(Order order)
        {
            // Orders are ignored while disconnected, and any other kind falls through with no
            // action.
            if (IsConnected)
                switch (order.Kind)
                {
                    case OrderKind.turnOnSockets:
                        SetAllSocketsOnDevice(true);
                        break;
                    case OrderKind.turnOffSockets:
                        SetAllSocketsOnDevice(false);
                        break;
                    case OrderKind.switchSockets:
                        SwitchAllSocketsOnDevice();
                        break;
                }
        }

        private void SetAllSocketsOnDevice(bool state)
        {
            // Sockets are addressed 1 to 6 here, while the status loops use 0 to 5.
            for (int i = 1; i<= 6; ++i)
                SetOutputOnDevice(i, state);             
        }

        private void SwitchAllSocketsOnDevice()
        {
            StringBuilder sb = new StringBuilder();
            // The credentials go into the URL and into the NetworkCredential. A single request
            // names all six outputs as 012345.
            sb.Append(string.Format("http://{0}:{1}@", Login, DecryptedPassword));
            sb.Append(string.Format("{0}:{1}", IP, Port));
            sb.Append(string.Format("/outs.cgi?out=012345"));

            SendRequest(sb.ToString(), new NetworkCredential(Login, DecryptedPassword), 1000);
        }

        private void RefreshResetTime(int nb, int value)
        {
            // Only Socket children are searched, and a socket number with no match is skipped.
            // Example: r2 updates the socket whose Nb is 3.
            var socket = children.OfType<Socket>().ToList().Find(item => item.Nb == (nb + 1));
            if (socket != null)
                socket.ResetTime = value;

        }               

        /// <summary>
        /// A new list is built on every read, and XmlIgnore keeps the property out of XML
        /// serialization.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                return new List<Order>()
                {
                    new Order(OrderKind.turnOnSockets),
                    new Order(OrderKind.turnOffSockets),
                    new Order(OrderKind.switchSockets)
                };
            }
        }
    }
}
