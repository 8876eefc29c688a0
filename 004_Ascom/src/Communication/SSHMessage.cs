/*
 * Defines the common message interface and SSHMessage, the wrapper for raw chunks that contain
 * control bytes. ContainsControlCharacters decides, before any XML parsing, whether a chunk
 * becomes an SSHMessage; the instance properties then tell which of those bytes it holds.
 */
using Ascom.Xmls;
using Ascom.Logger;
using System;
using System.Collections.Generic;
using System.Timers;
using System.Xml.Serialization;


namespace Ascom.Communication
{
    public interface ISSHMessage
    {
        /// <summary>
        /// Kept as text: parsed messages take it from the time attribute, and wrappers take it from
        /// the local clock.
        /// </summary>
        string MessageDateTime { get; set; }
    }

    /// <summary>
    /// Серийное сообщение
    /// Необходимо для обнаружения управляющих символов
    /// </summary>
    //Обертка для управляющих символов
    [Serializable]
    public class SSHMessage : ISSHMessage
    {
        public SSHMessage()
        {
            // DateTime.Now.ToString uses the current culture's format, so this text differs
            // between machines.
            if(String.IsNullOrEmpty(MessageDateTime))
                MessageDateTime = DateTime.Now.ToString();
        }

        public SSHMessage(byte[] ar): this()
        {
            DataMessage = ar;
        }


        public string MessageDateTime { get; set; }

        public byte[] DataMessage { get; set; }

        //Уловимые управляющие символы
        private static List<byte> ControlCharacters
        {
            // The ASCII codes NUL, BEL, CAN and ESC, matching the NullSign, BellWarning,
            // CancellSign and EscapeSign checks below.
            get { return new List<byte> { 0x00, 0x07, 0x18, 0x1B }; }
        }

        /// <summary>
        /// Stops at the first match and logs that byte in hex. A null array throws, but the queue
        /// worker never passes one.
        /// </summary>
        public static bool ContainsControlCharacters(byte[] arr)
        {
            foreach (byte b in arr)
            {
                if (ControlCharacters.Contains(b))
                {
                    AscomLogger.Instance.Information($"Not allowed char found: {b.ToString("X2")}");
                    return true;
                }
            }
            return false;
        }

        protected bool BellWarning => DataMessage != null && ContainsSingleByte(0x07);

        private bool ContainsSingleByte(byte data)
        {
            if (DataMessage != null)
            {
                if (DataMessage.Length == 0)
                    return false;
                foreach (byte b in DataMessage)
                {
                    if (b == data)
                        return true;
                }
            }
            return false;
        }
        protected bool EscapeSign => DataMessage != null && ContainsSingleByte(0x1B);
        protected bool NullSign => DataMessage != null && ContainsSingleByte(0x00);
        protected bool CancellSign => DataMessage != null && ContainsSingleByte(0x18);




        /// <summary>
        /// True when the data holds any of the four control bytes, so an SSHMessage built by
        /// DeserializeMessage always gives true.
        /// </summary>
        public virtual bool IsError()
        {
            return BellWarning || CancellSign || EscapeSign || NullSign;
        }
    }
}
