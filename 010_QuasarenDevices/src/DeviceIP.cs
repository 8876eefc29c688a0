/*
 * Manages the connection lifecycle of a network-attached device. A DeviceIPState value drives
 * every transition, and each change passes through the State setter into OnStateChanged. That
 * method sets the status text, runs the connect, disconnect or connection-lost handling, and then
 * forwards the event to subscribers held in a serializable VariablesDeviceIP instance. Connect and
 * Disconnect wrap the virtual DoConnect and DoDisconnect hooks that subclasses override, and a
 * process-wide semaphore caps concurrent connects at three. Static helpers run connect, play, stop
 * and reconnect sequences on background delegates, and persisted state is normalized on load in
 * InitVar and OpenInit.
 */
using Quasaren.Common;
using Quasaren.Common.Base;
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Base.Devices;
using Quasaren.Common.Base.DIO;
using Quasaren.Common.Base.Events.Device;
using Quasaren.Common.Crypt;
using Quasaren.Common.Enums;
using Quasaren.Common.Enums.Devices;
using Quasaren.Common.Enums.LogSystem;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces.Devices.IP;
using Quasaren.Common.Interfaces.InputOutput;
using Quasaren.Common.Net;
using Quasaren.Common.Static;
using Quasaren.Globalizator;
using Quasaren.InputOutputModule.InputOutputEngine;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Serialization;

namespace Quasaren.Devices
{
	/// <summary>
	/// Abstract class that is used to connect Server with CALSAVEX devices
	/// </summary>
	[Serializable]
	public abstract class DeviceIP : Device, IDeviceIP
	{
		#region Translated Text

		/// <summary>
		/// The translatable text fields are not readonly so the static constructor can overwrite
		/// them with translated values.
		/// </summary>
		public static string text_ConnectionLost = "Connection lost";

		public static string text_Connected = "Connected";

		public static string text_Disconnected = "Disconnected";

		public static string text_StateConnecting = "Connecting...";

		public static string text_StateConnectionLost = "Connection lost";

		public static string text_StateReconnecting = "Reconnecting...";

		public static string text_StateDisonnecting = "Disconnecting...";

		public static string text_StateRemoving = "Removing...";

		public static string text_StateAuthFailed = "Authorization failed";

		public static string text_WrongAddressMAC = "Device is not from CALSAVEX (Mac is not valid)";

		public static string text_DeviceNotCalsavex = "Device is not from CALSAVEX";

		#endregion Translated Text

		#region Public events

		/// <summary>
		/// Each public event forwards add and remove to varDeviceIP, so subscriptions live on that
		/// holder object rather than on the device itself.
		/// </summary>
		public virtual event DeviceEventHandler Connected
		{
			add
			{
				varDeviceIP.Connected += value;
			}
			remove
			{
				varDeviceIP.Connected -= value;
			}
		}

		public virtual event DeviceEventHandler Disconnected
		{
			add
			{
				varDeviceIP.Disconnected += value;
			}
			remove
			{
				varDeviceIP.Disconnected -= value;
			}
		}

		public virtual event DeviceIPEventHandler ConnectionLost
		{
			add
			{
				varDeviceIP.ConnectionLost += value;
			}
			remove
			{
				varDeviceIP.ConnectionLost -= value;
			}
		}

		public virtual event DeviceIPEventHandler StateChanged
		{
			add
			{
				varDeviceIP.StateChanged += value;
			}
			remove
			{
				varDeviceIP.StateChanged -= value;
			}
		}

		public virtual event DeviceIPEventHandler WwwPortChanged
		{
			add
			{
				varDeviceIP.WwwPortChanged += value;
			}
			remove
			{
				varDeviceIP.WwwPortChanged -= value;
			}
		}

		public virtual event DeviceIPEventHandler AuthorizationFailed
		{
			add
			{
				varDeviceIP.AuthorizationFailed += value;
			}
			remove
			{
				varDeviceIP.AuthorizationFailed -= value;
			}
		}

		#endregion Public events

		#region Protected variables

		/// <summary>
		/// Serializable holder for the connection state, credentials, connection type and web port;
		/// its events are marked NonSerialized so subscribers are not written out with the device.
		/// </summary>
		[Serializable]
		protected class VariablesDeviceIP
		{
			/// <summary>
			/// Read and written through the State property; InitVar and OpenInit also set it
			/// directly to avoid raising change events.
			/// </summary>
			public DeviceIPState state;
			
			#region fields

			#region Events

			[field: NonSerialized]
			public virtual event DeviceEventHandler Connected;

			[field: NonSerialized]
			public virtual event DeviceEventHandler Disconnected;

			[field: NonSerialized]
			public virtual event DeviceIPEventHandler ConnectionLost;

			[field: NonSerialized]
			public virtual event DeviceIPEventHandler StateChanged;

			[field: NonSerialized]
			public virtual event DeviceIPEventHandler WwwPortChanged;

			[field: NonSerialized]
			public virtual event DeviceIPEventHandler AuthorizationFailed;

			#endregion Events

			/// <summary>
			/// Each On* helper invokes its event only when at least one handler is attached,
			/// passing the given sender through.
			/// </summary>
			internal void OnConnected(object sender, DeviceEventArgs e)
			{
				if (Connected != null)
					Connected(sender, e);
			}

			internal void OnDisconnected(object sender, DeviceEventArgs e)
			{
				if (Disconnected != null)
					Disconnected(sender, e);
			}

			internal void OnConnectionLost(object sender, DeviceIPEventArgs e)
			{
				if (ConnectionLost != null)
					ConnectionLost(sender, e);
			}

			internal void OnStateChanged(object sender, DeviceIPEventArgs e)
			{
				if (StateChanged != null)
					StateChanged(sender, e);
			}

