using System;
using System.Xml.Serialization;
using Kantech.Enumeration;
using Kantech.SmartLinkSDK.DataComponent;

namespace IntegrationsCommunication.REST.KantechCommunication.XmlElements
{
    /// <summary>
    /// A card holder and up to five card numbers, as the SmartService reads and writes it. The
    /// numbered members (CardNumber1..5, CardInfo1..10, ...) are read by name through reflection.
    /// Every scalar is nullable, so an unset field is told apart from a real zero or false.
    /// </summary>
    [Serializable]
    [XmlRoot("Card", Namespace = "")]
    public class Card
    {
        public int? ID { get; set; }
        public DataComponentState State { get; set; }
        public int? DeleteCardId { get; set; }
        public int? SaveAsCardId { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        public string CardType { get; set; }
        public string CardAccessGroup { get; set; }
        public CardStates? CardState { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public bool? UsingEndDate { get; set; }
        public bool? DeleteOnExpired { get; set; }
        public bool? WaitForKeypad { get; set; }
        public bool? ExtendedDelay { get; set; }
        public string Nip { get; set; }
        public bool? MultiSwipe { get; set; }
        public bool? DisablePassback { get; set; }
        public bool? GoPass { get; set; }
        public bool? SendEmailNotification { get; set; }
        public bool? PictureDefined { get; set; }
        public string CardNumber { get; set; }

        public string CardNumber1 { get; set; }
        public string CardNumber2 { get; set; }
        public string CardNumber3 { get; set; }
        public string CardNumber4 { get; set; }
        public string CardNumber5 { get; set; }
        public CardNumberStates? CardState1 { get; set; }
        public CardNumberStates? CardState2 { get; set; }
        public CardNumberStates? CardState3 { get; set; }
        public CardNumberStates? CardState4 { get; set; }
        public CardNumberStates? CardState5 { get; set; }
        public bool? Trace1 { get; set; }
        public bool? Trace2 { get; set; }
        public bool? Trace3 { get; set; }
        public bool? Trace4 { get; set; }
        public bool? Trace5 { get; set; }
        public bool? UsingEndDate1 { get; set; }
        public bool? UsingEndDate2 { get; set; }
        public bool? UsingEndDate3 { get; set; }
        public bool? UsingEndDate4 { get; set; }
        public bool? UsingEndDate5 { get; set; }
        public string EndDate1 { get; set; }
        public string EndDate2 { get; set; }
        public string EndDate3 { get; set; }
        public string EndDate4 { get; set; }
        public string EndDate5 { get; set; }

        public string CardInfo1 { get; set; }
        public string CardInfo2 { get; set; }
        public string CardInfo3 { get; set; }
        public string CardInfo4 { get; set; }
        public string CardInfo5 { get; set; }
        public string CardInfo6 { get; set; }
        public string CardInfo7 { get; set; }
        public string CardInfo8 { get; set; }
        public string CardInfo9 { get; set; }
        public string CardInfo10 { get; set; }
    }

    /// <summary>
    /// A door as GetDoorByNb returns it; no caller reads its fields.
    /// </summary>
    [Serializable]
    [XmlRoot("Door", Namespace = "")]
    public class Door
    {
    }

    /// <summary>
    /// The outputs of a door, as GetOutputsPerDoor returns them; no caller reads its fields.
    /// </summary>
    [Serializable]
    public class DoorOutputs
    {
    }

    /// <summary>
    /// What relates to a card, as GetCardRelatedInfo returns it; no caller reads its fields.
    /// </summary>
    [Serializable]
    public class CardRelatedInfo
    {
    }
}
