/*
 * Serializable message kinds: normal 0, with confirmation 1, interactive 2.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public enum UniteMessages
    {
        NormalMessage = 0, MessageWithConfirmation = 1, InteractiveMessage = 2,
        [System.Xml.Serialization.XmlIgnore] Normal = NormalMessage,
        [System.Xml.Serialization.XmlIgnore] Interactive = InteractiveMessage,
        /// <summary>
        /// Interactive and WithRequest are both aliases of InteractiveMessage 2, and
        /// ConfirmationReceiptNeed is an alias of MessageWithConfirmation 1.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore] WithRequest = InteractiveMessage,
        [System.Xml.Serialization.XmlIgnore] ConfirmationReceiptNeed = MessageWithConfirmation
    }

}