			internal void OnWwwPortChanged(object sender, DeviceIPEventArgs e)
			{
				if (WwwPortChanged != null)
					WwwPortChanged(sender, e);
			}

			internal void OnAuthorizationFailed(object sender, DeviceIPEventArgs e)
			{
				if (AuthorizationFailed != null)
					AuthorizationFailed(sender, e);
			}
			#region var

			public string password = "pass";

			public string login = "root";

			public ConnectionType connectionType = ConnectionType.Auto;

			public int wwwPort = 80;

			#endregion
			#endregion
		}

		/// <summary>
		/// Holds the serialized per-device values; InitVar recreates it when it comes back null.
		/// </summary>
		protected VariablesDeviceIP varDeviceIP = new VariablesDeviceIP();
		/// <summary>
		/// Address IP of the device VideoEncoderIP address
		/// </summary>
		[XmlIgnore]
		public AddressIP addressIP = new AddressIP();

		#endregion Protected variables

		#region Private

		/// <summary>
		/// Previous state, captured by the State setter before each change; OnStateChanged reads it
		/// to raise OnConnectionLost only when leaving Connected. Starts as ConnectionLost.
		/// </summary>
		private DeviceIPState lastState = DeviceIPState.ConnectionLost;

		/// <summary>
		/// DateTime.MinValue means no block; BlockLogin moves it forward and LoginIsBlocked
		/// compares it with local time.
		/// </summary>
		[NonSerialized]
		private DateTime LoginBlockedUntil = DateTime.MinValue;

		#endregion

		#region Protected Properties

		[Category("Status information")]
		[Browsable(false)]
		public DeviceIPState State
		{
			get
			{
				return varDeviceIP.state;
			}
			// Ignored after disposal; assigning the current value is a no-op, so OnStateChanged
			// runs once per real transition, after lastState has captured the old value.
			set
			{
				if (IsDisposed)
					return;
				if (varDeviceIP.state != value)
				{
					lastState = varDeviceIP.state;
					varDeviceIP.state = value;
					OnStateChanged(new DeviceIPEventArgs(this));
				}
			}
		}

		/// <summary>
		/// Returns the Stats
		/// </summary>
		protected DeviceIpStats Stats
		{
			get
			{
				return base.Stats as DeviceIpStats;
			}
		}

		/// <summary>
		/// Returns/sets the QuasarenObject's port connexion
		/// </summary>
		public virtual int WWWPort
		{
			// A stored port of 0 is replaced by 80 on read and written back, so the field does not
			// stay 0 after the first read.
			get
			{
				if (varDeviceIP.wwwPort == 0)
					varDeviceIP.wwwPort = 80;
				return varDeviceIP.wwwPort;
			}
			// The change event fires only when the new port differs from the stored one, but the
			// value is stored either way.
			set
			{
				bool b = (varDeviceIP.wwwPort != value);
				varDeviceIP.wwwPort = value;
				if(b)
					OnWwwPortChanged(new DeviceIPEventArgs(this));
			}
		}

		/// <summary>
		/// Combines the resolved IP of Address with WWWPort through HttpAPI.MakeAddressUrl.
		/// </summary>
		public virtual string AddressWithWWWPort
		{
			get
			{
				return HttpAPI.MakeAddressUrl(Address.GetIP(), (uint)WWWPort);
			}
		}

		/// <summary>
		/// Returns/sets the Login used for HTTP.Aut2
		/// </summary>
		[Browsable(true)]
		[Category("Authorization")]
		public virtual string Login
		{
			get
			{
				return varDeviceIP.login;
			}
			set
			{
				varDeviceIP.login = value;
			}
		}

		/// <summary>
		/// Returns/sets the Password used for HTTP.Aut2
		/// </summary>
		[XmlIgnore]
		public virtual string Password
		{
			get
			{
				return varDeviceIP.password;
			}
			set
			{
				varDeviceIP.password = value;
			}
		}

		/// <summary>
		/// Built anew on every read from the current Login and Password values.
		/// </summary>
		public virtual NetworkCredential Credential
		{
			get
			{
				return new NetworkCredential(Login, Password);
			}
		}

		/// <summary>
		/// Serialized form of the password, since Password itself is XmlIgnore; reading encrypts
		/// through RC4.EncryptToBase64 and writing decrypts back into Password.
		/// </summary>
		public string PasswordEnc
		{
			get
			{
				return RC4.EncryptToBase64(Password);
			}

			set
			{
				Password = RC4.DecryptFromBase64(value);
			}
		}

		#endregion Protected Properties

		#region Public Properties

		/// <summary>
		/// True only in the Connected state; InConnecting, ConnectionLost and every other state
		/// count as not connected.
		/// </summary>
		[XmlIgnore]
		public virtual bool IsConnected
		{
			get
			{
				if (State == DeviceIPState.Connected)
					return true;
				return false;
			}
		}

		[Browsable(true)]
		[Category("Connection")]
		public virtual AddressIP Address
		{
			get
			{
				return addressIP;
			}
			// Replaces the address object and then calls the OnAddressChanged hook, which does
			// nothing in this class.
			set
			{
				addressIP = value;
				OnAddressChanged();
			}
		}

		/// <summary>
		/// Applied to the device in OpenInit through ConfigureStreamMode.
		/// </summary>
		public DeviceStreamMode StreamMode { get; set; }

        #endregion Public Properties

        #region Public Method

        /// <summary>
        /// Fire-and-forget wrapper: ConnectAndPlay runs on a delegate started with BeginInvoke, its
        /// return code is discarded and null devices are ignored.
        /// </summary>
        public static void AsyncConnectAndPlay(IDeviceIP dev, bool play)
		{
			if (dev != null)
				new Action(() =>
				{
					DeviceIP.ConnectAndPlay(dev, play);
				}).BeginInvoke(null, null);
		}

