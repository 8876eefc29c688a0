/*
 * Runs the client's login and logout against the server and keeps connection state consistent
 * across threads. TryLogin resolves the server address, opens a TCP connection and sends an
 * unencrypted login request. On an Ok answer it activates the connection, stores the license and
 * logged user, calls the OnConnect hook and asks for COM ports. The logout paths notify the server
 * only while a user is logged in, then always call Disconnect, which tears down on a background
 * task. Login and teardown both take openCloseLock, so a disconnect cannot run in the middle of a
 * login.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

using Calsavex.NIS.Common.Comunication;
using Calsavex.NIS.Common.Encryption;

using Utilities;
using Utilities.Communication;
using Utilities.Enums;
using Utilities.Tools.Logs;

using Seldelor.Utilities.Logger;
using LogsType = Utilities.Enums.LogsType;

using DorsaTor.Essential;

namespace Calsavex.NIS.Common.ClientSide
{
	public abstract class ClientSideBase : ClientCommunicationBase
	{
		/// <summary>
		/// Shared by TryLogin and the background teardown in Disconnect, so opening and closing
		/// never overlap.
		/// </summary>
		private readonly object openCloseLock;

		[NonSerialized]
		private MessagesSender msgSender;

		protected ClientSideBase() 
		{
			this.openCloseLock = new object();
			// The sender routes its requests through SendAndWait, so it can only talk to the
			// server once a login has opened a stream.
			this.msgSender = MessagesSender.ObtainNewInstance(this.SendAndWait);
		}

		public string sServerIP { get; set; }

		public ushort ConfigurationPort { get; set; }

		/// <summary>
		/// Resolves the host name through DNS on every read.
		/// </summary>
		public IPAddress ServerIP => this.ToIPAddress(this.sServerIP);

		public string ClientVersion => Kernel.Version;

		[System.Xml.Serialization.XmlIgnore]
		public string ServerVersion { get; private set; }

		public MessagesSender MsgSender => this.msgSender;

		public LoginResult TryLogin(string userName, string encodedPassword)
		{
			LoginResult result = LoginResult.Unknown;
			lock(this.openCloseLock)
			{
				// A login on an already active connection is skipped and returns Unknown.
				if(!this.IsActive)
				{
					// Returns null if connecting or the exchange fails, and HandleMessage then
					// yields Unknown.
					Message loginAnswerMsg = this.ObtainLoginAnswerMessage(this.ServerIP, this.ConfigurationPort, userName, encodedPassword);
					result = this.HandleMessage(loginAnswerMsg);
					if (result == LoginResult.Ok)
					{
						// Activation happens before the license and user are stored, and all of it
						// runs inside the lock.
						this.Activate();

						CurrentLicenseSetting.Set((loginAnswerMsg.Value as LoginAnswerPacket).License);

						UserWithHisGroup userWithHisGroup = (loginAnswerMsg.Value as LoginAnswerPacket).UserWithHisGroup;
						CurrentLoggedUser.Load(userWithHisGroup);
						this.OnConnect(userWithHisGroup);
						this.Send(MessageType.GetComPorts2, null);
					}
				}
				return result;
			}
		}

		protected virtual void OnConnect(UserWithHisGroup userWithHisGroup){}

		private Message ObtainLoginAnswerMessage(IPAddress serverIP, int configurationPort, string userName, string encodedPassword)
		{
			Message message = null;
			try
			{
				System.Net.Sockets.TcpClient client = new TcpClientWithAttempts(serverIP.ToString(), configurationPort, 10).Connect();
				this.InitStream(client, EncryptionSettings.Instance.actualEncryption);
				message = this.SendAndReadUnecrypted(new Message(MessageType.loginRequest, new LoginRequestPacket(userName, encodedPassword)));
			}
			catch (TimeoutException ex)
			{
				LogsTools.AddLog("ObtainLoginMessage " + ex.Message, LogSectionType.Client, LogsType.Error);
			}
			catch (Exception ex)
			{
				LogsTools.AddErrorToFileWithInnerExceptions("ObtainLoginMessage", ex);
			}
			return message;
		}

		private LoginResult HandleMessage(Message loginAnswerMsg)
		{
			LoginResult result = LoginResult.Unknown;
			// Any reply that is missing or not of type loginAnswer leaves the result as Unknown.
			if(loginAnswerMsg?.Type == MessageType.loginAnswer)
			{
				LoginAnswerPacket loginAnswerPacket = (loginAnswerMsg.Value as LoginAnswerPacket);
				this.ServerVersion = loginAnswerPacket.Version;
				result = loginAnswerPacket.LoginResult;
			}
			if (result == LoginResult.Ok)
			{
				LogsTools.AddLog("Client - Log to Server", LogSectionType.Client, LogsType.Event);
			}
			return result;
		}

		internal virtual void LogoutDueToLicenseLimitExceeded()
		{
			this.Logout();
		}

		internal virtual void LogoutDueToPasswordChanged()
		{
			this.Logout();
		}

		public virtual void LogoutAfterIdle()
		{
			if (CurrentLoggedUser.IsLogged)
			{
				this.SendAndWait(new Message(MessageType.LogoutAfterIdle, CurrentLoggedUser.Login));
				DiagnosticLogTools.Instance.AddLog(LogSectionType.Client, LogsType.Event, new string[]
				{
			"Logout IP: " + base.DisplayIPAddress
		});
			}
			this.Disconnect();
		}

		public virtual void Logout()
		{
			if (CurrentLoggedUser.IsLogged)
			{
				// Blocks until the server answers, before the connection is torn down.
				this.SendAndWait(new Message(MessageType.Logout, CurrentLoggedUser.Login));
				DiagnosticLogTools.Instance.AddLog(LogSectionType.Client, LogsType.Event, new string[]
				{
			"Logout IP: " + base.DisplayIPAddress
		});
			}
			this.Disconnect();
		}


		protected override void Disconnect()
		{
			// Teardown runs asynchronously, so the caller returns before the stream is closed, and
			// it waits on openCloseLock if a login is in progress.
			Task.Factory.StartNew(() =>
			{
				lock (this.openCloseLock)
				{
					try
					{
						this.OnDisconnect();
					}
					catch (Exception ex)
					{
						// Failures are only logged, leaving whatever state OnDisconnect had
						// reached.
						LogsTools.AddLogToFile("ClientSideBase.Disconnect: " + ex.Message);
					}
				}
			});
		}

		/// <summary>
		/// Order is: mark inactive, close the stream, then clear the logged-in flag.
		/// </summary>
		protected virtual void OnDisconnect()
		{
			base.Deactivate();
			this.CloseTcpStream();
			CurrentLoggedUser.Logout();
		}


		private IPAddress ToIPAddress(string hostnameOrAddress)
		{
			IPAddress[] hostAddresses = Dns.GetHostAddresses(hostnameOrAddress);
			return hostAddresses.FirstOrDefault((IPAddress addr) => addr.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) ?? hostAddresses.FirstOrDefault();
		}

		protected override IHandleMessage ObtainMessagesHandling()
		{
			return new HandlingMessagesClientSideBase<ClientSideBase>(this);
		}

		public override string ToString()
		{
			return this.Name;
		}
	}
}
