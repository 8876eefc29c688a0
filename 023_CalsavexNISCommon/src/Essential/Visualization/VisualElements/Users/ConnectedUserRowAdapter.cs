/*
 * Adapts a ConnectedUser into a display row. Name, IP, version, lock state and login time are
 * read-only pass-throughs to the wrapped user, and the row adds a font colour chosen from the lock
 * state. The colour is held both as a Color field and as a string. When the string is non-empty it
 * wins and is parsed on each read of FontColor, while assigning FontColor clears it.
 */
using System;
using System.Windows.Media;
using System.Xml.Serialization;
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Common.Essential.Visualization.VisualElements.Users
{
    [Serializable]
    public class ConnectedUserRowAdapter:BindableBase
    {
        public ConnectedUser ConnectedUser { get; private set; }

        public static Color defaultFontColor = (Color)ColorConverter.ConvertFromString("#FF5F645F");

        /// <summary>
        /// Skipped by binary serialization; the colour survives through fontColorString, which is
        /// serialized.
        /// </summary>
        [NonSerialized]
        Color fontColor = ConnectedUserRowAdapter.defaultFontColor;

        string fontColorString = "";

        /// <summary>
        /// Locked users get a gray string and others get the string form of Log.defaultFontColor.
        /// The user must not be null, because IsLocked is read at once.
        /// </summary>
        public ConnectedUserRowAdapter(ConnectedUser user)
        {
            ConnectedUser = user;

            if (user.IsLocked)
            {
                FontColorString = "#a0a0a0";
            }
            else
            {
                FontColorString = Log.defaultFontColor.ToString();
            }

        }

        public string Name
        {
            get { return ConnectedUser.Name; }
        }
        public string FullName
        {
            get
            {
                return ConnectedUser.FullNameDescription;
            }
        }
        public string IP
        {
            get { return ConnectedUser.IPAddress; }
        }
        public string Version
        {
            get { return ConnectedUser.VersionApp; }
        }
        public bool IsLocked
        {
            get { return ConnectedUser.IsLocked; }
        }
        public DateTime LoginDate
        {
            get { return ConnectedUser.LoginDate; }
        }

        //-------------- XmlIgnore
        /// <summary>
        /// The font color when written to serialized file
        /// </summary>
        [XmlIgnore]
        public Color FontColor
        {
            get
            {
                if (!fontColorString.Equals(""))
                {
                    fontColor =
                      (Color)ColorConverter.ConvertFromString(fontColorString);
                }
                return fontColor;
            }
            // Clearing the string stops the getter from replacing the assigned Color with a parsed
            // one.
            set
            {
                fontColorString = "";
                fontColor = value;
            }
        }

        /// <summary>
        /// The String Serialized version of the Font color
        /// </summary>
        [XmlIgnore]
        public string FontColorString
        {
            get { return fontColorString; }
            set { fontColorString = value; }
        }

        /// <summary>
        /// A brush of the Font Color
        /// </summary>
        [XmlIgnore]
        public Brush FontBrushColor
        {
            // A new brush is built on each read and no change notification is raised, so earlier
            // brushes and bound views do not follow later colour changes.
            get { return new SolidColorBrush(FontColor); }
        }
    }
}