		/// <summary>
		/// Enables the device and connects it, then, when play is set, runs two passes over the
		/// channels: first each channel is enabled and each camera not yet playing is initialized,
		/// then each enabled camera not playing is started. A channel that is not an ICamera, or a
		/// device no longer connected, ends the method at once with DeviceDisconnected. Otherwise
		/// the code from Connect is returned; exceptions are logged and the last code is returned.
		/// </summary>
		public static ReturnCode ConnectAndPlay(IDeviceIP dev, bool play)
		{
			var ret = ReturnCode.NoAction;
			try
			{
				QuasarenObject obj = dev as QuasarenObject;
				// Objects that are not a QuasarenObject get no action and return NoAction.
				if (obj != null)
				{
					obj.Enabled = true;
					ret = dev.Connect();
					if (play)
					{
						foreach (var camera in dev.Channels)
						{
							camera.Enabled = true;
							var cam = camera as ICamera;

							if (cam!=null && dev.IsConnected)
							{
								if (cam.State != ECameraState.VideoPlaying)
									cam.InitCamera();
							}
							else
								return ReturnCode.DeviceDisconnected;
						}
						// The second pass starts only after every camera has been initialized;
						// PlayLive results do not change the returned code.
						foreach (var camera in dev.Channels)
						{
							var cam = camera as ICamera;
							if (cam != null && dev.IsConnected)
							{
								if (cam.Enabled)
									if (cam.State != ECameraState.VideoPlaying)
										if (cam.PlayLive() < 0)
										{
										}
							}
							else
								return ReturnCode.DeviceDisconnected;
						}
					}
				}
			}
			catch (Exception e)
			{
				Root.LogException(string.Format("DeviceIP:ConnectAndPlay: {0}", e.ToString()));
			}
			return ret;
		}

		/// <summary>
		/// Plays the camera and then its division stream, when it has one, on a background
		/// delegate.
		/// </summary>
		public static void AsyncCameraPlay(ICamera camera, bool stop = false)
		{
			if (camera != null)
				new Action(() =>
				{
					PlayCamera(camera, stop);
					if (camera.HasDivisionStream)
						PlayCamera(camera.StreamDivision, stop);
				}).BeginInvoke(null, null);
		}

		/// <summary>
		/// With stop set, the live stream is stopped first and then restarted. Playback happens
		/// only when the camera's owner is an IDeviceIP that is connected; an unconnected owner
		/// returns DeviceDisconnected, and a non-IP owner returns the StopLive code or NoAction.
		/// </summary>
		public static ReturnCode PlayCamera(ICamera cam, bool stop = false)
		{
			var ret = ReturnCode.NoAction;
			try
			{
				QuasarenObject obj = cam as QuasarenObject;
				if (obj != null)
				{
					if (stop)
						ret = cam.StopLive();
					if (cam.Device is IDeviceIP)
					{
						if(!((IDeviceIP)cam.Device).IsConnected)
						{
							return ReturnCode.DeviceDisconnected;
						}
						cam.Enabled = true;
						ret = cam.PlayLive();
					}
				}
			}
			catch (Exception e)
			{
				Root.LogException(string.Format("DeviceIP:PlayCamera {0}", e.ToString()));
			}
			return ret;
		}

		/// <summary>
		/// Stops and disables the camera and then its division stream on a background delegate; an
		/// exception ends the sequence and is swallowed.
		/// </summary>
		public static void AsyncCameraStop(ICamera cam)
		{
			if (cam != null)
				new Action(() =>
				{
					try
					{
						cam.StopLive();
						cam.Enabled = false;
						if (cam.HasDivisionStream)
						{
							cam.StreamDivision.StopLive();
							cam.StreamDivision.Enabled = false;
						}
					}
					catch (Exception)
					{

					}
				}).BeginInvoke(null, null);
		}

		/// <summary>
		/// Disconnects and then runs ConnectAndPlay with play enabled, which also re-enables the
		/// device; exceptions are swallowed.
		/// </summary>
		public static void AsyncReconnect(IDeviceIP device)
		{
			if (device != null)
				new Action(() =>
				{
					try
					{
						device.Disconnect();
						ConnectAndPlay(device, true);
					}
					catch
					{}
				}).BeginInvoke(null, null);
		}

		/// <summary>
		/// Clears Enabled before disconnecting; Disconnect returns NoAction when the device is
		/// already Disconnecting or Disconnected.
		/// </summary>
		public static void AsyncDisconnect(IDeviceIP device)
		{
			if (device != null)
				new Action(() =>
				{
					try
					{
						device.Enabled = false;
						device.Disconnect();
					}
					catch
					{
					}
				}).BeginInvoke(null, null);
		}

		#endregion Public Method

		#region Public Methods
		/// <summary>
		/// Only the parameterless constructor registers the built-in inputs here; the owner
		/// constructor leaves that to GetInputsCollection.
		/// </summary>
		public DeviceIP()
		{
			AddInputsIfIsNotAdd();
		}

		public DeviceIP(QuasarenObject owner)
			: base(owner)
		{
		}

		/// <summary>
		/// Runs once before first use of the type and replaces the static text_ fields with their
		/// translations.
		/// </summary>
		static DeviceIP()
		{
			Globalizator.Globalizator.TranslateStaticStrings(typeof(DeviceIP), "");
		}

