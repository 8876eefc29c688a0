/*
 * Shows a text message in client applications. Details previews at most the first 30 characters of
 * the message, in parentheses.
 */
using System;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ShowMessageReaction : ApplicationReaction
    {
        public string Message;

        public ShowMessageReaction() { }

        protected override string Details
        {
            get
            {
                string details = "";
                int segment = 30;	// Dlugosc jaka jeste w stanie wypisac na jednej reakcji
                if (!String.IsNullOrEmpty(Message))
                {
                    // A message longer than the segment is cut. For example, a 45-character
                    // message shows its first 30 characters followed by "...". A null or empty
                    // message gives no details at all.
                    if (Message.Length > segment)
                    {
                        details = $"({Message.Substring(0, segment)}...)";
                    }
                    else
                    {
                        details = $"({Message})";
                    }
                }
                return details;
            }
        }
    }
}
