/*
 * Digital input element bound to a device and an index, exposing the timestamps and state kept by
 * its DIO base. It also supplies the display name the input-element interfaces use. The state read
 * through IsOn is counted: each read while the value is set increments valueOnCount, so the
 * reported state depends on how many times it has been read.
 */
using System;

namespace Quasaren.Common.Base.DIO
{
    [Serializable]
    public class DI : DIO, Quasaren.Common.Interfaces.InputOutput.IInput_DigitalInput
    {
        public DI() : base()
        {
            IOType = DIOType.Input;
        }

        public DI(Quasaren.Common.Interfaces.Devices.IDevice dev, int id) : this()
        {
            this.id = id;
            this.Dev = dev;
        }

        public DateTime LastValueSetStamp
        {
            get { return lastValueSetStamp; }
        }
        public DateTime LastOnStamp
        {
            get { return lastOnStamp; }
        }
        /// <summary>
        /// While value is true, only the read on which valueOnCount equals 1 returns On. Every true
        /// read, including that one, logs the count and increments it, so later reads return Off.
        /// When value is false, Off is returned and the counter is left as it is.
        /// </summary>
        public Quasaren.Common.Enums.InputOutput.InputOutputState IsOn
        {
            /// Wartość true oznacza wartości: wysoki stan lub zaciśnięte styki
            get
            {
                if (value)
                {
                    if (valueOnCount == 1)
                    {
                        Quasaren.Common.Static.DeveloperMenager.Log(new string[] { "IsOn ", valueOnCount.ToString() });
                        valueOnCount++;
                        return Quasaren.Common.Enums.InputOutput.InputOutputState.On;
                    }
                    else
                    {
                        Quasaren.Common.Static.DeveloperMenager.Log(new string[] { "IsOFF ", valueOnCount.ToString() });
                        valueOnCount++;
                    }
                }

                return Quasaren.Common.Enums.InputOutput.InputOutputState.Off;
            }
        }

        #region IInput_DigitalInput Members
        /// <summary>
        /// The name joins a type label with the one-based position. For example, an Input with id 2
        /// gives text_alarmInput followed by "3". A type that is neither Input nor Output falls
        /// back to its enum name.
        /// </summary>
        public string NameElement
        {
            get
            {
                string ioTypeString = "";
                switch (IOType)
                {
                    case DIOType.Input:
                        ioTypeString = Quasaren.Common.Static.StaticTexts.text_alarmInput;
                        break;
                    case DIOType.Output:
                        ioTypeString = Quasaren.Common.Static.StaticTexts.text_alarmOutput;
                        break;
                    default:
                        ioTypeString = IOType.ToString();
                        break;
                }
                return ioTypeString + (id + 1).ToString();
            }
        }

        public string DescriptionElement
        {
            get
            {
                return "";
            }
        }

        #endregion
    }
}