		/// <summary>
		/// Produces the base text followed by the domain, or the address when no domain is set,
		/// plus ":port" when the port is positive, all inside parentheses; with a null Address only
		/// the base text is returned.
		/// </summary>
		public override string ToString()
		{
			StringBuilder strBuilder = new StringBuilder();
			strBuilder.Append(base.ToString());
			if (Address != null)
			{
				if (string.IsNullOrEmpty(Address.Domain))
					strBuilder.Append(string.Format(" ({0}", Address.GetAddress()));
				else
					strBuilder.Append(string.Format(" ({0}", Address.Domain));
				
				if (Address.Port > 0)
					strBuilder.Append(string.Format(":{0}", Address.Port));
				strBuilder.Append(")");
			}
			return strBuilder.ToString();
		}
		#endregion Public Methods

		#region Protected Methods

		protected override ReturnCode InitializeObjects()
		{
			return base.InitializeObjects();
		}

		protected override void InitializeText()
		{
			base.InitializeText();
		}

		/**
		 * this method determines a name of the child class, which as 
		 * Development-Kit name of the DeviceIP-based device
		 * */
        protected virtual string GetDevicName()
		{
			// Default returns the type's registered name.
			return DeviceTypeSupported.GetTypeDeviceName(Type);
		}

		/**
		 * this method determines a model name of device, which is a full
		 * Development-Kit name of the DeviceIP-based device
		 * */
		protected virtual string GetModelName()
		{
			// OnConnected calls this only while ModelName still equals the type's registered name,
			// so an override supplies the real model once.
			return DeviceTypeSupported.GetTypeDeviceName(Type);
		}

		/**
		 * parse the DevInfo and check the Audio-Out presence of the concrete device
		 * */
		protected virtual bool CheckHasAudioOut()
		{
			// The base defaults report no audio output, no audio input, no digital inputs or
			// outputs and no PTZ; subclasses override them.
			return false;
		}

		/**
		 * parse the DevInfo and check the Audio-In presence of the concrete device
		 * */
		protected virtual bool CheckHasAudioIn()
		{
			return false;
		}

		/**
		 * parse the DevInfo and return the number of the Digital I/Os of the concrete device
		 * */
		protected virtual int CheckDigitalInputsCount()
		{
			return 0;
		}

		/**
		 * parse the DevInfo and return the number of the Digital I/Os of the concrete device
		 * */
		protected virtual int CheckDigitalOutputssCount()
		{
			return 0;
		}

		/**
		 * parse the DevInfo and check the PTZ support of the concrete device
		 * */
		protected virtual bool CheckPtzSupport()
		{
			return false;
		}

		#region Connect/Disconnect

		/// <summary>
		/// Blocks login attempts for the given number of seconds counted from the current local
		/// time.
		/// </summary>
		public void BlockLogin(int seconds)
		{
			LoginBlockedUntil = DateTime.Now.AddSeconds(seconds);
		}

		/// <summary>
		/// While the block time has not passed, this puts the device into AuthorizationFailed,
		/// shows the remaining seconds rounded to a whole number, and runs DoDisconnect. Example: a
		/// 30-second block set at t=0 and checked at t=12.4 s leaves 17.6 seconds, shown as "18s".
		/// </summary>
		public bool LoginIsBlocked()
		{
			if (LoginBlockedUntil >= DateTime.Now)
			{
				State = DeviceIPState.AuthorizationFailed;
				TextState = StaticTexts.text_hasBeenBlocked + " " + Math.Round((LoginBlockedUntil - DateTime.Now).TotalSeconds).ToString() + "s";
				DoDisconnect();
				return true;
			}
			return false;
		}

		/// <summary>
		/// The core of the Device:Connection
		/// Active when disconnected
		/// Operations: create HTTP connection, pulls multimedia strem, initiates cameras
		/// </summary>
		public ReturnCode Connect()
		{
			// The local lastState shadows the field and holds the state to restore when this
			// attempt fails.
			SetDeviceInUseTimeStamp();
			DeviceIPState lastState = State;
			// A connect already in progress or completed is not repeated.
			if (lastState == DeviceIPState.InConnecting || lastState == DeviceIPState.Connected)
				return ReturnCode.NoAction;
            try
            {
                // InConnecting is set before waiting on the semaphore so that a second caller sees
                // it and returns NoAction.
                State = DeviceIPState.InConnecting;
                // At most three devices run this section at once; the outer finally block releases
                // the slot taken here.
                SyncConnect.WaitOne();
                // A Disconnect that ran while this call waited has moved the state away from
                // InConnecting, so the attempt is abandoned.
                if (State == DeviceIPState.Disconnected || State == DeviceIPState.Disconnecting)
                    return ReturnCode.NoAction;
                // Serializes connects on the same device object. If the lock is not obtained
                // within 5 seconds, the body is skipped, the finally block restores the previous
                // state and control reaches the closing return.
                if (Monitor.TryEnter(this, 5000))
                {
                    try
                    {
                        if (State != DeviceIPState.InConnecting)
                            State = DeviceIPState.InConnecting;

                        if (!string.IsNullOrEmpty(Address.Domain))  //resolveing IP address - by Address.Domain property
                            Address.ResolveIP();                    //it must be called here (during QUASAREN connecting)

                        ReturnCode ret = ReturnCode.Error;
						// A blocked login skips DoConnect entirely; LoginIsBlocked has already set
						// AuthorizationFailed.
						if (LoginIsBlocked())
							ret = ReturnCode.LoginBlocked;
						else
							ret = DoConnect();
                        // Connected is set only if no callback changed the state during DoConnect,
                        // for example to AuthorizationFailed; setting it raises OnConnected.
                        if (ret == ReturnCode.OK && State == DeviceIPState.InConnecting)
                        {
                            State = DeviceIPState.Connected;
                            return ReturnCode.OK;
                        }
                        else
                        {
                            // Devices rejected by the device or MAC check are disabled as well as
                            // disconnected, and WatchDogStart skips disabled devices, so they are
                            // not retried.
                            if (ret == ReturnCode.NotCalsavexDevice)
                            {
                                State = DeviceIPState.Disconnected;
                                Enabled = false;
                                TextState = text_DeviceNotCalsavex;
                                return ReturnCode.NotCalsavexDevice;
                            }
                            if (ret == ReturnCode.WrongMACFormat)
                            {
                                State = DeviceIPState.Disconnected;
                                Enabled = false;
                                TextState = text_WrongAddressMAC;
                                return ReturnCode.WrongMACFormat;
                            }
                            // A previous AuthorizationFailed is not restored after a failure but
                            // becomes ConnectionLost so it can be retried, unless this attempt
                            // itself set AuthorizationFailed, which is then kept.
                            if (lastState == DeviceIPState.AuthorizationFailed)
                                lastState = DeviceIPState.ConnectionLost;
                            if (State != DeviceIPState.AuthorizationFailed)
                                State = lastState;
                            return ReturnCode.ConnectError;
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception restores the state held before the attempt and reports
                        // ConnectError.
                        State = lastState;
                        return ReturnCode.ConnectError;
                    }
                    finally
                    {
                        Monitor.Exit(this);
                    }
                }
            }
            finally
            {
				// Covers the early-return and lock-timeout paths, so the device does not remain
				// InConnecting after them.
				if (State == DeviceIPState.InConnecting)
					State = lastState;
				SyncConnect.Release();
			}
            return ReturnCode.OK;
		}

		/// <summary>
		/// Shared by all DeviceIP instances, with an initial and maximum count of three.
		/// </summary>
		static Semaphore SyncConnect = new Semaphore(3, 3);

		/// <summary>
		/// Sends one ICMP echo with a 500 ms timeout and a 20-byte payload; it is true only for a
		/// Success reply.
		/// </summary>
		private static bool PingResponded(IPAddress ip)
		{
			System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping();
			System.Net.NetworkInformation.PingOptions options = new System.Net.NetworkInformation.PingOptions();
			System.Net.NetworkInformation.PingReply reply = ping.Send(ip, 500, new byte[20], options);
			return (reply.Status == System.Net.NetworkInformation.IPStatus.Success);
		}

        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                base.Enabled = value;
            }
        }

