// Stand-in for Lextm.SharpSnmpLib (not served by the registry): the manager side, one UDP
// request and its response for SNMP v1/v2c get and set.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Lextm.SharpSnmpLib.Messaging
{
    public static class Messenger
    {
        private static readonly Random RequestIds = new Random();

        /// <summary>
        /// True: request ids are drawn from the whole Int32 range, negative ones included;
        /// false: from 0 to Int32.MaxValue only.
        /// </summary>
        public static bool UseFullRange { get; set; } = true;

        public static IList<Variable> Get(VersionCode version, IPEndPoint endpoint, OctetString community, IList<Variable> variables, int timeout)
        {
            return Request(SnmpType.GetRequestPdu, version, endpoint, community, variables, timeout);
        }

        public static IList<Variable> Set(VersionCode version, IPEndPoint endpoint, OctetString community, IList<Variable> variables, int timeout)
        {
            return Request(SnmpType.SetRequestPdu, version, endpoint, community, variables, timeout);
        }

        /// <summary>Waits for the response without a time limit.</summary>
        public static async Task<IList<Variable>> GetAsync(VersionCode version, IPEndPoint endpoint, OctetString community, IList<Variable> variables)
        {
            int requestId;
            byte[] request = Encode(SnmpType.GetRequestPdu, version, community, variables, out requestId);
            using (var udp = new UdpClient(endpoint.AddressFamily))
            {
                await udp.SendAsync(request, request.Length, endpoint).ConfigureAwait(false);
                while (true)
                {
                    UdpReceiveResult received = await udp.ReceiveAsync().ConfigureAwait(false);
                    ResponseMessage response = Match(received.Buffer, received.Buffer.Length, requestId);
                    if (response != null)
                    {
                        return Check(response);
                    }
                }
            }
        }

        private static IList<Variable> Request(SnmpType type, VersionCode version, IPEndPoint endpoint, OctetString community, IList<Variable> variables, int timeout)
        {
            int requestId;
            byte[] request = Encode(type, version, community, variables, out requestId);
            using (var udp = new UdpClient(endpoint.AddressFamily))
            {
                udp.Send(request, request.Length, endpoint);
                Stopwatch watch = Stopwatch.StartNew();
                while (true)
                {
                    long left = timeout - watch.ElapsedMilliseconds;
                    if (timeout > 0 && left <= 0)
                    {
                        throw new TimeoutException(timeout);
                    }
                    udp.Client.ReceiveTimeout = timeout > 0 ? (int)left : 0;
                    byte[] buffer;
                    IPEndPoint from = null;
                    try
                    {
                        buffer = udp.Receive(ref from);
                    }
                    catch (SocketException ex) when (ex.SocketErrorCode == SocketError.TimedOut || ex.SocketErrorCode == SocketError.WouldBlock)
                    {
                        throw new TimeoutException(timeout);
                    }
                    ResponseMessage response = Match(buffer, buffer.Length, requestId);
                    if (response != null)
                    {
                        return Check(response);
                    }
                }
            }
        }

        private static byte[] Encode(SnmpType type, VersionCode version, OctetString community, IList<Variable> variables, out int requestId)
        {
            lock (RequestIds)
            {
                requestId = RequestIds.Next();
                if (UseFullRange && RequestIds.Next(2) == 0)
                {
                    requestId = -requestId - 1;
                }
            }
            return MessageFactory.Encode(version, community, new Pdu(type, requestId, ErrorCode.NoError, 0, variables));
        }

        /// <summary>The response to this request, or null for anything else on the socket.</summary>
        private static ResponseMessage Match(byte[] buffer, int count, int requestId)
        {
            ResponseMessage response;
            try
            {
                response = MessageFactory.Parse(buffer, count) as ResponseMessage;
            }
            catch (SnmpException)
            {
                return null;
            }
            return response != null && response.RequestId == requestId ? response : null;
        }

        private static IList<Variable> Check(ResponseMessage response)
        {
            if (response.ErrorStatus != ErrorCode.NoError)
            {
                throw new ErrorException(response);
            }
            return response.Scope.Pdu.Variables;
        }
    }

    /// <summary>The agent answered with an error status; Body is its response.</summary>
    public class ErrorException : SnmpException
    {
        public ErrorException(ISnmpMessage body)
            : base("error in response: " + (body is ResponseMessage ? ((ResponseMessage)body).ErrorStatus.ToString() : "unknown"))
        {
            Body = body;
        }

        public ISnmpMessage Body { get; private set; }
    }

    /// <summary>No response came within the timeout.</summary>
    public class TimeoutException : SnmpException
    {
        public TimeoutException(int timeout) : base("request timed out after " + timeout + " ms")
        {
        }
    }
}
