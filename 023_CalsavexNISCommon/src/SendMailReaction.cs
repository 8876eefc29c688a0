/*
 * Sends an e-mail through the configured SMTP server on a background task. Failures are reported
 * only through the application log as EMailNotSend. Credentials can be held as plain values or in
 * encrypted form. The Decrypted properties read the plain value first and otherwise decrypt with
 * SimpleEncryptor. Their setters store only the encrypted form and clear the plain one.
 */
using Seldelor.Utilities;
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class SendMailReaction : CommandReaction
    {
        /// <summary>
        /// Backing list, created on first read through AddresseList.
        /// </summary>
        private List<string> addresseList;

        public string SMTP { get; set; }
        public int SMTPPort { get; set; }
        public string From { get; set; }
        public bool SSL { get; set; }
        public List<string> AddresseList
        {
            get
            {
                if (addresseList == null)
                {
                    addresseList = new List<string>();
                }
                return addresseList;
            }
        }
        public string Subject { get; set; }
        public string Text { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Encrypted forms written by the DecryptedUsername and DecryptedPassword setters.
        /// </summary>
        public string EncryptedUsername { get; set; }
        public string EncryptedPassword { get; set; }

        /// <summary>
        /// Read order: a non-empty plain Username wins, then the decrypted EncryptedUsername. If
        /// that is empty or cannot be decrypted, the result is an empty string.
        /// </summary>
        [XmlIgnore]
        public string DecryptedUsername
        {
            get
            {
                if (!string.IsNullOrEmpty(Username))
                    return Username;
                if (string.IsNullOrEmpty(EncryptedUsername))
                    return "";
                try
                {
                    return SimpleEncryptor.DecryptFromString(EncryptedUsername);
                }
                catch
                {
                    return "";
                }
            }
            // Empty input or an encryption failure leaves EncryptedUsername empty. The plain
            // Username is cleared in every case.
            set
            {
                if (string.IsNullOrEmpty(value))
                    EncryptedUsername = "";
                else
                {
                    try
                    {
                        EncryptedUsername = SimpleEncryptor.EncryptToString(value);
                    }
                    catch
                    {
                        EncryptedUsername = "";
                    }
                }
                Username = "";
            }
        }

        [XmlIgnore]
        public string DecryptedPassword
        {
            // Same order as DecryptedUsername: plain Password, then the decrypted value, then an
            // empty string.
            get
            {
                if (!string.IsNullOrEmpty(Password))
                    return Password;
                if (string.IsNullOrEmpty(EncryptedPassword))
                    return "";
                try
                {
                    return SimpleEncryptor.DecryptFromString(EncryptedPassword);
                }
                catch
                {
                    return "";
                }
            }
            // Same rules as the username setter: only the encrypted form is kept, and Password is
            // cleared.
            set
            {
                if (string.IsNullOrEmpty(value))
                    EncryptedPassword = "";
                else
                {
                    try
                    {
                        EncryptedPassword = SimpleEncryptor.EncryptToString(value);
                    }
                    catch
                    {
                        EncryptedPassword = "";
                    }
                }
                Password = "";
            }
        }

        public SendMailReaction()
        {
        }
        public SendMailReaction(string smtp, int smtpPort, string from, string addressee, string subject, string text, string username, string password, bool ssl)
        {
            SMTP = smtp;
            SSL = ssl;
            SMTPPort = smtpPort;
            From = from;
            // The constructor adds one addressee. More can be added to AddresseList later.
            AddresseList.Add(addressee);
            Subject = subject;
            Text = text;
            // для расшифровки логина и пароля после десериализации
            DecryptedUsername = username;
            DecryptedPassword = password;
        }

        public override void Execute(object source)
        {
            // Returns at once. The send runs on the thread pool and is not awaited, so the caller
            // learns of failure only through the log.
            Task.Run(() => ExecuteAsync());
        }

        private void ExecuteAsync()
        {
            // Tools.SendMail returns error text. A non-blank result means the send failed.
            var err = Tools.SendMail(SMTP, SMTPPort, From, AddresseList, Subject, Text, DecryptedUsername, DecryptedPassword, SSL);
            if (!string.IsNullOrWhiteSpace(err))
                Kernel.Instance.AddLog(new AppLog(LogType.EMailNotSend, err));
        }

        /// <summary>
        /// With no subject, only the translated "eMail" label is shown. Text longer than 30
        /// characters is cut: a 45-character text shows its first 30 characters followed by "...".
        /// </summary>
        public override string Desc
        {
            get
            {
                if (string.IsNullOrEmpty(Subject))
                    return Translation.dictionary.Instance["eMail"];
                if (string.IsNullOrEmpty(Text))
                    return string.Format("{0} ({1})", Translation.dictionary.Instance["eMail"], Subject);
                else
                {
                    const int maxCount = 30;
                    if (Text.Length > maxCount) // отображаемый текст не более 30 символов
                        return string.Format("{0} ({1} | {2}...)", Translation.dictionary.Instance["eMail"], Subject, Text.Substring(0, maxCount));
                    return string.Format("{0} ({1} | {2})", Translation.dictionary.Instance["eMail"], Subject, Text);
                }
            }
        }
    }
}