		/// <summary>
		/// The base connect only deinitializes each channel, cast to CameraChannel, and reports OK;
		/// subclasses build the real connection.
		/// </summary>
		protected virtual ReturnCode DoConnect()
		{
			foreach (CameraChannel cam in Channels)
				cam.DeinitCamera();
			return ReturnCode.OK;
		}

		/// <summary>
		/// Suspends the device
		/// Ends tasks like HTTP connection, receiving stream, camera
		/// </summary>
		public ReturnCode Disconnect()
		{
			// Already disconnecting or disconnected devices return NoAction; otherwise
			// Disconnecting is set before taking LockObject, so a Connect waiting on the semaphore
			// abandons its attempt.
			DeviceIPState lastState = State;
			if (State == DeviceIPState.Disconnecting || State == DeviceIPState.Disconnected)
				return ReturnCode.NoAction;
			State = DeviceIPState.Disconnecting;
			// Inside the lock DoDisconnect errors are swallowed and the state ends at
			// Disconnected, which raises OnDisconnected.
			lock (LockObject)
			{
				if (State != DeviceIPState.Disconnecting)
					State = DeviceIPState.Disconnecting;
				try
				{
					DoDisconnect();
				}
				catch (Exception)
				{
				}
				State = DeviceIPState.Disconnected;
			}
			return ReturnCode.OK;
		}

		/// <summary>
		/// The base disconnect stops the live stream of each channel.
		/// </summary>
		protected virtual ReturnCode DoDisconnect()
		{
			foreach (CameraChannel cam in Channels)
			{
				cam.StopLive();
			}
			return ReturnCode.OK;
		}

		#endregion Connect/Disconnect

		/// <summary>
		/// Disabling disconnects the device; enabling a Disconnected device moves it to
		/// ConnectionLost so WatchDogStart will try to connect it. That move does not raise
		/// OnConnectionLost, since the previous state is not Connected.
		/// </summary>
		protected override void OnEnabledChanged()
		{
			
			base.OnEnabledChanged();
			if (!Enabled)
			{
				Disconnect();
			}
			else
			{
				if (State == DeviceIPState.Disconnected)
					State = DeviceIPState.ConnectionLost;
			}
		}

		[Browsable(true)]
		[Category("Connection")]
		public virtual ConnectionType ConnectionType
		{
			get
			{
				return varDeviceIP.connectionType;
			}
			// The hook runs only on a real change of connection type.
			set
			{
				bool bNeed = varDeviceIP.connectionType != value;
				varDeviceIP.connectionType = value;
				if (bNeed)
					OnConnectionTypeChanged(value);
			}
		}

		#region	Callbacks 

		protected virtual void OnAddressChanged()
		{
		}

		protected virtual void OnWwwPortChanged(DeviceIPEventArgs e)
		{
			varDeviceIP.OnWwwPortChanged(this, e);
		}

		/// <summary>
		/// Replaces a model name that still equals the type's registered name with GetModelName,
		/// and the device Name likewise while it is still that default. It then notifies
		/// subscribers, stamps the connect time, logs the connection and reloads the configuration.
		/// </summary>
		protected virtual void OnConnected(DeviceEventArgs e)
		{
			if (ModelName == DeviceTypeSupported.GetTypeDeviceName(Type))
				ModelName = GetModelName();
			if (!string.IsNullOrEmpty(ModelName) && Name == DeviceTypeSupported.GetTypeDeviceName(Type))
				Name = ModelName;
			varDeviceIP.OnConnected(this, e);
			Stats.TimeStampLastConnect = DateTime.Now;
			Root.LogDevice(LogType.DEVICE_CONNECTED, Priority.Normal, Confirm.NotRequired, this, null, StaticTexts.text_connected, null);
			ReloadConfiguration();
		}

