/*
 * Presents the shared Root.UserClickedBadButton flag as an input element. Reading IsOn reports On
 * once for each time the flag is set, clears the flag and records the time in Stamp. LastOnStamp
 * returns that same time.
 */
namespace Quasaren.Common
{
    using Quasaren.Common.Enums.InputOutput;
    using Quasaren.Common.Interfaces.InputOutput;
    using System;
    using Quasaren.Common.Static;

    [Serializable]
    public class UserClickedBadButtonEvent : IInput_UserClickedBadButton
    {
        private DateTime stamp;

        public UserClickedBadButtonEvent()
        {
            // MinValue marks that the input has not been on yet.
            stamp = DateTime.MinValue;
        }

        #region IInput_UserClickedBadButton

        public InputOutputState IsOn
        {
            get
            {             
                // The read has a side effect: it resets the flag, so a second read returns Off
                // until the flag is set again. Only one reader sees each click.
                if(Root.UserClickedBadButton)
                {
                    Root.UserClickedBadButton = false;
                    Stamp = DateTime.Now;
                    return InputOutputState.On;
                }
                else
                {
                    return InputOutputState.Off;
                }
            }
        }

        public DateTime Stamp
        {
            get { return stamp; }
            set
            {
                stamp = value;
            }
        }

        public DateTime LastOnStamp
        {
            get { return Stamp; }
        }

        #endregion

        #region IIoElement

        public string NameElement
        {
            get
            {
                return StaticTexts.text_userClickedBadButton;
            }
        }

        public string DescriptionElement
        {
            get
            {
                return null;
            }
        }

        #endregion
    }
}
