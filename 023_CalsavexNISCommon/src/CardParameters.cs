using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// A card owner's card parameters
    /// </summary>
    [Serializable]
    public class CardParameters : IComparable
    {
        /// <summary>
        /// Card number
        /// </summary>
        public string CardNumber { get; set; }

        /// <summary>
        /// Employee name
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Start date for the employee card
        /// </summary>
        public string StartDate { get; set; }

        /// <summary>
        /// If the validity of the employee card expires at a certain date
        /// </summary>
        public string UsingEndDate { get; set; }

        /// <summary>
        /// If UsingEndDate is enable, the end date of the employee card
        /// </summary>
        public string EndDate { get; set; }

        public string DeleteOnExpired { get; set; }

        /// <summary>
        /// State of the current card
        /// </summary>
        public string CardState { get; set; }

        /// <summary>
        /// If trace is enabled
        /// </summary>
        public string Trace { get; set; }

        /// <summary>
        /// If she pad code is enabled
        /// </summary>
        public string WaitForKeypad { get; set; }

        /// <summary>
        /// Keypad code of the card
        /// </summary>
        public string KeypadCode { get; set; }

        /// <summary>
        /// Card access group of the card
        /// </summary>
        public string CardAccessGroup { get; set; }

        /// <summary>
        /// Card type of the card (crypted or not, card and pin or picture/pin etc)
        /// </summary>
        public string CardType { get; set; }

        /// <summary>
        /// Extended delay - delay to have access when a player uses this card
        /// </summary>
        public string ExtendedDelay { get; set; }

        /// <summary>
        /// Error Code returned by device event handler if any
        /// </summary>
        public int ErrorCode { get; set; }

        /// <summary>
        /// Id of the card owner
        /// </summary>
        public long PersonId { get; set; }

        /// <summary>
        /// Id of the device
        /// </summary>
        public long DeviceId { get; set; }

        /// <summary>
        /// If the card has to be send to Kantech.
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Department of the employee
        /// </summary>
        public string Department { get; set; }

        /// <summary>
        /// Card defined as first card on Poseidon Controller
        /// </summary>
        public bool FirstCard { get; set; }

        /// <summary>
        /// Authorizes time stamping: Yes means the reader accepts the card to record a start and end of a period of work within a working day. Note: Does not apply to visitors.
        /// </summary>
        public bool PermitDismissSecurity { get; set; }

        /// <summary>
        /// Id of the employee
        /// </summary>
        public string EmployeeId { get; set; }

        /// <summary>
        /// Id of the card access group
        /// </summary>
        public int CardAccessGroupId { get; set; }

        /// <summary>
        /// User date of birth
        /// </summary>
        public string DateOfBirth { get; set; }

        /// <summary>
        /// User gender
        /// </summary>
        public byte Gender { get; set; }

        private List<string> cardInformation;

        /// <summary>
        /// Information concerning an additional card
        /// </summary>
        public List<string> CardInformation
        {
            get
            {
                if (cardInformation == null)
                {
                    cardInformation = new List<string>();
                    for (int i = 0; i < 10; i++)
                        cardInformation.Add("");
                }

                return cardInformation;
            }
            set
            {
                cardInformation = value;
            }
        }

        /// <summary>
        /// Additional card numbers
        /// </summary>
        public List<string> CardNumber2 { get; set; }

        /// <summary>
        /// Wether or not each card uses an end date
        /// </summary>
        public List<string> UsingEndDate2 { get; set; }

        /// <summary>
        /// Wether or not each card is traced
        /// </summary>
        public List<string> Trace2 { get; set; }

        /// <summary>
        /// End dates for each cards 
        /// </summary>
        public List<string> EndDate2 { get; set; }

        /// <summary>
        /// If every cards are active or blocked
        /// </summary>
        public List<string> CardState2 { get; set; }
       
       
        /// <summary>
        /// The id of the card
        /// </summary>
        public long CardId { get; set; }
        
        /// <summary>
        /// The version number of the picture in the DB
        /// </summary>
        public string PictureVersion { get; set; }

        #region Constructors

        public CardParameters()
        {

        }

        /// <summary>
        /// Constructor of class CardParameters
        /// </summary>
        /// <param name="cardNumber">Card number</param>
        /// <param name="userName">Employee name</param>
        /// <param name="startDate">Start date of the employee card</param>
        /// <param name="usingEndDate">If the validity of the employee card has an end date</param>
        /// <param name="endDate">End date of the employee card</param>
        /// <param name="cardState">Card state</param>
        /// <param name="keypadCode">Keypad code</param>
        /// <param name="cardType">Card type</param>
        /// <param name="personId">Person id</param>
        public CardParameters(string cardNumber, string userName, string startDate, string usingEndDate, string endDate,
         string cardState, string waitForKeypad, string keypadCode, string cardAccessGroup, string cardType, 
         long personId, string code, string department, bool firstCard, bool permitDismissSecurity, 
         string employeeId, long kadeId, int cardAccessGroupId, string dateOfBirth, byte gender)
	    {
            this.CardNumber = cardNumber;
            this.UserName = userName;
            this.StartDate = startDate;
            this.UsingEndDate = usingEndDate;
            this.EndDate = endDate;
            this.CardState = cardState;
            this.WaitForKeypad = waitForKeypad;
            this.KeypadCode = keypadCode;
            this.CardAccessGroupId = cardAccessGroupId;
            this.CardType = cardType;
            this.PersonId = personId;
            this.Code = code;
            this.Department = department;
            this.FirstCard = firstCard;
            this.PermitDismissSecurity = permitDismissSecurity;
            this.EmployeeId = employeeId;
            this.DeviceId = kadeId;
            this.CardAccessGroupId = cardAccessGroupId;
            this.DateOfBirth = dateOfBirth;
            this.Gender = gender;
	    }

        /// <summary>
        /// Constructor of class CardParameters
        /// </summary>
        /// <param name="userName">Employee name</param>
        /// <param name="startDate">Start date of the employee card</param>
        /// <param name="endDate">End date of the employee card</param>
        /// <param name="cardAccessGroup">Card access group</param>
        /// <param name="cardNumber">Card number</param>
        public CardParameters(string cardNumber, string userName, string startDate, string usingEndDate, string endDate, 
        string deleteOnExpired, string cardState, string trace, string waitForKeypad, string keypadCode, 
        string cardAccessGroup, string cardType, long personId, long kantechId, List<string> cardInfo)
        {
            CardNumber = cardNumber;
            UserName = userName;
            StartDate = startDate;
            UsingEndDate = usingEndDate;
            EndDate = endDate;
            DeleteOnExpired = deleteOnExpired;
            CardState = cardState;
            Trace = trace;
            WaitForKeypad = waitForKeypad;
            KeypadCode = keypadCode;
            CardAccessGroup = cardAccessGroup;
            CardType = cardType;
            PersonId = personId;
            DeviceId = kantechId;
            // This replaces the 10-slot default with an empty list plus cardInfo, so the count
            // depends on cardInfo.
            CardInformation = new List<string>();
            if (cardInfo != null && cardInfo.Count > 0)
                CardInformation.AddRange(cardInfo);
        }

        #endregion

        /// <summary>
        /// Compare two "CardParameters"
        /// </summary>
        /// <param name="obj">Class to compare with the current class</param>
        public virtual int CompareTo(object obj)
        {
            if (obj is CardParameters)
            {
                CardParameters p = obj as CardParameters;

                // diffInfo tracks the CardInformation lists; diff tracks the first four
                // additional-card slots.
                bool diffInfo = false;
                bool diff = false;

                if (CardInformation.Count != p.CardInformation.Count)
                {
                    diffInfo = true;
                }
                else
                {
                    for (int i = 0; i < this.CardInformation.Count(); i++)
                    {
                        if (this.CardInformation[i] != p.CardInformation[i])
                        {
                            diffInfo = true;
                        }
                    }
                }

                // Normalizes the dates on both objects in place before comparing, so comparing
                // also changes EndDate, StartDate and EndDate2 on both.
                p.EndDate = ConvertDate(p.EndDate);
                this.EndDate = ConvertDate(this.EndDate);

                p.StartDate = ConvertDate(p.StartDate);
                this.StartDate = ConvertDate(this.StartDate);

                // Only the first four slots are compared; every *2 list on both objects must be
                // non-null with at least four entries, or indexing throws.
                for (int i = 0; i < 4; i++)
                {
                    p.EndDate2[i] = ConvertDate(p.EndDate2[i]);
                    this.EndDate2[i] = ConvertDate(this.EndDate2[i]);

                    if ((this.CardNumber2[i] != p.CardNumber2[i]) || (this.Trace2[i] != p.Trace2[i]) || (this.UsingEndDate2[i] != p.UsingEndDate2[i])
                        || (this.EndDate2[i] != p.EndDate2[i]) || (this.CardState2[i] != p.CardState2[i]))
                    {
                        diff = true;
                    }
                }

                if ((this.CardNumber != p.CardNumber) || (this.UserName != p.UserName) || (this.StartDate != p.StartDate) ||
                         (this.UsingEndDate != p.UsingEndDate) || (this.EndDate != p.EndDate) || (this.DeleteOnExpired != p.DeleteOnExpired) ||
                         (this.CardState != p.CardState) || (this.Trace != p.Trace) || (this.WaitForKeypad != p.WaitForKeypad) ||
                         (this.KeypadCode != p.KeypadCode) || (this.CardType != p.CardType) || (this.ExtendedDelay != p.ExtendedDelay) ||
                         diffInfo || diff)
                {
                    // Returns only 0 (equal) or -1, so this is an equality check, not an ordering.
                    return -1;
                }
                return 0;
            }
            return -1;
        }

        /// <summary>
        /// Convert a date for the compare
        /// </summary>
        /// <param name="date">Date to convert</param>
        /// <returns></returns>
        private string ConvertDate(string date)
        {
            // Accepts either backslash or dash separators; for example, "2024\03\05" and
            // "2024-03-05" both become "2024\03\05". DateTime.MinValue becomes empty, and text
            // that cannot be parsed is returned unchanged.
            if (DateTime.TryParse(date?.Replace("\\", "-"), out DateTime result))
            {
                if (result == DateTime.MinValue)
                    date = "";
                else
                    date = result.ToString("yyyy-MM-dd").Replace("-", "\\");
            }

            return date;
        }

        /// <summary>
        /// Compare two "CardParameters" by the elements needed in a Kade card
        /// </summary>
        /// <param name="obj">Class to compare with the current class</param>
        public int CompareKaDe(object obj)
        {
            if (obj is CardParameters)
            {
                CardParameters p = obj as CardParameters;

                // Compares only the fields written to a KaDe card, without normalizing dates, so
                // dates must already be in the same text form.
                if ((this.CardNumber == p.CardNumber) && (this.UserName == p.UserName) && (this.UsingEndDate == p.UsingEndDate) && 
                    (this.EndDate == p.EndDate) && (this.CardState == p.CardState) && (this.CardAccessGroupId == p.CardAccessGroupId) && 
                    (this.WaitForKeypad == p.WaitForKeypad) && (this.KeypadCode == p.KeypadCode) && (this.Code == p.Code) && 
                    (this.Department == p.Department) && (this.FirstCard == p.FirstCard) && (this.PermitDismissSecurity == p.PermitDismissSecurity) && 
                    (this.DateOfBirth == p.DateOfBirth) && (this.Gender == p.Gender))
                {
                    return 0;
                }
                return -1;
            }
            return -1;
        }

        /// <summary>
        /// Method to do a deed copy of the object
        /// </summary>
        /// <param name="other">Object to copy</param>
        /// <returns>Copied object</returns>
        public static CardParameters DeepCopy(CardParameters other)
        {
            using (var ms = new MemoryStream())
            {
                // Serializes with the runtime type, so subclasses such as
                // KantechRestCardParameters come back as their own type.
                DataContractSerializer serializer = new DataContractSerializer(other.GetType());
                serializer.WriteObject(ms, other);
                ms.Position = 0;

                return (CardParameters)serializer.ReadObject(ms);
            }
        }
    }
}
