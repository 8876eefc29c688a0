/*
 * An SNMPClient subclass for SharpSnmpLib whose Get performs one GET against the base's IP, Port,
 * Community, SNMPVersion and Timeout and returns errors inside SNMPResponse rather than throwing.
 * Set passes straight to the base class. Listen starts a trap listener on UDP 162 and 163 on every
 * interface, and its message and exception handlers are empty. The two overloads that take
 * VersionCode and a ref flag have empty bodies.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;

namespace IntegrationsCommunication.SNMP.Varya
{
    public class VaryaSNMPCommnication : SNMPClient
    {

        public VaryaSNMPCommnication(string ip,int port,int timeout,string community = "") : base(ip,port,timeout,community)
        {
        }

        /// <summary>
        /// Sets HasError only when listener setup throws, such as when a port is already bound
        /// elsewhere.
        /// </summary>
        public override void Listen(ref bool HasError)
        {
            HasError = false;     
            try
            {   
                // create the listener
                Listener listener = new Listener();

                // add some bindings
                listener.AddBinding(new IPEndPoint(IPAddress.Any, 162));
                listener.AddBinding(new IPEndPoint(IPAddress.Any, 163));
                // subscribe for received messages

                listener.MessageReceived += new EventHandler<MessageReceivedEventArgs>(this.Listener_MessageReceived);

                listener.ExceptionRaised += new EventHandler<ExceptionRaisedEventArgs>(this.ExceptionRaised);

                // start listening

                listener.Start();
            }
            catch (Exception)
            {
                HasError = true;
            }        
        }

        public override void ExceptionRaised(object sender, ExceptionRaisedEventArgs e)
        {
        }

        public override void Listener_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
        }

        public override SNMPResponse Get(List<Variable> variables)
        {
            SNMPResponse response = new SNMPResponse();
            response.HasError = false;
            try
            {
                OctetString community = new OctetString(Community);

                // IPAddress.Parse accepts only a numeric address, not a host name; its
                // FormatException reaches the general catch.
                IPEndPoint receiver = new IPEndPoint(IPAddress.Parse(IP), Port);
                // Messenger is static, so this setting applies to every SNMP call made through
                // Messenger in the process.
                Messenger.UseFullRange = false;
                // On success Data holds the variables the agent returned, and both error fields
                // are reset explicitly.
                response.Data = Messenger.Get(SNMPVersion, receiver, community, variables, Timeout);
                response.ErrorException = null;
                response.HasError = false;
            }
            catch (ErrorException ex)
            {
                // Each exception type goes through the same SetError call; the specific types come
                // first because C# rejects a general catch placed before a derived one.
                SetError(ex, ref response);
            }
            catch (SnmpException ex)
            {
                SetError(ex, ref response);
            }
            catch (Exception ex)
            {
                SetError(ex, ref response);
            }
            return response;
        }

        public override SNMPResponse Set(List<Variable> variables)
        {
            return base.Set(variables);
        }

        public void Get(VersionCode ver, List<Variable> list, ref bool error)
        {
        }

        public void Set(VersionCode ver, List<Variable> list, ref bool error)
        {
        }

    }
}