		/// <summary>
		/// Notifies subscribers, records the disconnect time and logs it with the disconnected
		/// text.
		/// </summary>
		protected virtual void OnDisconnected(DeviceEventArgs e)
		{
			varDeviceIP.OnDisconnected(this, e);
			Stats.TimeStampLastDisconnect = DateTime.Now;
			Root.LogDevice(LogType.DEVICE_CONNECTED, Priority.Normal, Confirm.NotRequired, this, null, StaticTexts.text_disconnected, null);
		}

		/// <summary>
		/// Channels in VideoPlaying drop back to Initialized, so WatchDogStart, which restarts
		/// enabled cameras that are not playing, replays them after a reconnect. The
		/// connection-lost input is then triggered and the event is logged at high priority.
		/// </summary>
		protected virtual void OnConnectionLost(DeviceIPEventArgs e)
		{
			varDeviceIP.OnConnectionLost(this, e);
			var ch = Channels.Where((c) => c is CameraChannel);
			if (ch != null)
			{
				foreach (CameraChannel cam in ch)
					if (cam.State == ECameraState.VideoPlaying)
						cam.State = ECameraState.Initialized;
			}

			InputConnectionLost.SetOnChangesState();
			Stats.TimeStampLastConnectionLost = DateTime.Now;
			Root.LogDevice(LogType.DEVICE_CONNECTIONLOST, Priority.High, Confirm.NotRequired, this, null, StaticTexts.text_networkConnectionLost, null);
		}

		/// <summary>
		/// Sets the status text for the new state and runs the matching handler before StateChanged
		/// subscribers are notified. ConnectionLost fires OnConnectionLost only when the previous
		/// state was Connected, so losing a connection that was never made is not reported.
		/// </summary>
		protected virtual void OnStateChanged(DeviceIPEventArgs e)
		{
			switch (State)
			{
				case DeviceIPState.Connected:
					TextState = "";
					OnConnected(new DeviceEventArgs(this));
					break;
				case DeviceIPState.InConnecting:
					TextState = text_StateConnecting;
					break;
				case DeviceIPState.ConnectionLost:
					TextState = text_StateConnectionLost;
					if (lastState == DeviceIPState.Connected)
						OnConnectionLost(e);
					break;
				case DeviceIPState.InReconnecting:
					TextState = text_StateReconnecting;
					break;
				case DeviceIPState.Disconnecting:
					TextState = text_StateDisonnecting;
					break;
				case DeviceIPState.AuthorizationFailed:
					TextState = text_StateAuthFailed;
					break;
				case DeviceIPState.Disconnected:
					TextState = "";
					OnDisconnected(new DeviceEventArgs(this));
					break;
				default:
					TextState = "";
					break;
			}
			varDeviceIP.OnStateChanged(this, e);
		}

		/// <summary>
		/// The event, state change and log entry happen only on the first failure; every call stops
		/// all channels.
		/// </summary>
		protected virtual void OnAuthorizationFailed(DeviceIPEventArgs e)
		{
			if (State != DeviceIPState.AuthorizationFailed)
			{
				varDeviceIP.OnAuthorizationFailed(this, e);
				State = DeviceIPState.AuthorizationFailed;
				Root.LogDevice(LogType.DEVICE_CONNECTED, Priority.Normal, Confirm.NotRequired, this, null, StaticTexts.text_disconnected + ": " + StaticTexts.text_authorizationFailed, null);
			}
			foreach (ICamera cam in Channels)
				cam.StopLive();
		}

		/// <summary>
		/// Decodes the frame payload from offset 0 and applies only its first entry. That happens
		/// only when the entry is a digital input, the head's channel id lies within the inputs
		/// list, and the value differs from the stored one. UpdateInputState is called before the
		/// stored value is changed.
		/// </summary>
		protected virtual void OnEventDigitalInput(DataFlowEventArgs e)
		{
			DataEventIO evIO = new DataEventIO();
			HeadFrameEvent head = e.Data.head as HeadFrameEvent;
			ReturnCode ret = evIO.FromBinary(e.Data.data, 0);
			if (ret == ReturnCode.OK && head != null)
			{
				if (evIO.Count > 0)
				{
					if (DIO.Inputs != null && head.ChannelId < DIO.Inputs.Count)
					{
						if (evIO[0].type == DIOType.DioInputType)
							if (((DIO)(DIO.Inputs[head.ChannelId])).Value != evIO[0].value)
							{
								UpdateInputState(head.ChannelId, evIO[0].value);
								((DIO)(DIO.Inputs[head.ChannelId])).Value = evIO[0].value; 
							}
					}
				}
			}
		}

		#endregion	Callbacks 

		#region Watch dog
		public override void WatchDogStart()
		{
			// Disabled devices are left alone; a device not connected gets one Connect attempt. If
			// it is then connected, every enabled camera not playing is started together with its
			// division stream. Exceptions are swallowed.
			WatchDogStat = WatchDogStatusElement.Start;
			try
			{
				ReturnCode ret = ReturnCode.OK;
				if (!Enabled)
					return;
				if (!IsConnected)
				{
					ret = Connect();
				}
				if (IsConnected)
				{
					foreach (ICamera cam in Channels)
					{
						if (cam.State != ECameraState.VideoPlaying)
						{
							if (cam.Enabled)
							{
								ret = cam.PlayLive();
								if (cam.HasDivisionStream)
									cam.StreamDivision.PlayLive();
							}
						}
					}
				}
			}
			catch
			{
			}
			finally
			{
			}
			WatchDogStat = WatchDogStatusElement.Idle;
		}

