/*
 * Captures an incoming Stentofon call request as text: its id, the sender station name, the
 * message and the local time it was created.
 */
using System;
using Stentofon.AlphaCom.AlphaNet.Messages;

namespace Calsavex.NIS.Common
{
    [Serializable]
    internal class StentofonCallRequest
    {
        internal int Id { get; private set; }
        internal string SenderName { get; private set; }
        internal string Text { get; private set; }
        internal string Time { get; private set; }

        internal StentofonCallRequest(CallRequest cr, string sendingStationName)
        {
            Id = cr.UniqueCallRequestID;
            SenderName = sendingStationName;
            Text = cr.MailText;
            // Time is fixed at construction and formatted with the current culture's short time
            // pattern.
            Time = DateTime.Now.ToLocalTime().ToShortTimeString();
        }

        public override string ToString()
        {
            // Produces text such as "14:05 Gate: Open please".
            return string.Format("{0} {1}: {2}", Time, SenderName, Text);
        }
    }
}
