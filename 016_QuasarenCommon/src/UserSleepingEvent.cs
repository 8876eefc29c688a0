namespace Quasaren.Common
{
    using Quasaren.Common.Enums.InputOutput;
    using Quasaren.Common.Interfaces.InputOutput;
    using Quasaren.Common.Static;
    using System;

    /// <summary>
    /// The scenario inputs of the operator wake-check (see Sleeper): "user is sleeping" when a
    /// prompt was not answered in time, "user is not sleeping" when it was. Like
    /// UserClickedBadButtonEvent, reading IsOn consumes the Root flag, so each outcome reports On
    /// once.
    /// </summary>
    [Serializable]
    public class UserSleepingEvent : IInput_SystemEvents, IInputBoolElement
    {
        private readonly bool sleeping;

        public UserSleepingEvent(bool sleeping)
        {
            this.sleeping = sleeping;
            LastOnStamp = DateTime.MinValue;
        }

        public InputOutputState IsOn
        {
            get
            {
                if (sleeping ? Root.UserIsSleeping : Root.UserNotSleeping)
                {
                    if (sleeping)
                        Root.UserIsSleeping = false;
                    else
                        Root.UserNotSleeping = false;
                    LastOnStamp = DateTime.Now;
                    return InputOutputState.On;
                }
                return InputOutputState.Off;
            }
        }

        public DateTime LastOnStamp { get; private set; }

        public string NameElement
        {
            get { return sleeping ? StaticTexts.text_userIsSleeping : StaticTexts.text_userIsNotSleeping; }
        }

        public string DescriptionElement
        {
            get { return null; }
        }
    }
}