		#endregion Watch dog

		#region Event

		/// <summary>
		/// The base class handles the frame first; only frames it does not return OK for are
		/// checked here for authorization failures and digital input changes, which then report OK.
		/// Other frame types keep the base return code.
		/// </summary>
		public override ReturnCode ProcessEventFrame(object sender, DataFlowEventArgs e)
		{
			ReturnCode ret = base.ProcessEventFrame(sender, e);
			if (ret != ReturnCode.OK)
				switch (e.Data.head.FrameType)
				{
					case FrameType.Event_AuthorizationException:
						OnAuthorizationFailed(new DeviceIPEventArgs(this));
						ret = ReturnCode.OK;
						break;
                    case FrameType.Event_DigitalInput:
						OnEventDigitalInput(e);
						ret = ReturnCode.OK;
						break;
				}
			return ret;
		}

		/// <summary>
		/// Accepts only frame types whose stream type is an event stream. The data is serialized to
		/// BSON and wrapped with a new event header, then queued on the given stream, or on every
		/// camera of the device when none is given; channels that are not CameraChannel are
		/// skipped.
		/// </summary>
		protected bool InjectEventFrame(FrameType ft, object data, ICamera stream = null)
		{
			if (FrameTypeConst.GetStreamType(ft) != StreamType.StreamEvent)
				return false;

			HeadFrameEvent head = new HeadFrameEvent() { FrameType = ft, };

			CalviMexSerializer ss = new CalviMexSerializer(Seldelor.Utilities.Serializers.SerializationMethod.Bson);

			var raw = ss.SerializeToArray(data);
			DataFrame df = new DataFrame(head, raw);
			
			if (stream == null)
				(this as IDeviceVideo).Cameras.ForEach((c) => (c as CameraChannel)?.AddEventFrame(df));
			else
				(stream as CameraChannel)?.AddEventFrame(df);
			return true;
		}

		#endregion Event

		#region Init

		/// <summary>
		/// Reports the address, runs base initialization and applies the stream mode, then
		/// normalizes the loaded state. A disabled device becomes Disconnected and an enabled
		/// Disconnected one becomes ConnectionLost, both set on the field so no events fire.
		/// </summary>
		public override string OpenInit(ICmd cmd)
		{
			if (cmd != null)
				cmd.AddText("Address IP: " + Address.ToString(), WarningsCode.NoWarnings, this);
			string ret = base.OpenInit(cmd);
			DeviceIP.ConfigureStreamMode(this, StreamMode);
			if (!Enabled)
				varDeviceIP.state = DeviceIPState.Disconnected;
			if (Enabled && varDeviceIP.state == DeviceIPState.Disconnected)
				varDeviceIP.state = DeviceIPState.ConnectionLost;
			// Stepping through InConnecting forces a real change, so setting ConnectionLost
			// afterwards runs OnStateChanged and sets its status text. Example: a device saved as
			// Connected goes Connected, InConnecting, ConnectionLost; because the previous state
			// is then InConnecting, OnConnectionLost is not raised.
			if (State == DeviceIPState.ConnectionLost || 
                State == DeviceIPState.Connected ||
                State == DeviceIPState.InConnecting)
			{
				State = DeviceIPState.InConnecting;
				State = DeviceIPState.ConnectionLost;
			}
			else if (State == DeviceIPState.Disconnecting)
			{
				// A device saved mid-disconnect finishes the disconnect, ignoring errors, and ends
				// Disconnected.
				try
				{
					DoDisconnect();
				}
				catch (Exception)
				{
				}
				State = DeviceIPState.Disconnected;
			}
			return ret;
		}

		/// <summary>
		/// Without a command only base CloseInit runs and its result is returned. Otherwise the
		/// address and description are reported, the device is disconnected, each channel is closed
		/// in turn, and an empty string is returned.
		/// </summary>
		public override string CloseInit(ICmd cmd)
		{
			string ret = base.CloseInit(cmd);
			if (cmd == null)
				return ret;
			cmd.AddText(VideoEncoderIP.text_videoEncoderIPAddress + Address.ToString(), WarningsCode.NoWarnings, this);
			if (!string.IsNullOrEmpty(Description))
				cmd.AddText(VideoEncoderIP.text_videoEncoderIPDescription + Description, WarningsCode.NoWarnings, this);
			Disconnect();
			cmd.AddText(string.Format("{0}: {1}", StaticTexts.text_Disonnecting, ToString()), WarningsCode.NoWarnings, this);
			var enumerator = Channels.GetEnumerator();
			cmd.AddText(VideoEncoderIP.text_videoEncoderIPChannels + Channels.Count.ToString() + " .", WarningsCode.NoWarnings, this);
			while (enumerator.MoveNext())
			{
				enumerator.Current.CloseInit(cmd);
			}
			return "";
		}

		/// <summary>
		/// Repairs values after deserialization: a missing holder is recreated, an Unknown
		/// connection type becomes Auto, and stale InConnecting or Connected states become
		/// ConnectionLost on the field without events.
		/// </summary>
		protected override ReturnCode InitVar()
		{
			if (varDeviceIP == null)
				varDeviceIP = new VariablesDeviceIP();
			if (varDeviceIP.connectionType == ConnectionType.Unknown)
				varDeviceIP.connectionType = ConnectionType.Auto;
			if (State == DeviceIPState.InConnecting || State == DeviceIPState.Connected)
				varDeviceIP.state = DeviceIPState.ConnectionLost;
			if (WWWPort == 0)
				WWWPort = 80;

			return base.InitVar();
		}

		/// <summary>
		/// Supplies the DeviceIpStats instance that the Stats property casts base.Stats to.
		/// </summary>
		protected override Stats CreateStats()
		{
			return new DeviceIpStats();
		}

