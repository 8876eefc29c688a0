/*
 * Wraps a Remote Desktop ActiveX client in a Windows Forms control. The constructor stores the
 * connection details, sizes the control and docks the client inside it. The Load event then copies
 * those details into the client and connects. The client's disconnect is re-raised as this
 * control's own Disconnected event. Exceptions in each step are swallowed.
 */
using System;
using AxMSTSCLib;
using MSTSCLib;
using System.ComponentModel;
using System.Windows.Forms;


namespace RdpActiveXLib
{
    public class RdpAxControl : UserControl
    {
        public AxMsRdpClient7NotSafeForScripting rc = new AxMsRdpClient7NotSafeForScripting();
        public string login = "";
        public string password = "";
        public string ip = "";
        public string name = "";

        public event EventHandler Disconnected;

        /// <summary>
        /// If any argument is null, the fields keep their empty defaults and the client is never
        /// added to Controls, but Load still runs with those empty values.
        /// </summary>
        public RdpAxControl(string _ip, string _login, string _password, string _name)
        {
            this.InitializeComponent();


            if (_ip != null && _login != null && _password != null && _name != null)
            {
                try
                {
                    this.ip = _ip;
                    this.login = _login;
                    this.password = _password;
                    this.name = _name;

                    // On a 1920x1080 primary screen this gives 1536x864, which MaximumSize then
                    // fixes as the upper bound.
                    this.Width = (int)(Screen.PrimaryScreen.Bounds.Width * 0.8);
                    this.Height = (int)(Screen.PrimaryScreen.Bounds.Height * 0.8);
                    this.MaximumSize = this.Size;
                    this.Text = this.ip.ToString();

                    this.Controls.Add(rc);
                    rc.Dock = DockStyle.Fill;
                }
                catch { }
            }
        }

        /// <summary>
        /// Re-raises the client's disconnect with this control as sender, so subscribers don't need
        /// a reference to rc.
        /// </summary>
        private void rc_OnDisconnected(object sender, AxMSTSCLib.IMsTscAxEvents_OnDisconnectedEvent e)
        {
            try
            {
                if (Disconnected != null)
                {
                    Disconnected(this, new EventArgs());
                }
            }
            catch { }
        }

        /// <summary>
        /// Server, user name and password must be set before Connect. SmartSizing scales the remote
        /// desktop to fit the docked client.
        /// </summary>
        private void RdpAxControl_Load(object sender, EventArgs e)
        {
            try
            {
                this.rc.Server = this.ip;
                this.rc.UserName = this.login;
                this.rc.AdvancedSettings7.ClearTextPassword = this.password;
                this.rc.AdvancedSettings7.SmartSizing = true;
                this.rc.Connect();
                rc.OnDisconnected += new AxMSTSCLib.IMsTscAxEvents_OnDisconnectedEventHandler(rc_OnDisconnected);
            }
            catch { }
        }

        public void RdpDisconnect()
        {
            try
            {
                rc.Disconnect();
            }
            catch { }
        }

        // Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private IContainer components;

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // RdpAxControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "RdpAxControl";
            this.Load += new System.EventHandler(this.RdpAxControl_Load);
            this.ResumeLayout(false);
        }
        #endregion
    }

}
