using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Serialization;
using Translation;
using Utilities.Multilanguage;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Shared helpers of the model: state values as ints, comparison and copying of settings
    /// objects, the device tree walk, mail and SMS sending and the UI dispatcher.
    /// </summary>
    public static class Tools
    {
        /// <summary>
        /// The size of one part of a file sent to or read from the server (its part size).
        /// </summary>
        public const int bufferSize = 512 * 1024;

        public delegate void stopPlayingHandler(object sender, EventArgs e);

        /// <summary>
        /// Raised once when the test audio of PlayTestAudio ends; each play subscribes anew.
        /// </summary>
        public static event stopPlayingHandler stopPlayingEvent;

        /// <summary>
        /// Plays an audio file for a test, stopping the one that plays.
        /// </summary>
        public static void PlayTestAudio(string path)
        {
            TestAudio.Play(path);
        }

        public static void StopTestAudio()
        {
            TestAudio.Stop();
        }

        /// <summary>
        /// The player of the test audio, apart so that Tools loads without PresentationCore.
        /// </summary>
        private static class TestAudio
        {
            private static MediaPlayer player;

            public static void Play(string path)
            {
                Stop();
                player = new MediaPlayer();
                player.MediaEnded += (sender, e) =>
                {
                    Stop();
                    var handler = stopPlayingEvent;
                    stopPlayingEvent = null;
                    handler?.Invoke(sender, e);
                };
                player.Open(new Uri(path, UriKind.Absolute));
                player.Play();
            }

            public static void Stop()
            {
                player?.Stop();
                player?.Close();
                player = null;
            }
        }

        #region States

        public static int BoolToInt(this bool value)
        {
            return value ? 1 : 0;
        }

        /// <summary>
        /// A state value counts as set when it is above zero; an absent state reads as -1.
        /// </summary>
        public static bool IntToBool(this int value)
        {
            return value > 0;
        }

        public static int NumberOfSetBits(int value)
        {
            var count = 0;
            for (var bits = (uint)value; bits != 0; bits &= bits - 1)
            {
                count++;
            }
            return count;
        }

        #endregion States

        #region Comparison and copying

        /// <summary>
        /// 0 when both collections hold equal items in the same order, -1 otherwise.
        /// </summary>
        public static int Compare(ICollection first, ICollection second)
        {
            if (first == null || second == null)
            {
                return first == second ? 0 : -1;
            }
            if (first.Count != second.Count)
            {
                return -1;
            }
            var other = second.GetEnumerator();
            foreach (var item in first)
            {
                other.MoveNext();
                if (!ItemsEqual(item, other.Current))
                {
                    return -1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Compares two objects of one type property by property, leaving out the properties marked
        /// IgnorePropertyOnComparasion: 0 when all match, -1 otherwise. It gives no sort order.
        /// </summary>
        public static int CompareTo(object first, object second)
        {
            if (first == null || second == null || first.GetType() != second.GetType())
            {
                return first == null && second == null ? 0 : -1;
            }
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(first.GetType()))
            {
                if (property.Attributes.Matches(new IgnorePropertyOnComparasion()))
                {
                    continue;
                }
                var value = property.GetValue(first);
                var otherValue = property.GetValue(second);
                if (value is ICollection && otherValue is ICollection)
                {
                    if (Compare((ICollection)value, (ICollection)otherValue) != 0)
                    {
                        return -1;
                    }
                }
                else if (!ItemsEqual(value, otherValue))
                {
                    return -1;
                }
            }
            return 0;
        }

        private static bool ItemsEqual(object item, object otherItem)
        {
            if (item == null || otherItem == null)
            {
                return item == otherItem;
            }
            if (item is IComparable && item.GetType() == otherItem.GetType())
            {
                return ((IComparable)item).CompareTo(otherItem) == 0;
            }
            return item.Equals(otherItem) || item.ToString() == otherItem.ToString();
        }

        /// <summary>
        /// Copies the stored settings (public read and write properties that are not XmlIgnore)
        /// of source into target, when both are of one type.
        /// </summary>
        public static void CopyPropsFromObj(object target, object source)
        {
            if (target == null || source == null || target.GetType() != source.GetType())
            {
                return;
            }
            foreach (var property in target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanRead && property.CanWrite && property.GetSetMethod() != null
                    && property.GetIndexParameters().Length == 0
                    && !Attribute.IsDefined(property, typeof(XmlIgnoreAttribute)))
                {
                    property.SetValue(target, property.GetValue(source));
                }
            }
        }

        #endregion Comparison and copying

        #region Device tree

        /// <summary>
        /// The direct parent of the element in the list, or null.
        /// </summary>
        public static AppObject ElementHasParent(AppObject element, IEnumerable<AppObject> list)
        {
            var systemElem = element as SystemElem;
            if (systemElem == null || list == null)
            {
                return null;
            }
            return list.FirstOrDefault(x => x.Id == systemElem.ParentId && x.Id != systemElem.Id);
        }

        /// <summary>
        /// The topmost ancestor of the element in the list, or null when it has no parent there.
        /// </summary>
        public static AppObject FindLastParent(SystemElem element, IEnumerable<AppObject> list)
        {
            AppObject last = null;
            var visited = new HashSet<long>();
            for (var parent = ElementHasParent(element, list); parent != null && visited.Add(parent.Id); parent = ElementHasParent(parent, list))
            {
                last = parent;
            }
            return last;
        }

        /// <summary>
        /// The element's name behind those of its parents, topmost first: "System-Panel-Zone1".
        /// </summary>
        public static string getDeviceRecurency(AppObject element, IEnumerable<AppObject> list)
        {
            string name = element.Name;
            var visited = new HashSet<long> { element.Id };
            for (var parent = ElementHasParent(element, list); parent != null && visited.Add(parent.Id); parent = ElementHasParent(parent, list))
            {
                name = parent.Name + "-" + name;
            }
            return name;
        }

        /// <summary>
        /// The licence option of the system that the object belongs to (the object itself when it
        /// is a system); Unknown when it belongs to none.
        /// </summary>
        public static LicenseOption getLicenseOption(AppObject appObject, IEnumerable<AppObject> collection)
        {
            var system = appObject as CommonSystem;
            if (system == null && appObject is SystemElem)
            {
                var list = collection.ToList();
                var visited = new HashSet<long>();
                for (var parent = ElementHasParent(appObject, list); parent != null && system == null && visited.Add(parent.Id); parent = ElementHasParent(parent, list))
                {
                    system = parent as CommonSystem;
                }
            }
            return system != null ? system.getLicenseOption() : LicenseOption.Unknown;
        }

        #endregion Device tree

        #region Names and versions

        /// <summary>
        /// The name itself when it is free, otherwise the name followed by the first free "_n".
        /// </summary>
        public static string SetOrGenerateUniqeName(IEnumerable<string> existingNames, string name)
        {
            var existing = new HashSet<string>(existingNames);
            var result = name;
            for (var i = 1; existing.Contains(result); i++)
            {
                result = name + "_" + i;
            }
            return result;
        }

        /// <summary>
        /// The text of the enum value's [Description] attribute, or its name when it has none.
        /// </summary>
        public static string GetEnumDescription(Enum value)
        {
            return value.Description();
        }

        public static string GenereteUniqueName(IEnumerable<string> existingNames, string name)
        {
            return SetOrGenerateUniqeName(existingNames, name);
        }

        /// <summary>
        /// The baud rate of its number ("9600"); BR_Unknown for another text.
        /// </summary>
        public static Baudrate StringToBoundRate(string rate)
        {
            return int.TryParse(rate, out int value) && Enum.IsDefined(typeof(Baudrate), value) ? (Baudrate)value : Baudrate.BR_Unknown;
        }

        /// <summary>
        /// The product name of this machine's Windows, or the OS version where the registry has none.
        /// </summary>
        public static string GetOSFriendlyName()
        {
            try
            {
                using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
                {
                    if (key?.GetValue("ProductName") is string name)
                        return name;
                }
            }
            catch (Exception)
            {
            }
            return Environment.OSVersion.VersionString;
        }

        public static System.Drawing.Color MediaToDrawing(System.Windows.Media.Color color)
        {
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        public static Version ParseVersion(string version)
        {
            return new Version(version.Trim());
        }

        #endregion Names and versions

        /// <summary>
        /// True when neither the element nor anything in its logical tree holds a validation
        /// error (a bound field whose rule failed).
        /// </summary>
        public static bool IsValid(System.Windows.DependencyObject element)
        {
            return !System.Windows.Controls.Validation.GetHasError(element) &&
                System.Windows.LogicalTreeHelper.GetChildren(element).OfType<System.Windows.DependencyObject>().All(IsValid);
        }

        /// <summary>
        /// True when the text is made of that one character only, such as a PIN of "0000".
        /// </summary>
        public static bool checkIfStringConsistOneChar(string text, char character)
        {
            return !string.IsNullOrEmpty(text) && text.All(c => c == character);
        }

        #region Language

        /// <summary>
        /// Sets up what the tools keep for a program's run; the client calls it at its start,
        /// before it loads its language. The tools keep nothing that needs setting yet.
        /// </summary>
        public static void InitFields()
        {
        }

        public static void LoadLang(LanguageName language)
        {
            Languages.Load(language);
        }

        #endregion Language

        #region Messages

        /// <summary>
        /// Sends one mail over SMTP; returns the error text, or null when it was sent.
        /// </summary>
        public static string SendMail(string smtp, int port, string from, List<string> addressees, string subject, string text,
            string username, string password, bool ssl, List<string> attachmentPaths = null)
        {
            try
            {
                using (var message = new MailMessage())
                using (var client = new SmtpClient(smtp, port))
                {
                    message.From = new MailAddress(from);
                    foreach (var addressee in addressees.Where(x => !string.IsNullOrWhiteSpace(x)))
                    {
                        message.To.Add(addressee);
                    }
                    message.Subject = subject;
                    message.Body = text;
                    if (attachmentPaths != null)
                    {
                        foreach (var path in attachmentPaths)
                        {
                            message.Attachments.Add(new Attachment(path));
                        }
                    }
                    client.EnableSsl = ssl;
                    if (!string.IsNullOrEmpty(username))
                    {
                        client.Credentials = new NetworkCredential(username, password);
                    }
                    client.Send(message);
                }
                return null;
            }
            catch (Exception ex)
            {
                return dictionary.Instance["eMail"] + ": " + ex.Message;
            }
        }

        /// <summary>
        /// Sends an SMS through the GSM modem on the given COM port; returns the error text.
        /// </summary>
        public static string SendSMS(int comNb, Baudrate rate, string phone, string message, string pin)
        {
            return ATModem.SendSMS(phone, message, comNb, rate, pin);
        }

        #endregion Messages

        #region Dispatcher

        /// <summary>
        /// Runs the action on the application's UI thread and waits for it; with no application
        /// (the server) it runs at once on the calling thread.
        /// </summary>
        public static void DispatcherInvoke(Action action, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            var dispatcher = System.Windows.Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action, priority);
            }
        }

        /// <summary>
        /// Queues the action on the application's UI thread; with no application it runs at once.
        /// </summary>
        public static void DispatcherBeginInvoke(Action action, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            var dispatcher = System.Windows.Application.Current?.Dispatcher;
            if (dispatcher == null)
            {
                action();
            }
            else
            {
                dispatcher.BeginInvoke(action, priority);
            }
        }

        #endregion Dispatcher

        /// <summary>
        /// Appends the bytes to the end of the file, which is created when it does not exist yet;
        /// a file that arrives in parts is written this way part after part.
        /// </summary>
        public static void AppendAllBytes(string path, byte[] bytes)
        {
            using (var stream = new System.IO.FileStream(path, System.IO.FileMode.Append, System.IO.FileAccess.Write))
            {
                stream.Write(bytes, 0, bytes.Length);
            }
        }
    }
}
