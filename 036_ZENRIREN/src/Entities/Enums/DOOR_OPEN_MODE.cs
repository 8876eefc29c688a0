/*
 * Door open modes 0 to 3, each with a Description text and a second name. A default value is 0,
 * which matches both NORMAL_MODE and None.
 */
using System.ComponentModel;

namespace ZENRIREN.Entities.Enums
{
    public enum DOOR_OPEN_MODE
    {
        [Description("NormalMode")]
        NORMAL_MODE = 0,
        [Description("LatchMode")]
        LATCH_MDOE = 1,
        [Description("PresentCardNormalOpen")]
        PRESENT_CARD_NORMAL_OPEN = 2,
        [Description("NormalOpenAuto")]
        NORMAL_OPEN_AUTO = 3,

        // Names the protocol builder uses for the same modes.
        None = NORMAL_MODE,
        OutputOpenLockAndRecoverticks = LATCH_MDOE,
        OutputOpenLockUntilOutputOff = PRESENT_CARD_NORMAL_OPEN,
        OutputOpenLockAndIgnoreRecoverySwitch = NORMAL_OPEN_AUTO,
    }
}
