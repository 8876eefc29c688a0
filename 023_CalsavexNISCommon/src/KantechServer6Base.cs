/*
 * Converts access-card settings between a readable form ("YES"/"NO" flags and state names such as
 * "VALID") and the numeric form ("1"/"0" and "0"–"4") sent to and read from SmartLink. AddCard and
 * ModifyCard encode the parameters with ChangeCardParameters, which also encodes the extra card
 * slots, and then pass them to SmartLink. SetCardParameters goes the other way: it parses a
 * key=value state string into readable values and hands the extra slots to
 * SetAdditionalCardParameters. Both directions use the same state codes, apart from "PENDING",
 * which is encoded but never decoded.
 */
namespace Calsavex.NIS.Common
{
    using System;
    using System.Collections.Generic;
    using System.Windows;


    using Calsavex;

    using Logs;
    using Logs.Enum;
    using Utilities;
    using System.Xaml;

    [Serializable]
    public class KantechServer6Base : Calsavex.NIS.Common.KantechServer
    {
        public KantechServer6Base() { }

        public KantechServer6Base(String name, Int32 tag, String ip, String login, String pass) : base(name, tag, ip, login, pass) { }

        #region OVERRIDES
        /// <summary>
        /// Returns SmartLink's result code unchanged; only 0 triggers the person lookup and the
        /// "Card added" log entry. The lookup runs after encoding, so it uses the card number as it
        /// stands after ChangeCardParameters.
        /// </summary>
        public override Int32 AddCard(CardParameters cardParams, String path)
        {// <== CARD ==>
            this.ChangeCardParameters(ref cardParams);
            int res = SmartLink.AddCard(cardParams, path);
            if (res == 0)
            {
                Person person = SingletonBase<Persons, ManagerLoader<Persons>>.Instance.GetPersonByCard(this.Id, cardParams.CardNumber);
                this.AddCardLog(person, LogType.ADD_ACCESS_CARD, Translation.dictionary.Instance["Card added"], cardParams.CardNumber);
            }

            return res;
        }

        public override Int32 ModifyCard(CardParameters cardParams, String path)
        {// <== CARD ==>
            // Same encoding as AddCard, but no log entry is written whatever the result.
            this.ChangeCardParameters(ref cardParams);
            return SmartLink.ModifyCard(cardParams, path);
        }

        public override void SetCardParameters(String sState, ref CardParameters cardParams)
        {// <== CARD ==>
            // Each flag is found by a case-insensitive substring search anywhere in sState, so
            // "deleteonexpired=1" also gives "YES"; a missing key gives "NO".
            cardParams.DeleteOnExpired = (sState.ToUpper().IndexOf("DeleteOnExpired=1".ToUpper()) > -1) ? "YES" : "NO";
            cardParams.UsingEndDate = (sState.ToUpper().IndexOf("UsingEndDate=1".ToUpper()) > -1) ? "YES" : "NO";
            cardParams.WaitForKeypad = (sState.ToUpper().IndexOf("WaitForKeypad=1".ToUpper()) > -1) ? "YES" : "NO";
            cardParams.ExtendedDelay = (sState.ToUpper().IndexOf("ExtendedDelay=1".ToUpper()) > -1) ? "YES" : "NO";
            Console.WriteLine("CARD PARAMETERS " + sState);
            cardParams.CardAccessGroup = this.ReadString(sState, "CardAccessGroup=");
            cardParams.CardNumber = this.ReadString(sState, "CardNumber=");
            String sCardState = this.ReadString(sState, "CardState=");
            // Decodes the numeric state; an absent or unknown code, such as "7", becomes an empty
            // string rather than an error.
            switch (sCardState)
            {
                case "0":
                    cardParams.CardState = "VALID";
                    break;
                case "1":
                    cardParams.CardState = "INVALID";
                    break;
                case "2":
                    cardParams.CardState = "STOLEN\\LOST";
                    break;
                case "3":
                    cardParams.CardState = "SUSPEND";
                    break;
                case "4":
                    cardParams.CardState = "EXPIRED";
                    break;
                default:
                    cardParams.CardState = "";
                    break;
            }

            cardParams.CardType = this.ReadString(sState, "CardType=");
            // The key starts with the U+001C separator character, so it cannot match the
            // "EndDate=" text inside "UsingEndDate=".
            cardParams.EndDate = this.ReadString(sState, "\u001CEndDate=");
            cardParams.KeypadCode = this.ReadString(sState, "NIP=");
            cardParams.StartDate = this.ReadString(sState, "StartDate=");
            cardParams.UserName = this.ReadString(sState, "UserName=");
            cardParams.CardInformation = new List<String>();
            // Always builds exactly ten entries, read from CardInfo1= through CardInfo10=,
            // replacing any existing list.
            for (int k = 0; k < 10; k++)
                cardParams.CardInformation.Add(this.ReadString(sState, "CardInfo" + (k + 1).ToString() + "="));
            cardParams.Trace = (sState.ToUpper().IndexOf("Trace=1".ToUpper()) > -1) ? "YES" : "NO";

            this.SetAdditionalCardParameters(sState, ref cardParams, "1");
        }

