/*
 * Sends an SMS through a serial port (number and baud rate), with an optional PIN, on a background
 * task. Failures are logged as SMSNotSend.
 */
using Logs.Enum;
using System;
using System.Threading.Tasks;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class SendSMSReaction : CommandReaction
    {
        public string Phone { get; set; }
        public string Message { get; set; }
        public int ComNb { get; set; }
        public Baudrate Rate { get; set; }
        public string Pin { get; set; }

        public SendSMSReaction()
        {
        }

        public SendSMSReaction(string phone, string message, int comNb, Baudrate rate)
        {
            Phone = phone;
            Message = message;
            ComNb = comNb;
            Rate = rate;
        }

        public override void Execute(object source)
        {
            // Returns immediately. The send is not awaited.
            Task.Run(() => ExecuteAsync());
        }

        private void ExecuteAsync()
        {
            // Tools.SendSMS returns error text. A non-blank result means the send failed.
            var err = Tools.SendSMS(ComNb, Rate, Phone, Message, Pin);
            if (!string.IsNullOrWhiteSpace(err))
                Kernel.Instance.AddLog(new AppLog(LogType.SMSNotSend, err));
        }

        /// <summary>
        /// With no phone, only the translated "SMS" label is shown. A message longer than 30
        /// characters shows its first 30 characters followed by "...".
        /// </summary>
        public override string Desc
        {
            get
            {
                if (string.IsNullOrEmpty(Phone))
                    return Translation.dictionary.Instance["SMS"];
                if (string.IsNullOrEmpty(Message))
                    return string.Format("{0} ({1})", Translation.dictionary.Instance["SMS"], Phone);
                else
                {
                    const int maxCount = 30;
                    if (Message.Length > maxCount) // отображаемый текст не более 30 символов
                        return string.Format("{0} ({1} | {2}...)", Translation.dictionary.Instance["SMS"], Phone, Message.Substring(0, maxCount));
                    return string.Format("{0} ({1} | {2})", Translation.dictionary.Instance["SMS"], Phone, Message);
                }
            }
        }
    }
}
