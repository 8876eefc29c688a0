/*
 * Talks to a networked controller over HTTP and keeps the application's model of its child objects
 * in step with what the device reports. ForceConnect tests the link through CanConnect, marks the
 * device and its children connected or unreachable, and starts a background Worker. While the
 * device stays connected, Worker polls DeviceIsAnswering and counts failures. Requests carry the
 * login and the decrypted password; readings come back through SetOutputState, SetInputState and
 * SetAnalogInputValue, which take zero-based indices and match children whose Nb is one higher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using System.Xml.Serialization;
using Seldelor.Utilities;
using Logs;
using Logs.Enum;
using Calsavex.NIS.Common.Essential.MeasureData;
using Translation;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class TinyControlDevice : SystemIP
    {
        #region Auth    

        /// <summary>
        /// Sent as the user name of the NetworkCredential on every request.
        /// </summary>
        public string Login { get; set; }
        /// <summary>
        /// A non-empty plaintext value wins over PasswordEncrypted. ForceConnect moves it into the
        /// encrypted form.
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// Refilled by GetChildren before each use in SetAllChildrenDefaultState.
        /// </summary>
        protected List<AppObject> children;
        /// <summary>
        /// Counts consecutive failed checks in Worker and is reset to zero whenever a thread
        /// starts.
        /// </summary>
        private int connectAttempts;


        [XmlIgnore]
        public string DecryptedPassword
        {
            get
            {
                // The plaintext field is checked first, so a password that has not been moved yet
                // is still usable.
                if (!string.IsNullOrEmpty(Password))
                    return Password;
                if (string.IsNullOrEmpty(PasswordEncrypted))
                    return "";
                try
                {
                    // If decryption fails, the catch returns an empty password instead of throwing
                    // out of the getter.
                    return SimpleEncryptor.DecryptFromString(PasswordEncrypted);
                }
                catch
                {
                    return "";
                }
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    PasswordEncrypted = "";
                else
                {
                    try
                    {
                        // An encryption failure likewise leaves PasswordEncrypted empty.
                        PasswordEncrypted = SimpleEncryptor.EncryptToString(value);
                    }
                    catch
                    {
                        PasswordEncrypted = "";
                    }
                }
                // Clearing the plaintext after every set means only the encrypted form is kept,
                // including when an empty value is assigned.
                Password = "";
            }
        }

        public string PasswordEncrypted { get; set; }

        #endregion

        public TinyControlDevice()
        {

        }
        public TinyControlDevice(string name, string ip, int port)
            : base(name, ip, port)
        {

        }

        /// <summary>
        /// Subclasses override this; the base always reports no answer.
        /// </summary>
        protected virtual bool DeviceIsAnswering()
        {
            return false;
        }

        protected virtual void UpdateDynamicData(string answer)
        {
        }

        protected virtual void UpdateStaticData(string answer)
        {
        }

        protected virtual void GetChildren()
        {
            children = AppObjects.Instance.GetAppObjectsForParentId(Id);
        }

        /// <summary>
        /// Each call creates a new background thread, so it does not keep the process alive on
        /// exit.
        /// </summary>
        protected void StartThread()
        {
            var thread = new Thread(Worker);
            connectAttempts = 0;
            thread.IsBackground = true;
            thread.Start();
        }

        protected void Worker()
        {
            // The loop runs until IsConnected turns false, for example after Disconnect.
            while (IsConnected)
            {
                // si et toujours connecte
                if (DeviceIsAnswering())
                {
                    connectAttempts = 0;
                }
                else if (lastConnectionLogType == LogType.DEVICE_CONNECTED)
                {
                    connectAttempts++;

                    // The equality test fires once, on exactly the fifth consecutive failure.
                    // Later failures keep counting without logging again.
                    if (connectAttempts == 5)
                    {
                        AddLogAndSetDeviceState(LogType.DEVICE_UNREACHABLE, null);
                        SetAllChildrenDefaultState(false);
                    }
                }
            }
        }

        protected override bool ForceConnect()
        {
            if (!string.IsNullOrEmpty(Password))
            {
                // Assigning through the setter encrypts the plaintext and blanks Password before
                // any credential is built.
                DecryptedPassword = Password;
            }

            // CanConnect is virtual and always false in this class, so the base class never
            // reaches the connected branch.
            if (CanConnect())
            {
                AddLogAndSetDeviceState(LogType.DEVICE_CONNECTED, null);

                SetAllChildrenDefaultState(true);

                StartThread();
                return true;
            }
            // connexion echouee, serveur injoignable

            if (lastConnectionLogType == LogType.DEVICE_CONNECTED ||
                lastConnectionLogType == LogType.UNKNOWN)
            {
                AddLogAndSetDeviceState(LogType.DEVICE_UNREACHABLE, null);
                SetAllChildrenDefaultState(false);
            }

            return false;
        }

        /// <summary>
        /// When value is true, analog inputs and PWM outputs are also reset to 0. Every child then
        /// gets its connected state set to value.
        /// </summary>
        protected void SetAllChildrenDefaultState(bool value)
        {
            GetChildren();
            foreach (var child in children)
            {
                if ((child is AnalogInput) || (child is PWMOutput))
                {
                    if (value)
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetValue(child, 0);
                }
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(child, State.connected, value);
            }
        }

        protected virtual bool CanConnect()
        {
            return false;
        }

        /// <summary>
        /// Fetches st2.xml and reads its ver element. The exact version strings choose the device
        /// type, and anything else, or an empty reply, gives UNKNOWN.
        /// </summary>
        protected DeviceType GetDeviceType()
        {
            var xml = GetData("st2");
            var type = DeviceType.UNKNOWN;
            if (!string.IsNullOrEmpty(xml))
            {
                // Parse throws on malformed XML, and Value throws if there is no ver element.
                var ver = XElement.Parse(xml).Element("ver").Value;
                if (ver == "3.14veno" || ver == "3.02veno" || ver == "3.03veno")
                    type = DeviceType.LANCONTROLLER;
                else if (ver == "6.07veno")
                    type = DeviceType.IPPOWERSOCKET;
            }
            return type;
        }

        protected string GetData(string fileName)
        {
            // Builds the URL as GetUrl() + "/" + fileName + ".xml", for example ".../st2.xml". The
            // last argument is 4000 here, against 1000 for the output commands.
            return SendRequest(string.Format("{0}/{1}.xml", GetUrl(), fileName),
                new NetworkCredential(Login, DecryptedPassword), 4000);
        }

        public override bool Disconnect()
        {
            // The device itself is marked disconnected before its children, and then the base
            // class disconnects.
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.connected, false);
            SetAllChildrenDefaultState(false);
            return base.Disconnect();
        }

        /// <summary>
        /// nb is one-based and the query is zero-based: nb = 3 sends out=2.
        /// </summary>
        public void SwitchOutputOnDevice(int nb)
        {
            var url = new StringBuilder();
            url.Append(string.Format("http://{0}:{1}", IP, Port));
            url.Append(string.Format("/outs.cgi?out={0}", (nb - 1)));
            SendRequest(url.ToString(), new NetworkCredential(Login, DecryptedPassword), 1000);
        }

        /// <summary>
        /// Output levels are written inverted, so true sends 0, except on the power socket's sixth
        /// output (nb = 6, out5), which sends 1 for true. Example: a LAN controller with nb = 2 and
        /// state true sends /outs.cgi?out1=0.
        /// </summary>
        public void SetOutputOnDevice(int nb, bool state)
        {
            var url = new StringBuilder();
            url.Append(string.Format("http://{0}:{1}", IP, Port));
        
            // GetDeviceType makes its own HTTP request each time it is called.
            if (GetDeviceType() == DeviceType.IPPOWERSOCKET)
            {
                if ((nb - 1) == 5) // is last output of powersocket
                    url.Append(string.Format("/outs.cgi?out{0}={1}", (nb - 1), state ? 1 : 0));
                else
                    url.Append(string.Format("/outs.cgi?out{0}={1}", (nb - 1), state ? 0 : 1));
            }
            else if (GetDeviceType() == DeviceType.LANCONTROLLER)
            {
                url.Append(string.Format("/outs.cgi?out{0}={1}", (nb - 1), state ? 0 : 1));
            }
            SendRequest(url.ToString(), new NetworkCredential(Login, DecryptedPassword), 1000);
        }

        protected void SetOutputState(int nb, bool state)
        {
            // Here nb is zero-based, so device index 0 maps to the Output whose Nb is 1.
            AppObject obj = AppObjects.Instance.GetSystemElemsOfType<Output>(Id).FirstOrDefault(x => x.Nb == nb + 1);
            if (obj != null)
            {
                if (obj.IsConnected)
                {
                    // A log entry is written only when the kernel's SetState returns true, and
                    // only for connected outputs.
                    if (SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(obj, State.on, state))
                    {
                        var name = state ?  dictionary.Instance["Output on"] : 
                            dictionary.Instance["Output off"];
                        var type = state ? LogType.OUTPUT_SET_ON : LogType.OUTPUT_SET_OFF;
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(type, obj, obj.Name, name, DateTime.Now, true));
                    }
                }
            }
        }

        protected void SetInputState(int nb, bool state)
        {
            AppObject obj = AppObjects.Instance.GetSystemElemsOfType<Input>(Id).FirstOrDefault(x => x.Nb == nb + 1);
            if (obj != null)
            {
                if (obj.IsConnected)
                {
                    // The input state is updated for every device type, but a log entry is written
                    // only for a LAN controller.
                    if (SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(obj, State.on, state))
                        if (GetDeviceType() == DeviceType.LANCONTROLLER)
                        {
                            var name = state ? dictionary.Instance["Input on"] : dictionary.Instance["Input off"];
                            var type = state ? LogType.INPUT_ON : LogType.INPUT_OFF;
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(type, obj, obj.Name, name, DateTime.Now, true));
                        }
                }
            }
        }

        protected void SetAnalogInputValue(int nb, double value)
        {
            AppObject obj = AppObjects.Instance.GetSystemElemsOfType<AnalogInput>(Id).FirstOrDefault(x => x.Nb == (nb + 1));
            if (obj != null)
            {
                if (obj is TemperatureSensor)
                {
                    // For temperature sensors, a reading of exactly -600 marks the sensor
                    // disconnected, and any other reading reconnects a disconnected sensor.
                    if (obj.IsConnected && value == -600)
                    {
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(obj, State.connected, false);
                    }
                    else if (!obj.IsConnected && value != -600)
                    {
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(obj, State.connected, true);
                    }
                }
                // The value and measure are stored only while the object is connected.
                if (obj.IsConnected)
                {
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetValue(obj, value);
                    var siteObj = obj as AnalogInput;
                    if (siteObj != null)
                    {
                        // The measure is named from the input's unit and carries the same value
                        // and unit that were just set.
                        var m = new MeasureResult(((AnalogInput)obj).GetMeasureNameByUnit());
                        m.Value = value;
                        m.Unit = siteObj.Unit;
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetMeasure(siteObj, m);
                    }
                }
            }
        }
    }
}
