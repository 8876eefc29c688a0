/*
 * Driver for a LAN I/O controller with six outputs, four digital inputs, thirteen analog inputs
 * and four PWM channels. DeviceIsAnswering fetches one status reply (st0), and UpdateDynamicData
 * spreads it over the child elements; PWM state and duty are pushed through the Kernel singleton.
 * DoCommand and the public SetPWM methods build HTTP requests with the stored credentials.
 * LANControllerPWMOutput calls those SetPWM methods for its own orders.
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
    public class LANController : TinyControlDevice
    {
        /// <summary>
        /// Set from the freq element on each status update. It is held on the device, not on a
        /// child element.
        /// </summary>
        public double Frequency { get; set; }        
        
        public LANController(){}

        public LANController(string name, string ip, int port, string login, string password) : base(name, ip, port)
        {
            Login = login;
            DecryptedPassword = password;
        }

        protected override bool DeviceIsAnswering()
        {
            // Blocks the calling thread for one second before the status query.
            Thread.Sleep(1000);

            string data = GetData("st0");

            // Returns true only for a non-empty reply while ifPermanentConnection is false. Parse
            // failures during the update propagate out of this method.
            if (!ifPermanentConnection && !string.IsNullOrEmpty(data))
            {
                UpdateDynamicData(data);
                return true;
            }

            return false;            
        }

        protected override void UpdateDynamicData(string answer)
        {
            XElement xElement = XElement.Parse(answer);

            //Обновляем состояние выходов
            int rawState;
            bool state;
            double level;

            for(int i = 0; i < 6; i++)
            {
                // A raw value of 1 gives false and any other number gives true, which is the
                // opposite of the PWM mapping below.
                rawState = int.Parse(xElement.Element("out" + i.ToString()).Value);
                state = rawState == 1 ? false : true;
                SetOutputState(i, state);
            }

            //Обновляем состояние входов
            for (int i = 0; i < 4; i++)
            {
                // The text up gives false and any other text gives true.
                state = xElement.Element("di" + i.ToString()).Value == "up" ? false : true;
                SetInputState(i, state);
            }

            //Обновляем состояние аналоговых входов
            for (int i = 2; i < 15; i++)
            {
                // Elements ia2 to ia14 fill analog indices 0 to 12; for example, ia5 goes to index
                // 3. double.Parse uses the current culture, so the decimal separator in the reply
                // must match it.
                level = double.Parse(xElement.Element("ia" + i.ToString()).Value);
                SetAnalogInputValue(i-2, level);
            }

            //Обновляем состояние ШИМа и частоты
            Frequency = double.Parse(xElement.Element("freq").Value);

            for(int i = 0; i < 4; i++)
            {
                // Channel 0 reads the unsuffixed pwm and duty elements. Channels 1 to 3 read
                // pwm1/duty1 through pwm3/duty3.
                if (i == 0)
                {
                    rawState = int.Parse(xElement.Element("pwm").Value);
                    level = double.Parse(xElement.Element("duty").Value);
                }
                else
                {
                    rawState = int.Parse(xElement.Element("pwm" + i.ToString()).Value);
                    level = double.Parse(xElement.Element("duty" + i.ToString()).Value);
                }

                // Here a raw value of 1 means true.
                state = rawState == 1 ? true : false;

                SetPWMOutputState(i, state);
                SetPWMDutyValue(i, level);
            }
        }

        protected override bool CanConnect()
        {
            // Connection is allowed only when the reported device type is LANCONTROLLER.
            if (GetDeviceType() == DeviceType.LANCONTROLLER)
                return true;
            else
                return false;
        }

        internal override void DoCommand(Order order)
        {
            // Orders are ignored while disconnected, and any other kind falls through with no
            // action.
            if(IsConnected)
                switch(order.Kind)
                {
                    case OrderKind.turnOnOutputs:
                        SetAllOutputsOnDevice(true);
                        break;
                    case OrderKind.turnOffOutputs:
                        SetAllOutputsOnDevice(false);
                        break;
                    case OrderKind.switchOutputs:
                        SwitchAllOutputsOnDevice();
                        break;
                }
        }

        /// <summary>
        /// nb is the 1-based channel number. Channel 1 uses the pwm parameter and the others use
        /// pwm{nb-1}; for example, nb 3 turned on sends pwm2=1.
        /// </summary>
        public void SetPWMOutputOnDevice(int nb, bool state)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(string.Format("http://{0}:{1}@", Login, DecryptedPassword));
            sb.Append(string.Format("{0}:{1}", IP, Port));
            if (nb == 1)
                sb.Append(string.Format("/ind.cgi?pwm={0}", state ? 1 : 0));
            else
            sb.Append(string.Format("/ind.cgi?pwm{1}={0}", state ? 1 : 0, nb - 1));

            SendRequest(sb.ToString(), new NetworkCredential(Login, DecryptedPassword), 1000);
        }

        public void SetPWMDutyOnDevice(int nb, double value)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(string.Format("http://{0}:{1}@", Login, DecryptedPassword));
            sb.Append(string.Format("{0}:{1}", IP, Port));
            // The duty is multiplied by 10 and truncated, so 37.56 becomes 375.
            int val = (int)(value * 10);
            if(nb == 1)
                sb.Append(string.Format("/ind.cgi?pwmd={0}", val));
            else
                sb.Append(string.Format("/ind.cgi?pwmd{1}={0}", val, nb - 1));

            SendRequest(sb.ToString(), new NetworkCredential(Login, DecryptedPassword), 1000);
        }

        private void SetAllOutputsOnDevice(bool state)
        {
            // Outputs are addressed 1 to 6 here, against 0 to 5 in the status loop.
            for(int i = 1; i <= 6; ++i)
                SetOutputOnDevice(i, state);            
        }

        private void SwitchAllOutputsOnDevice()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(string.Format("http://{0}:{1}@", Login, DecryptedPassword));
            sb.Append(string.Format("{0}:{1}", IP, Port));
            // A single request lists all six outputs as 012345.
            sb.Append(string.Format("/outs.cgi?out=012345"));

            SendRequest(sb.ToString(), new NetworkCredential(Login, DecryptedPassword), 1000);
        }

        private void SetPWMDutyValue(int nb, double value)
        {
            // Channel index 0 to 3 is shifted to Nb 1 to 4 among this device's PWMOutput elements.
            // Channels with no matching element, or with a disconnected one, are skipped.
            var appObject = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetSystemElemsOfType<PWMOutput>(Id).FirstOrDefault(x => x.Nb == nb + 1);
            if (appObject != null && appObject.IsConnected)
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetValue(appObject, value);
            
        }

        private void SetPWMOutputState(int nb, bool state)
        {
            var appObject = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetSystemElemsOfType<PWMOutput>(Id).FirstOrDefault(x => x.Nb == nb + 1);
            if (appObject != null && appObject.IsConnected)
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(appObject, State.on, state);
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
                    new Order(OrderKind.turnOnOutputs),
                    new Order(OrderKind.turnOffOutputs),
                    new Order(OrderKind.switchOutputs)
                };
            }
        }
    }
}