        /// <summary>
        /// Slot numbers start at 2: i = 2 reads "CardState2=" into CardState2[0], and i = 5 writes
        /// CardState2[3]. The caller must size CardState2 to at least i - 1 entries. Codes are
        /// decoded as in SetCardParameters.
        /// </summary>
        protected override void SetAdditionalCardsState(String sState, ref CardParameters cardParams, Int32 i)
        {// <== CARD ==>
            String sCardState = this.ReadString(sState, "CardState" + i.ToString() + "=");
            switch (sCardState)
            {
                case "0":
                    cardParams.CardState2[(i - 2)] = "VALID";
                    break;
                case "1":
                    cardParams.CardState2[(i - 2)] = "INVALID";
                    break;
                case "2":
                    cardParams.CardState2[(i - 2)] = "STOLEN\\LOST";
                    break;
                case "3":
                    cardParams.CardState2[(i - 2)] = "SUSPEND";
                    break;
                case "4":
                    cardParams.CardState2[(i - 2)] = "EXPIRED";
                    break;
                default:
                    cardParams.CardState2[(i - 2)] = String.Empty;
                    break;
            }
        }

        /// <summary>
        /// Rewrites the fields in place and is not idempotent: a flag that is already "1" is not
        /// "YES", so it becomes "0". Any flag value other than "YES", including null, encodes as
        /// "0".
        /// </summary>
        protected virtual void ChangeCardParameters(ref CardParameters cardParams)
        {// <== CARD ==>
            cardParams.DeleteOnExpired = (cardParams.DeleteOnExpired == "YES") ? "1" : "0";
            cardParams.UsingEndDate = (cardParams.UsingEndDate == "YES") ? "1" : "0";
            cardParams.WaitForKeypad = (cardParams.WaitForKeypad == "YES") ? "1" : "0";
            cardParams.ExtendedDelay = (cardParams.ExtendedDelay == "YES") ? "1" : "0";
            cardParams.Trace = (cardParams.Trace == "YES") ? "1" : "0";
            // There is no default case, so an unknown state name, or an already numeric "2", is
            // left as it is. "PENDING" and "SUSPEND" both encode to "3", which decodes back only
            // as "SUSPEND".
            switch (cardParams.CardState)
            {
                case "VALID":
                    cardParams.CardState = "0";
                    break;
                case "INVALID":
                    cardParams.CardState = "1";
                    break;
                case "STOLEN\\LOST":
                    cardParams.CardState = "2";
                    break;
                case "PENDING":
                case "SUSPEND":
                    cardParams.CardState = "3";
                    break;
                case "EXPIRED":
                    cardParams.CardState = "4";
                    break;
            }

            this.ChangeAdditionalCardParameters(ref cardParams);
        }

        protected virtual void ChangeAdditionalCardParameters(ref CardParameters cardParams)
        {// <== CARD ==>
            // Returns without changes when there is no CardNumber2 array. Otherwise it assumes at
            // least four entries in CardNumber2, UsingEndDate2, Trace2 and CardState2.
            if (cardParams != null && cardParams.CardNumber2 != null)
            {
                for (int i = 0; i < 4; i++)
                {
                    // An empty card number marks an unused slot, so that slot's flags and state
                    // are left in their readable form.
                    if (cardParams.CardNumber2[i] != "")
                    {
                        cardParams.UsingEndDate2[i] = (cardParams.UsingEndDate2[i] == "YES") ? "1" : "0";
                        cardParams.Trace2[i] = (cardParams.Trace2[i] == "YES") ? "1" : "0";
                        switch (cardParams.CardState2[i])
                        {
                            case "VALID":
                                cardParams.CardState2[i] = "0";
                                break;
                            case "INVALID":
                                cardParams.CardState2[i] = "1";
                                break;
                            case "STOLEN\\LOST":
                                cardParams.CardState2[i] = "2";
                                break;
                            case "PENDING":
                            case "SUSPEND":
                                cardParams.CardState2[i] = "3";
                                break;
                            case "EXPIRED":
                                cardParams.CardState2[i] = "4";
                                break;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