		#endregion Init

		#region Other Methods

		protected virtual void OnConnectionTypeChanged(ConnectionType ct)
		{
		}

		/// <summary>
		/// Disconnects before the base disposal runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			Disconnect();
			base.Dispose(disposing);
		}

		#endregion Other Methods

		#endregion Protected Methods

		/// <summary>
		/// A Connected device with no channel in VideoPlaying, including one with no channels at
		/// all, moves to ConnectionLost. Because the previous state was Connected, that raises
		/// OnConnectionLost.
		/// </summary>
		public virtual void SetConnectionLostIfNoStreams()
		{
			if (State == DeviceIPState.Connected)
			{
				bool b = false;
				foreach(ICamera item in Channels)
					if (item.State == ECameraState.VideoPlaying) 
						b = true;
				if (!b)
					State = DeviceIPState.ConnectionLost;
			}
		}

		/// <summary>
		/// Returns the address in parentheses with a leading space, or an empty string for a null
		/// device.
		/// </summary>
		public static string GetFormattedAddress(IDeviceIP devIP)
		{
			if (devIP == null)
				return "";
			return " (" + devIP.Address.GetAddress() + ")";
		}

		/// <summary>
		/// Base devices have no web setup path.
		/// </summary>
		public virtual string WWWSetupPath
		{
			get
			{
				return "";
			}
		}

		/// <summary>
		/// Creates the collection through the base when it is missing and makes sure the built-in
		/// inputs are in it before returning it.
		/// </summary>
		public override Dictionary<int, IInputBaseElement> GetInputsCollection()
		{
			if (Inputs == null)
				base.GetInputsCollection();
			AddInputsIfIsNotAdd();
			return Inputs;
		}

		/// <summary>
		/// Base devices report no disk-error event; overriding this to true also adds the
		/// disk-error input and enables TriggerHddError.
		/// </summary>
		public virtual bool HddErrorEventSupported
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Each built-in input is added once, keyed by the collection's current count, and the
		/// ContainsValue checks prevent duplicates when this runs again. The disk-error input is
		/// added only when HddErrorEventSupported is true.
		/// </summary>
		private void AddInputsIfIsNotAdd()
		{
			if (Inputs == null)
				base.GetInputsCollection();

			if (inputConnectionLost == null)
				inputConnectionLost = new Input_ConnectionLost();
			if (inputHddError == null)
				inputHddError = new Input_HddError();

			if (!Inputs.ContainsValue(inputConnectionLost))
				Inputs.Add(Inputs.Count, inputConnectionLost);
			if (!Inputs.ContainsValue(inputHddError) && HddErrorEventSupported)
				Inputs.Add(Inputs.Count, inputHddError);
		}

	
		#region Input/Output

		/// <summary>
		/// Created lazily by either the property or AddInputsIfIsNotAdd, so the instance placed in
		/// Inputs is the same one OnConnectionLost triggers.
		/// </summary>
		private Input_ConnectionLost inputConnectionLost;
		private Input_ConnectionLost InputConnectionLost
		{
			get
			{
				if (inputConnectionLost == null)
					inputConnectionLost = new Input_ConnectionLost();
				return inputConnectionLost;
			}
			set
			{
				inputConnectionLost = value;
			}
		}

		/// <summary>
		/// Input whose state is set from outside through SetOnChangesState; CheckCondition only
		/// logs that it should not be called in this mode and returns false.
		/// </summary>
		[Serializable]
		public sealed class Input_ConnectionLost : Input_BoolClass, IInput_ConnectionLost
		{
			protected override bool CheckCondition()
			{
				Root.LogSystemObject.AddLogException(this.GetType().Name + " - CheckCondition() Function should not be called in this mode");
				return false;
			}

			protected override bool externalConditionMode
			{
				get { return true; }
			}

			public override string NameElement 
			{
				get { return StaticTexts.text_Disonnecting; }
			}
		}

		/// <summary>
		/// Does nothing unless HddErrorEventSupported is overridden to return true.
		/// </summary>
		public void TriggerHddError()
		{
			if (HddErrorEventSupported)
				InputHddError.SetOnChangesState();
		}

		#region input HDD Error

		private Input_HddError inputHddError;
		private Input_HddError InputHddError
		{
			get
			{
				if (inputHddError == null)
					inputHddError = new Input_HddError();
				return inputHddError;
			}
			set
			{
				inputHddError = value;
			}
		}



		/// <summary>
		/// Follows the same external-condition pattern as Input_ConnectionLost and is named with
		/// the disk-warning text.
		/// </summary>
		[Serializable]
		public sealed class Input_HddError : Input_BoolClass, IInput_HddError
		{
			protected override bool CheckCondition()
			{
				Root.LogSystemObject.AddLogException(this.GetType().Name + " - CheckCondition() Function should not be called in this mode");
				return false;
			}

			protected override bool externalConditionMode
			{
				get { return true; }
			}

			public override string NameElement
			{
				get { return StaticTexts.text_LogHDWarning; }
			}
		}
		#endregion input HDD Error

		#endregion Input/Output
		/// <summary>
		/// Considers only camera channels with a recording root folder: none gives NotAccessible,
		/// all reporting OK gives OK, and any other mix gives Failure.
		/// </summary>
		public ParamStatus HddStatus
		{
			get
			{
				var camlist = Channels.Where((x) => x is CameraChannel && !string.IsNullOrEmpty((x as CameraChannel).Record.RootFolder)).ToList();
				if (camlist.Count == 0)
					return ParamStatus.NotAccessible;
				return camlist.All((x) => (x is CameraChannel) && (x as CameraChannel).HddStatus == ParamStatus.OK) ? ParamStatus.OK : ParamStatus.Failure;
			}
		}
	}
}
