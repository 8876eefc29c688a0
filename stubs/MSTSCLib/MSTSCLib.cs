// Plain stand-in for the remote desktop ActiveX control (mstscax.dll interop: MSTSCLib and
// AxMSTSCLib) as 037_RdpActiveXLib uses it. It draws no remote screen: it is a WinForms control
// that keeps the connection settings, shows the server it would display, and raises
// OnDisconnected when it is disconnected, like the real control. Written from the callers only.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MSTSCLib
{
    /// <summary>Advanced settings of the remote desktop client that the callers set.</summary>
    public interface IMsRdpClientAdvancedSettings
    {
        string ClearTextPassword { set; }
        bool SmartSizing { get; set; }
    }
}

namespace AxMSTSCLib
{
    using MSTSCLib;

    public class IMsTscAxEvents_OnDisconnectedEvent
    {
    }

    public delegate void IMsTscAxEvents_OnDisconnectedEventHandler(object sender, IMsTscAxEvents_OnDisconnectedEvent e);

    public class AxMsRdpClient7NotSafeForScripting : Control
    {
        private class AdvancedSettings : IMsRdpClientAdvancedSettings
        {
            public string ClearTextPassword { set; internal get; }
            public bool SmartSizing { get; set; }
        }

        private readonly AdvancedSettings settings = new AdvancedSettings();

        public event IMsTscAxEvents_OnDisconnectedEventHandler OnDisconnected;

        public string Server { get; set; }
        public string UserName { get; set; }
        public IMsRdpClientAdvancedSettings AdvancedSettings7 => settings;

        private bool connected;

        public void Connect()
        {
            if (string.IsNullOrEmpty(Server))
                throw new InvalidOperationException("Server is not set");
            connected = true;
            Invalidate();
        }

        public void Disconnect()
        {
            if (!connected)
                return;
            connected = false;
            Invalidate();
            OnDisconnected?.Invoke(this, new IMsTscAxEvents_OnDisconnectedEvent());
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var text = "Remote desktop stand-in: " + Server + (connected ? " (connected)" : " (not connected)");
            TextRenderer.DrawText(e.Graphics, text, Font, ClientRectangle, ForeColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
