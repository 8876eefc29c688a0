/*
 * Shows a Saik key or relay as an on, notOn or connected image chosen from its active states. The
 * tooltip combines the name, a translated key type description found by matching SaikKeyType
 * values against the held object's KeyType, and the assigned slot. Relays take a separate image
 * path, set in their own constructor.
 */
using IntegrationsCommunication.REST.Saik.JsonDto;
using Calsavex.NIS.Common.Saik;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class SaikKeyElement : AlarmableElement, IImages
    {
        /// <summary>
        /// On outranks notOn; with neither active, connected is shown.
        /// </summary>
        protected override void RedrawAction()
        {
            if (HasActive(State.on))
            {
                SetImageSourceAsync(ObtainImage("on"));
            }
            else if (HasActive(State.notOn))
            {
                SetImageSourceAsync(ObtainImage("notOn"));
            }
            else
            {
                SetImageSourceAsync(ObtainImage("connected"));
            }
        }

        #region Properties

        protected override BitmapImage AlarmImage
        {
            get { return ObtainImage("notOn"); }
        }

        /// <summary>
        /// Returns connected when neither on nor notOn is active, otherwise on.
        /// </summary>
        protected override BitmapImage NormalImage
        {
            get
            {
                if (!HasActive(State.on) && !HasActive(State.notOn))
                {
                    return ObtainImage("connected");
                }

                return ObtainImage("on");
            }
        }

        #endregion Properties
        
        

        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("connected", "connected.png");
            bitmapEntries.Add("on", "on.png");
            bitmapEntries.Add("notOn", "notOn.png");

        }

        /// <summary>
        /// Walks the SaikKeyType values and stops at the first whose numeric value equals KeyType,
        /// returning its translated description. If nothing matches, it returns an empty string.
        /// </summary>
        private string SetTypeDesc()
        {
            string typeDesc = "";
            foreach (SaikKeyType item in Enum.GetValues(typeof(SaikKeyType)).OfType<SaikKeyType>())
            {
                if ((long)item == ((ISaikDeviceChild)_AppObject).KeyType)
                {
                    typeDesc = Translation.dictionary.Instance[EnumHelper.Description(item)];
                    break;
                }
            }
            return typeDesc;
        }

        /// <summary>
        /// Casts the held object to ISaikDeviceChild to read the type and slot.
        /// </summary>
        protected override ToolTip GetToolTip()
        {
            if (_AppObject != null)
            {
                return ZonesHelper.GetToolTip(Translation.dictionary.Instance["Name"] + ": " + _AppObject.Name + Environment.NewLine +
                    Translation.dictionary.Instance["Type"] + ": " + SetTypeDesc() + Environment.NewLine +
                    Translation.dictionary.Instance["Assigned slot"] + ": " + ((ISaikDeviceChild)_AppObject).AssignedSlot);
            }
            else
            {
                return base.GetToolTip();
            }
        }

        #region Constructor

        public SaikKeyElement()
            : base()
        {
            ImagePath = @"Saik\Key\";
            ImageFolder = "Default";

        }

        public SaikKeyElement(SaikDeviceChild key) : this() { appObject = key; }

        /// <summary>
        /// Runs the default constructor first, then overrides its key image path with the relay
        /// path.
        /// </summary>
        public SaikKeyElement(SaikRelay key)
            : this()
        {
            ImagePath = @"Saik\Relay\";
            ImageFolder = "Default";
            appObject = key;
        }

        #endregion Constructor
    }
}
