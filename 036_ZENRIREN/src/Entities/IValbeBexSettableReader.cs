/*
 * Reader settings: authentication modes for controlled and uncontrolled time, first-card and
 * multi-card modes, a remote flag, a threaten code, and two anti-passback flags that
 * SET_PREVENT_BACK_GROUPS turns into bits by reader Nb.
 */
using ZENRIREN.Entities.Enums;

namespace ZENRIREN.Entities
{
    public interface IValbeBexSettableReader : IValbeBexSettableElement
    {
        AUTHENTICATION_MODE_OF_CONTROLLED_TIME AutModeControlTime { get; set; }  
        AUTHENTICATION_MODE_OF_UNCONTROLLED_TIME AutModeUnControltime { get; set; }
        FIRST_CARD_AUTHENTICATION FirstCardAut { get; set; }
        MULTI_CARD_AUTHENTICATION MultiCardAut { get; set; }
        bool RemoteAut { get; set; }
        bool AntiPassbackGroup1 { get; set; }
        bool AntiPassbackGroup2 { get; set; }
        string ThreatenCode { get; set; }
    }
}
