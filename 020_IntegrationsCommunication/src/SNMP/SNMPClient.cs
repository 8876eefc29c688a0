/*
 * Wraps SharpSnmpLib's Messenger and Listener to run SNMP get and set requests against one agent
 * and to start a trap listener. Each request builds the community string and endpoint from the
 * client's properties at call time, so a change to IP, Port, Community or Timeout applies to the
 * next call. No request method lets an exception escape. Every failure is recorded in an
 * SNMPResponse, where the caller checks HasError and can use IsAnyNetworkException to tell whether
 * a socket fault or a timeout caused it. Listen and its two event hooks are virtual, so a subclass
 * can receive traps.
 */
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using Lextm.SharpSnmpLib.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace IntegrationsCommunication.SNMP
{
    /// <summary>
    /// The constructor does not set SNMPVersion, so it keeps the enum's default value until a
    /// caller assigns it before the first request.
    /// </summary>
    public class SNMPClient
    {
        private Lextm.SharpSnmpLib.Security.SHA1AuthenticationProvider AuthenticationProvider;
        private Lextm.SharpSnmpLib.Security.DESPrivacyProvider PrivacyProvider;
        public string IP { get; set; }
        public int Port { get; set; }
        public VersionCode SNMPVersion { get; set; }
        public string Community { get; set; }
        public int Timeout { get; set; }

        /// <summary>
        /// Timeout is in milliseconds, both in the Task.Delay race in GetAsync and as the value
        /// passed to Messenger.Get and Messenger.Set; community defaults to an empty string.
        /// </summary>
        public SNMPClient(string ip, int port, int timeout = 10000, string community = "")
        {
            this.IP = ip;
            this.Port = port;
            this.Community = community;
            this.Timeout = timeout;
        }

        public async Task<SNMPResponse> GetAsync(List<Variable> variables)
        {
            SNMPResponse response = new SNMPResponse();
            response.HasError = false;

            try
            {
                var community = new OctetString(Community);
                // IPAddress.Parse accepts only a literal address; a host name throws
                // FormatException, which the general catch records as an error response.
                var ip = new IPEndPoint(IPAddress.Parse(IP), Port);

                // UseFullRange is a static Messenger setting, so this assignment affects every
                // Messenger call in the process, not only those made by this client.
                Messenger.UseFullRange = false;

                // The async call takes no timeout, so Timeout is applied by racing it against a delay.
                var getTask = Messenger.GetAsync(SNMPVersion, ip, community, variables);
                // If the delay finishes first, the request task is not cancelled but left running,
                // and the method reports a timeout; IsAnyNetworkException counts that exception
                // type as a network failure.
                if (await Task.WhenAny(getTask, Task.Delay(Timeout)) != getTask)
                {
                    throw new Lextm.SharpSnmpLib.Messaging.TimeoutException(Timeout);
                }
                response.Data = await getTask;
                response.ErrorException = null;
                response.HasError = false;
            }
            catch (ErrorException ex)
            {
                response.ErrorException = ex;
                response.HasError = true;
                response.Data = null;
            }
            catch (Lextm.SharpSnmpLib.SnmpException ex)
            {
                response.ErrorException = ex;
                response.HasError = true;
                response.Data = null;
            }
            catch (Exception ex)
            {
                response.ErrorException = ex;
                response.HasError = true;
                response.Data = null;
            }
            return response;
        }

        /// <summary>
        /// Shared failure path for Get and Set: Data becomes an empty list rather than null, so a
        /// caller that loops over Data after an error sees no variables.
        /// </summary>
        public void SetError(Exception ex, ref SNMPResponse response)
        {
            response.Data = new List<Variable>();
            response.ErrorException = ex;
            response.HasError = true;
        }

        /// <summary>
        /// HasError is set to true when starting the listener fails; otherwise the caller's flag
        /// keeps whatever value it had before the call.
        /// </summary>
        public virtual void Listen(ref bool HasError)
        {
            try
            {
                Listener listener = new Listener();
                // Port 162 is the standard SNMP trap port; binding it can fail when another
                // process holds it or privileges are lacking, and any such exception sets HasError.
                listener.AddBinding(new IPEndPoint(IPAddress.Any, 162));

                listener.MessageReceived += Listener_MessageReceived;
                listener.ExceptionRaised += ExceptionRaised;
                listener.StartAsync();
            }

            catch (Exception)
            {
                HasError = true;
            }
        }

        /// <summary>
        /// Empty hooks for a subclass to override; Listen subscribes both of them to the listener's
        /// events.
        /// </summary>
        public virtual void ExceptionRaised(object sender, ExceptionRaisedEventArgs e)
        {
        }

        public virtual void Listener_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
        }

        /// <summary>
        /// Synchronous counterpart of GetAsync: Messenger.Get applies Timeout itself, and every
        /// failure goes through SetError.
        /// </summary>
        public virtual SNMPResponse Get(List<Variable> variables)
        {
            SNMPResponse response = new SNMPResponse();
            response.HasError = false;
            IList<Variable> data = null;

            try
            {
                var community = new OctetString(Community);
                var ip = new IPEndPoint(IPAddress.Parse(IP), Port);

                data = Messenger.Get(SNMPVersion, ip, community, variables, Timeout);

                response.Data = data;
                response.ErrorException = null;
                response.HasError = false;
            }
            catch (ErrorException ex)
            {
                SetError(ex, ref response);
            }
            catch (Lextm.SharpSnmpLib.SnmpException ex)
            {
                SetError(ex, ref response);
            }
            catch (Exception ex)
            {
                SetError(ex, ref response);
            }

            return response;
        }

        /// <summary>
        /// Same flow as Get, but it sends Messenger.Set with the values carried in variables, and
        /// Data holds the variable list that Messenger.Set returns.
        /// </summary>
        public virtual SNMPResponse Set(List<Variable> variables)
        {
            SNMPResponse response = new SNMPResponse();
            response.HasError = false;

            try
            {
                OctetString community = new OctetString(Community);
                var ip = new IPEndPoint(IPAddress.Parse(IP), Port);

                response.Data = Messenger.Set(SNMPVersion, ip, community, variables, Timeout);
                response.ErrorException = null;
                response.HasError = false;
            }
            catch (ErrorException ex)
            {
                SetError(ex, ref response);
            }
            catch (Lextm.SharpSnmpLib.SnmpException ex)
            {
                SetError(ex, ref response);
            }
            catch (Exception ex)
            {
                SetError(ex, ref response);
            }

            return response;
        }
    }

    public class SNMPResponse
    {
        public bool HasError { get; set; }
        public Exception ErrorException { get; set; }
        public IList<Variable> Data { get; set; }

        /// <summary>
        /// Example: a GetAsync response where the delay won the race holds a TimeoutException and
        /// returns true; an ErrorException from the agent, a FormatException from a bad IP, or a
        /// successful response returns false.
        /// </summary>
        public bool IsAnyNetworkException()
        {
            bool networkException = false;

            if (HasError != true)
            {
                return false;
            }

            if (ErrorException == null)
            {
                return false;
            }

            if (ErrorException is SocketException)
            {
                networkException = true;
            }
            else if (ErrorException is Lextm.SharpSnmpLib.Messaging.TimeoutException)
            {
                networkException = true;
            }

            return networkException;
        }
    }
}
