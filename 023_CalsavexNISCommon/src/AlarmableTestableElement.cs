using System;

using Calsavex.NIS.Common.Comunication;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Blinking element of a device that can be put in test. An alarm raised while the device is
    /// in test is a test alarm, so the icon does not blink for it; the blink follows the device
    /// going in and out of test.
    /// </summary>
    [Serializable]
    public abstract class AlarmableTestableElement : AlarmableElement
    {
        protected bool IsInTest
        {
            get { return HasActive(State.test); }
        }

        public override void AnimateElement()
        {
            if (IsInTest)
            {
                StopAnimataion();
                return;
            }
            base.AnimateElement();
        }

        public override void OnNewState(StateChangePacket packet)
        {
            base.OnNewState(packet);

            if (appObject != null && appObject.Id == packet.AppObId && packet.NewState == State.test)
            {
                StartOrStopAnimation();
            }
        }

        protected override void StartOrStopAnimation()
        {
            if (IsInTest)
            {
                StopAnimataion();
            }
            else
            {
                base.StartOrStopAnimation();
            }
        }
    }
}
