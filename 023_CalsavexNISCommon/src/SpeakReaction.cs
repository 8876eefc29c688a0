/*
 * Has a message spoken in client applications. Details previews at most the first 30 characters of
 * the message, in parentheses.
 */
using System;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class SpeakReaction : ApplicationReaction
    {
        public string Message;

        public SpeakReaction() { }

        protected override string Details
        {
            get
            {
                string details = "";
                int segment = 30;	// Dlugosc jaka jeste w stanie wypisac na jednej reakcji
                if (!String.IsNullOrEmpty(Message))
                {
                    // Text longer than the segment is cut. For example, a 40-character message
                    // shows its first 30 characters plus "...". A null or empty message leaves
                    // Details empty.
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
