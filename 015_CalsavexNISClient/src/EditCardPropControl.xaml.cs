/*
 * Lets the user create, edit and delete the cards of one device. The control lists that device's
 * cards in a grid, loads the chosen card into a form and writes the form back through the message
 * sender. LoadCards fetches card types and access groups and starts reading the cards;
 * ReadCardsFromServer then fills the grid on the UI thread and reselects a card.
 * dataGridCards_SelectionChanged first offers to save unsaved edits, then loads the newly chosen
 * card through ReadCard and SetCardParams. Saving runs GetCardParams to copy and check the form,
 * sends any pending photo and then adds or modifies depending on isModifyingCard. The card number
 * box is an overwrite-style field whose key filtering follows the current card and PIN format, and
 * a number read at a configured reader can fill the form while no card is being modified.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Threading;
using System.IO;
using DorsaTor.CachedBitmapImages;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Utilities;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for EditCardPropControl.xaml
    /// </summary>
    public partial class EditCardPropControl: UserControl
    {
        /// <summary>
        /// The card currently loaded in the form, or being built for a new card. It is null after
        /// HandleError, after the add button and before the first read; SaveCardIfChanged treats
        /// null as nothing to save.
        /// </summary>
        private CardParameters cardParams = new CardParameters();
        /// <summary>
        /// A scratch copy of cardParams that SaveCardIfChanged fills from the form, so it can be
        /// compared with the loaded values without changing them.
        /// </summary>
        private CardParameters newCardParams = new CardParameters();
        /// <summary>
        /// The device whose cards are shown; its Id is stamped on saved cards and passed to every
        /// load, read and delete call.
        /// </summary>
        private KantechServer currentKantech;
        /// <summary>
        /// The active card number and PIN format. StrCardNumberFormat and StrPINFormat are the
        /// display patterns used to blank the fields and to check PIN length.
        /// </summary>
        private MyCardNumberPINFormat myCardFormat;
        /// <summary>
        /// The grid's item source, rebuilt by ReadCardsFromServer. The search boxes and
        /// SelectActualCard look cards up in it.
        /// </summary>
        private List<MyCard> myCards = new List<MyCard>();
        /// <summary>
        /// Readers loaded from Readers.xml. CardNumberChanged accepts a reported card number only
        /// when its reader id is in this list.
        /// </summary>
        private List<Door> readers = new List<Door>();
        /// <summary>
        /// The card's ten free-text information lines. SetCardInfo always produces exactly ten
        /// entries, and the information dialog edits the list in place.
        /// </summary>
        private List<string> cardInfo;
        /// <summary>
        /// The last card state the state combo accepted, so cBCardState_SelectionChanged can put
        /// back a choice the dates do not allow.
        /// </summary>
        private string oldSelection;

        /// <summary>
        /// The flag strings written into and compared against the YES/NO fields of CardParameters.
        /// </summary>
        const string YES = "YES";
        const string NO = "NO";

        /// <summary>
        /// Card types and access groups as returned by the server, mapping each code (sNb) to the
        /// Name shown in the combos. Both are null until LoadCards succeeds.
        /// </summary>
        private List<CardSettings> cardTypes;
        private List<CardSettings> cardAccessGroups;

        /// <summary>
        /// True while the form shows an existing card. It selects ModifyCard rather than AddCard on
        /// save, and it stops reader events from overwriting the form.
        /// </summary>
        private bool isModifyingCard = false;
        /// <summary>
        /// The path of the photo to upload on the next save. This is either the converted Photo.jpg
        /// picked by the user or the cached Panels file of the loaded person; a non-empty value is
        /// what makes SendPhoto act.
        /// </summary>
        private string filename = "";
        /// <summary>
        /// Set when the user picks a new photo, so that SaveCardIfChanged prompts even when no card
        /// field changed.
        /// </summary>
        private bool newPhotoLoaded = false;
        /// <summary>
        /// A single brush slot shared by every focus handler below. Each LostFocus restores
        /// whatever the most recent GotFocus saved.
        /// </summary>
        private Brush oldBorderBrush;
        /// <summary>
        /// The grid row captured by ReadCard. SaveCardIfChanged uses its CardNb to decide which
        /// card slot of cardParams the form edits.
        /// </summary>
        private MyCard mycard;

        /// <summary>
        /// Builds the form for one device. It blanks the end date and PIN, loads the card format
        /// (falling back to a default), subscribes to reader events and loads the configured
        /// readers list. Cards are not loaded here; that happens when the grid loads.
        /// </summary>
        public EditCardPropControl(KantechServer activeDevice)
        {
            InitializeComponent();
            currentKantech = activeDevice;
            SetTexts();

            // The start date defaults to today, so the initial state check in the date handlers
            // treats the new card as already active.
            timeControlFrom.Value = DateTime.Now.Date;


            // These run before the format is read so that SetCardFormatControls sees the keypad
            // box unchecked and leaves the PIN empty.
            DisableEndDate();
            DisableKeypadCode();
            // The server may return no format. In that case a decimal default with a 5-character
            // PIN pattern and a 10-character number pattern is used, so later length checks always
            // have a pattern.
            myCardFormat = MessagesSender.Instance.GetCardFormat();
            if (myCardFormat == null)
            {
                myCardFormat = new MyCardNumberPINFormat("00000", "0000000000", CardsPINFormats.DecDec, GlobalCardsFormats.NotGlobal);
            }

            // The constructor subscribes once, and the Loaded handler removes before adding. A
            // constructed-then-loaded control therefore ends up with exactly one handler, and each
            // reload also keeps it at one.
            Visualization.Instance.CardNumberChanged += new EventHandler(CardNumberChanged);
            // The singleton would keep a replaced control alive and filling its form, so the
            // handler is held only while the control is loaded.
            Loaded += (s, e) => { Visualization.Instance.CardNumberChanged -= CardNumberChanged; Visualization.Instance.CardNumberChanged += CardNumberChanged; };
            Unloaded += (s, e) => Visualization.Instance.CardNumberChanged -= CardNumberChanged;

            // Puts the card number pattern into the number box so the key filter has a full-length
            // text to overwrite.
            SetCardFormatControls(myCardFormat);

            // Photo loading is turned off for these three device subclasses and allowed for every
            // other device.
            if (activeDevice is KantechServer6 || 
                activeDevice is KantechServer6153 ||
                activeDevice is KantechServer6163)
            {
                buttonImage.IsEnabled = false;
            }
            else
            {
                buttonImage.IsEnabled = true;
            }
            // Both combos start with no selection; their items only arrive with LoadCards.
            cBCardType.SelectedIndex = -1;
            cBAccessGroup.SelectedIndex = -1;
            SetCardStateValue("VALID");


            // Loader.Load may return null when there is no readable file, so an empty list
            // replaces it to keep the foreach in CardNumberChanged valid.
            readers = Loader.Load<List<Door>>(Loader.ConfigurationDirectory + "Readers.xml");
            if (readers == null)
            {
                readers = new List<Door>();
            }
        }

        /// <summary>
        /// Applies translated captions to every labelled control and grid column, then refills the
        /// three combos. The state combo gets translated state names; the type and group combos are
        /// only cleared.
        /// </summary>
        private void SetTexts()
        {
            nTextBox_CardNumber.Title = Translation.dictionary.Instance["Card number"];
            cBCardType.Title = Translation.dictionary.Instance["Card type"];
            nTextBox_UserName.Title = Translation.dictionary.Instance["User name."];
            cBAccessGroup.Title = Translation.dictionary.Instance["Access group"];
            labelFrom.Content = Translation.dictionary.Instance["Start date"];
            chkBoxUseEndDate.Content = Translation.dictionary.Instance["Use end date"];
            labelTo.Content = Translation.dictionary.Instance["End date"];
            chkBoxDeleteWhenExpired.Content = Translation.dictionary.Instance["Delete when expired"];
            cBCardState.Title = Translation.dictionary.Instance["Card state"];
            chkBoxExtendedDelay.Content = Translation.dictionary.Instance["Extended door access delay"];
            chkBoxCardTraced.Content = Translation.dictionary.Instance["Card traced"];
            chkBoxWaitForKeypad.Content = Translation.dictionary.Instance["Wait for keypad"];
            nTextBox_PIN.Title = Translation.dictionary.Instance["PIN"];
            dataGridCards.Columns[0].Header = Translation.dictionary.Instance["User name"];
            dataGridCards.Columns[1].Header = Translation.dictionary.Instance["Card number"];
            buttonRefreshCards.Content = Translation.dictionary.Instance["Refresh"];
            buttonSave.Content = Translation.dictionary.Instance["Create"];
            buttonFormat.Content = Translation.dictionary.Instance["Card format"];
            txtBlockPhoto.Text = Translation.dictionary.Instance["Load photo"];
            buttonReaders.Content = Translation.dictionary.Instance["Readers"];
            buttonCardInformation.Content = Translation.dictionary.Instance["Information"];
            refreshBtnAlert.Text = Translation.dictionary.Instance["Press refresh button, to have actual data"];

            // The state combo holds translated strings, which is why GetCardState and
            // SetCardStateValue translate in both directions.
            FillComboCardStatus();
            FillComboCardType();
            FillComboAccessLevel();
        }

        /// <summary>
        /// Fills all five states in a fixed order. RemoveCardsStateForAddidionalCard replaces this
        /// with a two-item list, and AddCardStateToComboBox calls this again to restore the full
        /// list.
        /// </summary>
        private void FillComboCardStatus()
        {
            cBCardState.Items.Clear();
            cBCardState.Items.Add(Translation.dictionary.Instance["VALID"]);
            cBCardState.Items.Add(Translation.dictionary.Instance["INVALID"]);
            cBCardState.Items.Add(Translation.dictionary.Instance["STOLEN\\LOST"]);
            cBCardState.Items.Add(Translation.dictionary.Instance["PENDING"]);
            cBCardState.Items.Add(Translation.dictionary.Instance["EXPIRED"]);
        }

        /// <summary>
        /// Only clears the combo; LoadCards later supplies the real items through ItemsSource.
        /// </summary>
        private void FillComboCardType()
        {
            cBCardType.Items.Clear();
        }

        private void FillComboAccessLevel()
        {
            cBAccessGroup.Items.Clear();
        }

        private void CBCardType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void CBAccessGroup_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Rejects state choices that conflict with the dates, restoring oldSelection. PENDING is
        /// refused when the start date is today or earlier. EXPIRED is refused unless an end date
        /// is set and lies before today.
        /// </summary>
        private void cBCardState_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string strComboStatus = (string)cBCardState.SelectedValue;

            // Example: with the start date set to today and PENDING picked, the check is true and
            // the previous state comes back.
            if ((timeControlFrom.Value.Date <= DateTime.Now.Date) && (strComboStatus == Translation.dictionary.Instance["PENDING"]))
            {
                cBCardState.SelectedValue = oldSelection;
            }

            // A default date means no end date; DisableEndDate sets it that way. Only a real, past
            // end date allows EXPIRED, so this branch deliberately does nothing.
            if ((timeControlTo.Value.Date != default(DateTime)) && (timeControlTo.Value.Date < DateTime.Now.Date))
            {    
            }
            else
            {
                if(strComboStatus == Translation.dictionary.Instance["EXPIRED"])
                {
                    cBCardState.SelectedValue = oldSelection;
                }                
            }
            // Records whatever the combo holds after any revert, so the next rejection returns to
            // this value.
            oldSelection = (string)cBCardState.SelectedValue;
        }

        /// <summary>
        /// Copies the form into cardParams, uploads any pending photo and then modifies or adds the
        /// card on the active device. On success the grid is reloaded; otherwise the error code is
        /// shown. Any exception is logged rather than shown.
        /// </summary>
        private void buttonSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A server in read-only mode accepts no changes, so nothing is read from the form.
                if (ClientMethods.CheckServerReadOnlyMode())
                {
                    ClientMethods.ShowMessageWindow(Translation.Texts.ReadOnlyMode);
                    return;
                }

                // The current number box value selects which card slot is written. ReadCard
                // disables that box when modifying, so it still holds the loaded card's number.
                if (GetCardParams(ref cardParams, nTextBox_CardNumber.Value))
                {
                    cardParams.DeviceId = currentKantech.Id;
                    // The photo is sent before the card itself and whatever the card call returns.
                    SendPhoto();

                    int result;
                    if (isModifyingCard)
                    {
                        result = MessagesSender.Instance.ModifyCard(cardParams);
                        if (result == 0)
                        {
                            // After a successful modify with a photo path set, the cached Panels
                            // copy is deleted so that the next ReadCard has to fetch the new photo
                            // from the server.
                            if (filename != "")
                            {
                                string localName = AppDomain.CurrentDomain.BaseDirectory + "Panels\\" + cardParams.PersonId.ToString() + ".jpg";
                                if (File.Exists(localName))
                                {
                                    File.Delete(localName);
                                }
                            }
                            if(currentKantech != null)
                            {
                                LoadCards(currentKantech.Id);
                            }
                        }
                        else
                        {
                            HandleError(result, false);
                        }
                    }
                    else
                    {
                        result = MessagesSender.Instance.AddCard(cardParams);
                        if (result == 0)
                        {
                            if (currentKantech != null)
                            {
                                LoadCards(currentKantech.Id);
                            }
                        }
                        else
                        {
                            HandleError(result, false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("buttonSave_Click (Kantech card):", ex);
            }
        }
        /// <summary>
        /// Shows a translated message for a non-zero result code from the server calls; unknown
        /// codes are shown as "Error" followed by the number. cardParams is cleared first, so a
        /// later selection change finds nothing to save. cardDeleted chooses the delete or modify
        /// wording for code 38.
        /// </summary>
        private void HandleError(int result, bool cardDeleted)
        {
            cardParams = null;
            switch(result)
            {
                case -1:
                    MessageWindow.Show(Translation.dictionary.Instance["Error in communication with server."], MessageBoxButton.OK, MessageBoxImage.None);
                    return;
                case 1:
                    MessageWindow.Show(Translation.dictionary.Instance["There is no connection with Smartlink."], MessageBoxButton.OK, MessageBoxImage.None);
                    return;            
                case 37:
                    MessageWindow.Show(Translation.dictionary.Instance["Can't add card. This card already exists."], MessageBoxButton.OK, MessageBoxImage.None);
                    return;
                case 38:
                    if (cardDeleted)
                    {
                        MessageWindow.Show(Translation.dictionary.Instance["Can't delete card. There is no such card."], MessageBoxButton.OK, MessageBoxImage.None);
                    }
                    else
                    {
                        MessageWindow.Show(Translation.dictionary.Instance["Can't modify card. There is no such card."], MessageBoxButton.OK, MessageBoxImage.None);
                    }
                    return;
                case 66:
                    MessageWindow.Show(Translation.dictionary.Instance["Unknown format of the card number."], MessageBoxButton.OK, MessageBoxImage.None);
                    return;             
                default:
                    MessageWindow.Show(Translation.dictionary.Instance["Error"] + " " + result.ToString(), MessageBoxButton.OK, MessageBoxImage.None);
                    return;
            }
        }

        /// <summary>
        /// Uploads the file at filename when it exists and its FileLength is at most 10000000. A
        /// larger file only produces the translated size message, and newPhotoLoaded then stays
        /// set.
        /// </summary>
        private void SendPhoto()
        {
            if (filename != "")
            {
                if (File.Exists(filename))
                {
                    TransferedFile fileForSavePhoto = new TransferedFile();
                    fileForSavePhoto.BufferFromFile(filename);
                    if (fileForSavePhoto.FileLength <= 10000000)
                    {
                        MessagesSender.Instance.SavePhoto(fileForSavePhoto);
                        // The upload counts as done, so the next comparison no longer forces a
                        // save prompt.
                        newPhotoLoaded = false;
                    }
                    else
                    {
                        string msg = Translation.dictionary.Instance["File is too large. File size must be less than 10 MB."];
                        MessageWindow.Show(msg, MessageBoxButton.OK, MessageBoxImage.None);
                    }
                }
            }
        }

        /// <summary>
        /// Turns the translated combo text back into the state keyword stored on the card. Text
        /// matching none of the five states gives an empty string.
        /// </summary>
        private string GetCardState(string cardState)
        {
            if (cardState == Translation.dictionary.Instance["VALID"])
            {
                return "VALID";
            }
            else if (cardState == Translation.dictionary.Instance["INVALID"])
            {
                return "INVALID";
            }
            else if (cardState == Translation.dictionary.Instance["STOLEN\\LOST"])
            {
                return "STOLEN\\LOST";
            }
            else if (cardState == Translation.dictionary.Instance["PENDING"])
            {
                return "PENDING";
            }
            else if (cardState == Translation.dictionary.Instance["EXPIRED"])
            {
                return "EXPIRED";
            }
            return "";
        }

        /// <summary>
        /// Copies the form into cardParams, creating it when null, and returns false on a failed
        /// check or any exception. cardNb picks which card the per-card fields go to: the primary
        /// card, or one of four additional CardNumber2 slots. Person-wide fields are written either
        /// way. The checks run after many fields are written, so a false result leaves the object
        /// partly updated.
        /// </summary>
        private bool GetCardParams(ref CardParameters cardParams, string cardNb)
        {
            // Dates are stored as yyyy\MM\dd: formatted with dashes, then each dash is replaced by
            // a backslash. The reading code reverses this before parsing.
            string sdateFormat = "yyyy-MM-dd";
            try
            {
                if (cardParams == null)
                {
                    cardParams = new CardParameters();
                }
                cardParams.DeleteOnExpired = (chkBoxDeleteWhenExpired.IsChecked.Value) ? YES : NO;
                // A null CardNumber means a new card, so the form's number becomes the primary
                // card. Otherwise the primary card is edited only when cardNb is its number.
                if ((cardParams.CardNumber == cardNb) || (cardParams.CardNumber == null))
                {
                    cardParams.CardNumber = nTextBox_CardNumber.Value;

                    cardParams.Trace = (chkBoxCardTraced.IsChecked.Value) ? YES : NO;
                    cardParams.UsingEndDate = (chkBoxUseEndDate.IsChecked.Value) ? YES : NO;
                    cardParams.EndDate = timeControlTo.Value.ToString(sdateFormat).Replace("-", "\\");
                    cardParams.CardState = GetCardState((string)cBCardState.SelectedValue);
                }
                else if (cardParams.CardNumber2 != null)
                {
                    // Exactly four additional slots are scanned. Each slot whose number equals
                    // cardNb gets the card number, trace, end-date flag, end date and state from
                    // the form.
                    for (int i = 0; i < 4; i++)
                    {
                        if (cardParams.CardNumber2[i] == cardNb)
                        {
                            cardParams.CardNumber2[i] = nTextBox_CardNumber.Value;
                            cardParams.Trace2[i] = (chkBoxCardTraced.IsChecked.Value) ? YES : NO;
                            cardParams.UsingEndDate2[i] = (chkBoxUseEndDate.IsChecked.Value) ? YES : NO;
                            cardParams.EndDate2[i] = timeControlTo.Value.ToString(sdateFormat).Replace("-", "\\");
                            cardParams.CardState2[i] = GetCardState((string)cBCardState.SelectedValue);
                        }
                    }
                }
                // From here on the fields belong to the person, not to one card, so they are
                // written for every slot choice.
                cardParams.WaitForKeypad = (chkBoxWaitForKeypad.IsChecked.Value) ? YES : NO;
                cardParams.ExtendedDelay = (chkBoxExtendedDelay.IsChecked.Value) ? YES : NO;

                // An empty user name stops the save with a message.
                cardParams.UserName = nTextBox_UserName.Value;
                if (cardParams.UserName == "")
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Write user name"], MessageBoxButton.OK, MessageBoxImage.None);
                    return false;
                }

                cardParams.StartDate = timeControlFrom.Value.ToString(sdateFormat).Replace("-", "\\");

                cardParams.KeypadCode = nTextBox_PIN.Password;                
                // With wait-for-keypad on, the PIN must be exactly as long as the format pattern.
                // For the default 5-character pattern, 4 digits are refused.
                if (chkBoxWaitForKeypad.IsChecked.Value) {
                    if (cardParams.KeypadCode.Length != myCardFormat.StrPINFormat.Length)
                    {
                        MessageWindow.Show(Translation.dictionary.Instance["Pin code is too short"], MessageBoxButton.OK, MessageBoxImage.None);
                        return false;
                    }
                }

                // A PIN equal to the pattern itself is refused. The message treats this as the
                // all-zeros PIN, which is also what EnableKeypadCode pre-fills.
                if (cardParams.KeypadCode == myCardFormat.StrPINFormat)
                {
                    MessageWindow.Show(Translation.dictionary.Instance["PIN cannot contain all zeros"], MessageBoxButton.OK, MessageBoxImage.None);
                    return false;
                }

                // For the 5-character pattern, a PIN above 65535 is refused. Int32.Parse throws on
                // non-numeric text, and the catch then logs and returns false.
                if ((myCardFormat.StrPINFormat == "00000") && (cardParams.KeypadCode != "") && (Int32.Parse(cardParams.KeypadCode) > 65535))
                {
                    MessageWindow.Show(Translation.dictionary.Instance["5-digit PIN cannot be greater than 65535"], MessageBoxButton.OK, MessageBoxImage.None);
                    return false;
                }

                // The ten information lines are stored as a fresh copy rather than the list the
                // dialog edits.
                cardParams.CardInformation = SetCardInfo(cardInfo);

                // Combo names are mapped back to type and group codes; see GetCardType and
                // GetCardAccessGroup.
                GetCardType(ref cardParams);
                GetCardAccessGroup();
                return true;
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("GetCardParams: ", ex);
                return false;
            }
        }

        /// <summary>
        /// For an additional card, overrides the primary card's values that SetCardParams just
        /// placed in the form with that slot's number, trace flag, end date and state. The state
        /// combo is also cut down to VALID and INVALID.
        /// </summary>
        private void SetCardParamsAdditional(CardParameters cardParams, string cardNb)
        {
            if (cardParams != null)
            {
                if (cardParams.CardNumber2 != null)
                {
                    DateTime dtTmp;
                    for (int i = 0; i < 4; i++)
                    {
                        // Empty slots never match. A matching slot limits the state choices before
                        // its state is applied, so SetCardStateValue sees the reduced list.
                        if ((cardParams.CardNumber2[i] != "") && (cardParams.CardNumber2[i] == cardNb))
                        {
                            RemoveCardsStateForAddidionalCard();
                            chkBoxCardTraced.IsChecked = (cardParams.Trace2[i] == YES);
                            chkBoxUseEndDate.IsChecked = (cardParams.UsingEndDate2[i] == YES);
                            nTextBox_CardNumber.Value = cardParams.CardNumber2[i];
                            // The slot's end date is parsed only when the slot's end-date flag is
                            // set; unparsable text becomes the default date, which means no end
                            // date.
                            if(cardParams.EndDate != null)
                            {
                                if (chkBoxUseEndDate.IsChecked.Value)
                                {
                                    if (DateTime.TryParse(cardParams.EndDate2[i].Replace("\\", "-"), out dtTmp))
                                    {
                                        timeControlTo.Value = dtTmp;
                                    }
                                    else
                                    {
                                        timeControlTo.Value = default(DateTime);
                                    }
                                }
                            }
                            // With only two items in the combo, a slot state other than VALID or
                            // INVALID finds no item, and SetCardStateValue falls back to INVALID.
                            SetCardStateValue(cardParams.CardState2[i]);
                        }
                    }
                }
            }
        }

        private void RemoveCardsStateForAddidionalCard()
        {
            cBCardState.Items.Clear();
            cBCardState.Items.Add(Translation.dictionary.Instance["VALID"]);
            cBCardState.Items.Add(Translation.dictionary.Instance["INVALID"]);
        }

        /// <summary>
        /// Fills the form from cardParams, or with blank new-card defaults when it is null. It
        /// returns false only when an exception was logged. cardNb is forwarded to
        /// SetCardParamsAdditional so that an additional card's values replace the primary ones.
        /// </summary>
        private bool SetCardParams(CardParameters cardParams, string cardNb)
        {
            DateTime dtTmp;
            try
            {
                if (cardParams != null)
                {
                    // A previous additional card may have left only two states in the combo, so
                    // the full list is restored before the primary state is set.
                    AddCardStateToComboBox();
                    chkBoxDeleteWhenExpired.IsChecked = (cardParams.DeleteOnExpired == YES);
                    chkBoxCardTraced.IsChecked = (cardParams.Trace == YES);
                    chkBoxUseEndDate.IsChecked = (cardParams.UsingEndDate == YES);
                    chkBoxWaitForKeypad.IsChecked = (cardParams.WaitForKeypad == YES);
                    chkBoxExtendedDelay.IsChecked = (cardParams.ExtendedDelay == YES);

                    nTextBox_CardNumber.Value = cardParams.CardNumber;
                    nTextBox_UserName.Value = cardParams.UserName;

                    // Stored dates use backslashes; they are turned back into dashes for
                    // DateTime.TryParse, and an unparsable value becomes the default date.
                    if(cardParams.StartDate != null)
                    {
                        if (DateTime.TryParse(cardParams.StartDate.Replace("\\", "-"), out dtTmp))
                        {
                            timeControlFrom.Value = dtTmp;
                        }
                        else
                        {
                            timeControlFrom.Value = default(DateTime);
                        }
                    }

                    // The end date is only shown when the card uses one; otherwise the box keeps
                    // its disabled default.
                    if(cardParams.EndDate != null)
                    {
                        if (chkBoxUseEndDate.IsChecked.Value)
                        {
                            if (DateTime.TryParse(cardParams.EndDate.Replace("\\", "-"), out dtTmp))
                            {
                                timeControlTo.Value = dtTmp;
                            }
                            else
                            {
                                timeControlTo.Value = default(DateTime);
                            }
                        }
                    }                    
                    // Translates and selects the stored state; SUSPEND is shown as PENDING.
                    SetCardStateValue(cardParams.CardState);

                    // The PIN box length follows the current format pattern before the stored code
                    // is placed in it.
                    nTextBox_PIN.MaxLength = myCardFormat.StrPINFormat.Length;
                    nTextBox_PIN.Password = cardParams.KeypadCode;

                    nTextBox_PIN.Password = cardParams.KeypadCode;                    
                    if ((cardParams.WaitForKeypad == YES) && (cardParams.KeypadCode == ""))
                    {
                        nTextBox_PIN.MaxLength = myCardFormat.StrPINFormat.Length;
                        nTextBox_PIN.Password = cardParams.KeypadCode;
                    }
                    // Type and group codes become combo names; a code with no match clears the
                    // combo.
                    SetCardType(cardParams);
                    SetCardAccessGroup(cardParams);
                    // Shorter information lists are not padded: SetCardInfo reads ten entries and
                    // throws otherwise, which is logged by the catch.
                    cardInfo = SetCardInfo(cardParams.CardInformation);
                    // This must run last because it overwrites number, flags, end date and state
                    // that the lines above have just set.
                    SetCardParamsAdditional(cardParams, cardNb); //must be last                    
                }
                else
                {
                    // A blank new card: all flags off, the number box showing the format pattern,
                    // no user name, start now, state VALID, and no PIN, type or group.
                    chkBoxDeleteWhenExpired.IsChecked = false;
                    chkBoxCardTraced.IsChecked = false;
                    chkBoxUseEndDate.IsChecked = false;
                    chkBoxWaitForKeypad.IsChecked = false;
                    chkBoxExtendedDelay.IsChecked = false;

                    nTextBox_CardNumber.Value = myCardFormat.StrCardNumberFormat;
                    nTextBox_UserName.Value = "";

                    timeControlFrom.Value = DateTime.Now;
                    SetCardStateValue("VALID");


                    nTextBox_PIN.Password = "";                    
                    cBAccessGroup.SelectedValue = "";
                    cBCardType.SelectedValue = "";
                    cardInfo = SetCardInfo(null);
                }

                return true;
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("SetCardParams: ", ex);
                return false;
            }
        }

        /// <summary>
        /// Selects the translated name of a state keyword in the combo. SUSPEND is shown as
        /// PENDING. When no combo item matches, the selection stays empty and INVALID is chosen
        /// instead.
        /// </summary>
        private void SetCardStateValue(string stateName)
        {
            if (stateName == "SUSPEND")
            {
                cBCardState.SelectedValue = Translation.dictionary.Instance["PENDING"];
            }
            else
            {
                cBCardState.SelectedValue = Translation.dictionary.Instance[stateName];
            }            
            if(cBCardState.SelectedValue == null)
            {
                cBCardState.SelectedValue = Translation.dictionary.Instance["INVALID"];
            }
        }
        /// <summary>
        /// Refills the five states only when STOLEN\LOST is missing, which happens after the
        /// two-item list for an additional card.
        /// </summary>
        private void AddCardStateToComboBox()
        {
            if (!cBCardState.Items.Contains(Translation.dictionary.Instance["STOLEN\\LOST"]))
            {
                FillComboCardStatus();
            }
        }

        /// <summary>
        /// Returns a new list of exactly ten strings: copies of the first ten source entries, or
        /// ten empty strings when the source is null. A non-null source with fewer than ten entries
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        private List<string> SetCardInfo(List<string> cInfoSource)
        {
            List<string> cInfoResult = new List<string>();
            for (int i = 0; i < 10; i++)
            {
                if (cInfoSource != null)
                {
                    cInfoResult.Add(cInfoSource[i]);
                }
                else
                {
                    cInfoResult.Add("");
                }
            }
            return cInfoResult;
        }

        /// <summary>
        /// Shows the name of the card type whose code matches the card. With no types loaded or no
        /// match, the combo is cleared.
        /// </summary>
        private void SetCardType(CardParameters cardParams)
        {
            CardSettings response = null;
            if (cardTypes != null)
            {
                response = cardTypes.Where(ct => ct.sNb == cardParams.CardType).FirstOrDefault();
            }

            if (response != null)
            {
                cBCardType.SelectedValue = response.Name;
            }
            else
            {
                cBCardType.SelectedValue = "";
            }

        }
        /// <summary>
        /// Same lookup as SetCardType, applied to the access group code.
        /// </summary>
        private void SetCardAccessGroup(CardParameters cardParams)
        {
            CardSettings response = null;
            if (cardAccessGroups != null)
            {
                response = cardAccessGroups.Where(cag => cag.sNb == cardParams.CardAccessGroup).FirstOrDefault();
            }

            if (response != null)
            {
                cBAccessGroup.SelectedValue = response.Name;
            }
            else
            {
                cBAccessGroup.SelectedValue = "";
            }
        }
        /// <summary>
        /// Maps the selected type name back to its code. "0" is used when nothing is selected,
        /// types are not loaded or the name is unknown.
        /// </summary>
        private void GetCardType(ref CardParameters cardParams)
        {
            CardSettings response = null;
            if (cardTypes != null)
            {
                response = cardTypes.Where(ct => ct.Name == (string)cBCardType.SelectedValue).FirstOrDefault();
            }

            if (response != null)
            {
                cardParams.CardType = response.sNb;
            }
            else
            {
                cardParams.CardType = "0";
            }
        }
        /// <summary>
        /// Maps the selected access group name to its code, using "0" when there is no match. It
        /// always writes to the cardParams field.
        /// </summary>
        private void GetCardAccessGroup()
        {
            CardSettings response = null;
            if (cardAccessGroups != null)
            {
                response = cardAccessGroups.Where(cag => cag.Name == (string)cBAccessGroup.SelectedValue).FirstOrDefault();
            }

            if (response != null)
            {
                cardParams.CardAccessGroup = response.sNb;
            }
            else
            {
                cardParams.CardAccessGroup = "0";
            }
        }




        /// <summary>
        /// The default date marks "no end date" for the state checks and for SaveCardIfChanged's
        /// normalising.
        /// </summary>
        private void DisableEndDate()
        {
            timeControlTo.Value = default(DateTime);
            timeControlTo.IsEnabled = false;
        }
        private void EnableEndDate()
        {
            timeControlTo.IsEnabled = true;
            // A new end date starts tomorrow, which is not in the past, so
            // timeControlTo_DateChanged keeps the card VALID.
            timeControlTo.Value = DateTime.Now.Date.AddDays(1);
        }
        /// <summary>
        /// Clearing the PIN here means an unchecked keypad option saves an empty keypad code.
        /// </summary>
        private void DisableKeypadCode()
        {
            nTextBox_PIN.Password = "";
            nTextBox_PIN.IsEnabled = false;
        }
        /// <summary>
        /// The PIN box is limited to the pattern's length and pre-filled with the pattern, so
        /// GetCardParams refuses the save until the user types another code.
        /// </summary>
        private void EnableKeypadCode()
        {
            nTextBox_PIN.MaxLength = myCardFormat.StrPINFormat.Length;
            nTextBox_PIN.IsEnabled = true;
            nTextBox_PIN.Password = myCardFormat.StrPINFormat;
        }

        /// <summary>
        /// The image is loaded through the cached bitmap helper rather than directly from the path.
        /// </summary>
        private void LoadPhoto(string path)
        {
            var myImage = CachedBitmapImages.FromFile(path);
            imgPhoto.Source = myImage;            
        }

        /// <summary>
        /// Lets ReadCardsFromServer re-post itself to the dispatcher with its argument.
        /// </summary>
        public delegate void DelReadCardsFromServer(List<Person> cardsPersons);

        /// <summary>
        /// Reloads everything for a device. It clears the grid, fetches card types and access
        /// groups, starts reading cards, and rebinds the two combos to the fetched names. When the
        /// fetch fails, nothing past the grid clear happens except clearing the search boxes.
        /// </summary>
        private void LoadCards(Int64 id)
        {
            dataGridCards.ItemsSource = null;
            if (ClientSide.Instance.GetCardTypesAccessGroups(ref cardTypes, ref cardAccessGroups, id))
            {
                List<string> strTypes = new List<string>();
                LoggedUser user = LoggedUser.Instance;
                // Tenant users see only their own card types. Because ReadCardsFromServer filters
                // cards by cardTypes, they also see only cards of those types.
                if (user.Type == Common.UserType.Tenant)
                {
                    cardTypes = user.CardTypes;
                }

                // The read is started before the combos are filled. The control stays disabled
                // with the progress bar showing until ReadCardsFromServer runs.
                StartReadingCardsFromServer(id);

                if (cardTypes != null)
                {
                    foreach (CardSettings t in cardTypes)
                    {
                        strTypes.Add(t.Name);
                    }
                    cBCardType.ItemsSource = strTypes;
                }

                List<string> strAccessGroups = new List<string>();
                if (cardAccessGroups != null)
                {
                    foreach (CardSettings ag in cardAccessGroups)
                    {
                        strAccessGroups.Add(ag.Name);
                    }
                    cBAccessGroup.ItemsSource = strAccessGroups;
                }
            }
            // Clearing the search boxes raises their TextChanged handlers. An empty search matches
            // the first card, since IndexOf returns 0 for an empty string.
            txtBoxFindCardNumber.Text = "";
            txtBoxFindUserName.Text = "";
        }

        /// <summary>
        /// Disables the whole control and shows progress while GetCards runs; ReadCardsFromServer
        /// reverses both.
        /// </summary>
        private void StartReadingCardsFromServer(Int64 id)
        {
            progresBar.Visibility = Visibility.Visible;
            this.IsEnabled = false;
            ClientSide.Instance.GetCards(id);
        }
        /// <summary>
        /// Receives the cards read for the device. It can be called from any thread and re-posts
        /// itself to the UI dispatcher at Send priority. It keeps the cards of the active device
        /// whose type is among cardTypes, sorts them, binds them and reselects a card. A null list
        /// only re-enables the control.
        /// </summary>
        public void ReadCardsFromServer(List<Person> cardsPersons)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Send, new DelReadCardsFromServer(ReadCardsFromServer), cardsPersons);
                return;
            }

            if (cardsPersons != null)
            {
                // The list is refilled in place; the grid is rebound to the same instance below.
                myCards.Clear();

                foreach (Person person in cardsPersons)
                {
                    foreach (ACCard card in person.Cards)
                    {
                        // People can hold cards of several devices, so only cards whose ACParentId
                        // is the active device's Id are listed.
                        if ((currentKantech != null) && (card != null) && (card.ACParentId == currentKantech.Id))
                        {
                            // A card's numeric type is compared as text with each type code; cards
                            // of types not in cardTypes are left out.
                            if (cardTypes.Exists(c => c.sNb == card.CardType.ToString()))
                            {
                                myCards.Add(new MyCard(card.Name, card.CardNb));
                            }
                        }
                    }
                }
                // MyCard supplies its own ordering for this sort.
                myCards.Sort();

                dataGridCards.ItemsSource = myCards;
                // Tries to reselect the card held in cardParams, so after a save or reload the
                // same card stays selected.
                SelectActualCard(cardParams);
            }
            progresBar.Visibility = Visibility.Hidden;
            this.IsEnabled = true;
        }

        /// <summary>
        /// Selects and scrolls to the grid row whose number equals the card's primary number, or
        /// the first row when there is no such card or cardParams is null. An empty list selects
        /// nothing.
        /// </summary>
        private void SelectActualCard(CardParameters cardParams)
        {
            if (myCards.Count > 0)
            {
                bool notFound = true;
                if (cardParams != null)
                {
                    MyCard mycard = myCards.Where(c => c.CardNb == cardParams.CardNumber).FirstOrDefault();
                    if (mycard != null)
                    {
                        dataGridCards.ScrollIntoView(mycard);
                        dataGridCards.SelectedItem = mycard;
                        notFound = false;
                    }
                }
                if (notFound)
                {
                    dataGridCards.ScrollIntoView(myCards[0]);
                    dataGridCards.SelectedItem = myCards[0];
                }
            }
        }

        /// <summary>
        /// Asks for confirmation, then deletes the selected row's card from the active device and
        /// reloads. Errors use the delete wording of HandleError. With no row selected it only asks
        /// the user to pick one.
        /// </summary>
        private void buttonDeleteCard_Click(object sender, RoutedEventArgs e)
        {
            MyCard mycard = (MyCard)dataGridCards.SelectedValue;
            if (mycard != null)
            {
                MessageBoxResult res = MessageWindow.Show(Translation.dictionary.Instance["Are you sure you want to delete this card ?"], Translation.dictionary.Instance["TORLAREN"], MessageBoxButton.YesNo);
                if (res == MessageBoxResult.Yes)
                {
                    int result = MessagesSender.Instance.DeleteCard(currentKantech.Id, mycard.CardNb);
                    if (result == 0)
                    {
                        if (currentKantech != null)
                        {
                            LoadCards(currentKantech.Id);
                        }
                    }
                    else
                    {
                        HandleError(result, true);
                    }
                }
            }
            else
            {
                MessageWindow.Show(Translation.dictionary.Instance["Select the card to remove"], Translation.dictionary.Instance["TORLAREN"], MessageBoxButton.OK, MessageBoxImage.None);
            }
        }

        /// <summary>
        /// Puts the form into new-card mode: blank fields via SetCardParams(null), no grid
        /// selection, no photo, an editable number box and a Create button. With isModifyingCard
        /// false, reader events may fill the number.
        /// </summary>
        private void buttonAddCard_Click(object sender, RoutedEventArgs e)
        {
            cardParams = null;
            SetCardParams(cardParams, null);
            dataGridCards.SelectedIndex = -1;
            imgPhoto.Source = null;
            txtBlockPhoto.Text = (imgPhoto.Source == null) ? Translation.dictionary.Instance["Load photo"] : "";
            isModifyingCard = false;
            nTextBox_CardNumber.IsEnabled = true;
            // Clearing filename keeps a previous card's photo from being uploaded with the new
            // card.
            filename = "";

            buttonSave.Content = Translation.dictionary.Instance["Create"];
            cardInfo = SetCardInfo(null);
        }

        /// <summary>
        /// Reloads the grid unless the server is in read-only mode.
        /// </summary>
        private void butttonRefreshCards_Click(object sender, RoutedEventArgs e)
        {
            if (ClientMethods.CheckServerReadOnlyMode())
            {
                ClientMethods.ShowMessageWindow(Translation.Texts.ReadOnlyMode);
                return;
            }
            if (currentKantech != null)
            {
                LoadCards(currentKantech.Id);
            }
        }

        /// <summary>
        /// Selects the first card whose name contains the text, ignoring case. When nothing
        /// matches, the selection is left as it was.
        /// </summary>
        private void txtBoxFindUserName_Changed(object sender, TextChangedEventArgs e)
        {
            string search = txtBoxFindUserName.Text;

            MyCard mycard = myCards.Where(card => card.Name.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0).FirstOrDefault();
            if (mycard != null)
            {
                dataGridCards.ScrollIntoView(mycard);
                dataGridCards.SelectedValue = mycard;
            }
        }

        /// <summary>
        /// Same search as the user name box, but over card numbers.
        /// </summary>
        private void txtBoxFindCardNumber_Changed(object sender, TextChangedEventArgs e)
        {
            string search = txtBoxFindCardNumber.Text;

            MyCard mycard = myCards.Where(card => card.CardNb.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0).FirstOrDefault();
            if (mycard != null)
            {
                dataGridCards.ScrollIntoView(mycard);
                dataGridCards.SelectedValue = mycard;
            }
        }

        /// <summary>
        /// The grid loads its cards whenever it is loaded, not only on the first load.
        /// </summary>
        private void dataGridCards_Loaded(object sender, EventArgs e)
        {
            if (currentKantech != null)
            {
                LoadCards(currentKantech.Id);
            }
        }

        /// <summary>
        /// Returns true when the form differs from the loaded card, or a new photo is pending, and
        /// the user agrees to save. It returns false with no card loaded, on any exception (which
        /// is logged) and when the user says no. GetCardParams may also show its own validation
        /// messages here.
        /// </summary>
        private bool SaveCardIfChanged()
        {
            try
            {
                if (cardParams != null)
                {
                    if (cardParams.CardNumber != null)
                    {
                        // The form is applied to a deep copy so that cardParams keeps the loaded
                        // values for the comparison.
                        newCardParams = CardParameters.DeepCopy(cardParams);
                        // mycard still points to the card shown in the form, so its number selects
                        // the same slot that the form was filled from.
                        GetCardParams(ref newCardParams, mycard.CardNb);
                        DateTime dt;
                        // A default date parsed back from the stored form means no end date, and
                        // both copies store that as "". A card without an end date then does not
                        // compare as changed.
                        if (DateTime.TryParse(newCardParams.EndDate.Replace("\\", "-"), out dt))
                        {
                            if (dt == default(DateTime))
                            {
                                newCardParams.EndDate = "";
                            }
                        }


                        if (DateTime.TryParse(cardParams.EndDate.Replace("\\", "-"), out dt))
                        {
                            if (dt == default(DateTime))
                            {
                                cardParams.EndDate = "";
                            }
                        }

                        // The form shows SUSPEND as PENDING, so the loaded state is mapped the
                        // same way before comparing.
                        if (cardParams.CardState == "SUSPEND")
                        {
                            cardParams.CardState = "PENDING";
                        }

                        // Any difference reported by CompareTo, or a pending photo, triggers the
                        // prompt.
                        if ((newCardParams.CompareTo(cardParams) != 0) || (newPhotoLoaded))
                        {
                            if (MessageWindow.Show(Translation.dictionary.Instance["Do you want to save changes?"], "", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                            {
                                return true;
                            }
                            return false;
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                LogsTools.AddLogToFile("SaveCardIfChanged: ", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// When a row is selected, first offers to save edits to the card still shown in the form,
        /// then loads the new row. Selection changes with no selected item, such as during a
        /// reload, are ignored.
        /// </summary>
        private void dataGridCards_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((sender != null) && (((DataGrid)sender).SelectedItem != null))
            {
                // This must run before ReadCard, which replaces cardParams, mycard and the form
                // with the new card.
                if (SaveCardIfChanged())
                {
                    buttonSave_Click(sender, e);
                }
                ReadCard();
                buttonSave.Content = Translation.dictionary.Instance["Modify"];
            }
        }

        private void imgPhoto_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        
        /// <summary>
        /// Converts the picked image to JPEG in a fixed Photo.jpg file under the application's base
        /// directory, shows it and marks it for upload on the next save. Cancelling the dialog
        /// changes nothing.
        /// </summary>
        private void buttonImage_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();

            dlg.DefaultExt = ".jpg";
            dlg.Filter = Translation.dictionary.Instance["Photo"] + @" (.bmp;.gif;.jpg;.png;.tif)|*.bmp;*.gif;*.jpg;*.png;*.tif";
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // filename is set before the conversion. If the conversion fails, the path stays
                // set but no file exists there, so SendPhoto skips it.
                filename = AppDomain.CurrentDomain.BaseDirectory + "Photo.jpg";
                // Any earlier Photo.jpg is removed before the new image is written.
                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }

                try
                {
                    // The source bytes are read into memory first, so the picked file is not kept
                    // open while it is converted.
                    using (var ms = new MemoryStream(File.ReadAllBytes(dlg.FileName)))
                    {
                        using (System.Drawing.Image image = System.Drawing.Image.FromStream(ms))
                        {
                            image.Save(filename, System.Drawing.Imaging.ImageFormat.Jpeg);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogsTools.AddErrorToFileWithInnerExceptions("buttonImage_Click:", ex);
                    return;
                }

                LoadPhoto(filename);
                // This flag makes SaveCardIfChanged prompt even when no card field changed.
                newPhotoLoaded = true;
                txtBlockPhoto.Text = (imgPhoto.Source == null) ? Translation.dictionary.Instance["Load photo"] : "";
            }
        }

        private System.Drawing.Image GetImage(byte[] byteArray)
        {
            using (var ms = new MemoryStream(byteArray))
            {
                return System.Drawing.Image.FromStream(ms);
            }
        }

        /// <summary>
        /// Copies the current format into the dialog's own object, shows it modally and copies its
        /// fields back whatever way it was closed. The number box and PIN box are then reset to the
        /// new patterns.
        /// </summary>
        private void buttonFormat_Click(object sender, RoutedEventArgs e)
        {
            FormatCard formatCard = new FormatCard();
            // SetCardFormatVariables copies field by field into an existing object, so
            // formatCard.myCardFormat must not be null.
            SetCardFormatVariables(myCardFormat, ref formatCard.myCardFormat);
            formatCard.ShowDialog();
            SetCardFormatVariables(formatCard.myCardFormat, ref myCardFormat);
            SetCardFormatControls(myCardFormat);
        }

        /// <summary>
        /// Reloads the saved readers, collects the doors among the current app objects and shows
        /// the reader list dialog. The readers list is saved afterwards, so changes the dialog
        /// makes to that list instance are kept. Without app objects no dialog is shown.
        /// </summary>
        private void buttonReaders_Click(object sender, RoutedEventArgs e)
        {
            List<Door> doors = new List<Door>();            
            readers = Loader.Load<List<Door>>(Loader.ConfigurationDirectory + "Readers.xml");
            if (readers == null)
            {
                readers = new List<Door>();
            }

            List<AppObject> fullAppObject = ClientSide.Instance.CurrentAppObjects;
            if (fullAppObject != null)
            {
                foreach (AppObject appObject in fullAppObject)
                {
                    // Only app objects of the door type tested here are offered as readers.
                    if (appObject is KantechDoor)
                    {
                        doors.Add(appObject as Door);
                    }
                }

                ReaderListWindow readerListWindow = new ReaderListWindow(doors, readers);
                readerListWindow.ShowDialog();
                if (readers != null)
                {
                    Loader.Save<List<Door>>(Loader.ConfigurationDirectory + "Readers.xml", readers);
                }
            }
        }

        /// <summary>
        /// Opens the information dialog on the ten lines, creating ten empty ones first when no
        /// card has filled them.
        /// </summary>
        private void buttonCardInformation_Click(object sender, RoutedEventArgs e)
        {
            if (cardInfo == null)
            {
                cardInfo = SetCardInfo(null);
            }

            // The list is passed by reference, so edits in the dialog reach cardInfo and are saved
            // by GetCardParams.
            CardInformation cardInformation = new CardInformation(ref cardInfo);
            cardInformation.ShowDialog();
        }

        /// <summary>
        /// Enabling the end date sets it to tomorrow.
        /// </summary>
        private void chkBoxUseEndDate_Checked(object sender, RoutedEventArgs e)
        {
            EnableEndDate();
        }

        private void chkBoxUseEndDate_Unchecked(object sender, RoutedEventArgs e)
        {
            DisableEndDate();
            // Passes a null event argument, which timeControlTo_DateChanged does not use. This
            // recomputes the state now that the end date no longer applies, making the card VALID
            // again.
            timeControlTo_DateChanged(sender, null);
        }

        /// <summary>
        /// Checking the keypad option enables the PIN and pre-fills the pattern; unchecking clears
        /// and disables it.
        /// </summary>
        private void chkBoxWaitForKeyPad_Checked(object sender, RoutedEventArgs e)
        {
            EnableKeypadCode();
        }

        private void chkBoxWaitForKeyPad_Unchecked(object sender, RoutedEventArgs e)
        {
            DisableKeypadCode();
        }

        /// <summary>
        /// A start date after today forces PENDING and locks the state combo. Any other start date
        /// unlocks it and resets the state to VALID, which overwrites a state the user had chosen.
        /// </summary>
        private void timeControlFrom_DateChanged(object sender, CalendarDateChangedEventArgs e)
        {
            if (timeControlFrom.Value.Date > DateTime.Now.Date)
            {
                SetCardStateValue("PENDING");
                cBCardState.IsEnabled = false;
            }
            else
            {
                cBCardState.IsEnabled = true;
                SetCardStateValue("VALID");
            }
        }

        /// <summary>
        /// A past end date, while the end date is in use, forces EXPIRED and locks the combo.
        /// Otherwise the combo is unlocked and reset to VALID. The default date set by
        /// DisableEndDate is before today, so the unchecked flag is what keeps it from counting as
        /// expired.
        /// </summary>
        private void timeControlTo_DateChanged(object sender, CalendarDateChangedEventArgs e)
        {
            if ((timeControlTo.Value.Date >= DateTime.Now.Date) || (chkBoxUseEndDate.IsChecked == false))
            {
                cBCardState.IsEnabled = true;
                SetCardStateValue("VALID");
            }
            else
            {
                SetCardStateValue("EXPIRED");
                cBCardState.IsEnabled = false;
            }
        }

        /// <summary>
        /// Filters each key typed into the card number box against the active card format. Tab is
        /// passed through untouched so focus can leave the box.
        /// </summary>
        private void nTextBox_CardNumber_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Tab)
            {
                string strKey;
                int pos;
                string lastText;
                PrepareNTextBox(sender, out strKey, out pos, out lastText, e);
                HandleFormats(nTextBox_CardNumber, myCardFormat.CardNumberFormat, myCardFormat.StrCardNumberFormat, 
                    strKey, pos, lastText, e);
            }
        }

        /// <summary>
        /// This and the handlers below paint the focused control's border, or a check box's
        /// background, green and restore the saved brush on LostFocus. They all share
        /// oldBorderBrush.
        /// </summary>
        private void TextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            var txtBox = e.Source as TextBox;
            oldBorderBrush = txtBox.BorderBrush;
            txtBox.BorderBrush = Brushes.Green;
        }

        private void TextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            var txtBox = e.Source as TextBox;
            txtBox.BorderBrush = oldBorderBrush;
        }

        private void NTextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            var txtBox = e.Source as UserControl;
            oldBorderBrush = txtBox.BorderBrush;
            txtBox.BorderBrush = Brushes.Green;
        }

        private void NTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            var txtBox = e.Source as UserControl;
            txtBox.BorderBrush = oldBorderBrush;
        }

        private void NComboBoxGotFocus(object sender, RoutedEventArgs e)
        {
            var cmbBox = e.Source as UserControl;
            oldBorderBrush = cmbBox.BorderBrush;
            cmbBox.BorderBrush = Brushes.Green;
        }

        private void NComboBoxLostFocus(object sender, RoutedEventArgs e)
        {
            var cmbBox = e.Source as UserControl;
            cmbBox.BorderBrush = oldBorderBrush;
        }

        private void CheckBoxGotFocus(object sender, RoutedEventArgs e)
        {
            var chkBox = e.Source as CheckBox;
            // Check boxes use their background rather than the border, stored in the same shared
            // field.
            oldBorderBrush = chkBox.Background;
            chkBox.Background = Brushes.Green;
        }

        private void CheckBoxLostFocus(object sender, RoutedEventArgs e)
        {
            var chkBox = e.Source as CheckBox;
            chkBox.Background = oldBorderBrush;
        }

        private void ButtonGotFocus(object sender, RoutedEventArgs e)
        {
            var btn = e.Source as Button;
            oldBorderBrush = btn.BorderBrush;
            btn.BorderBrush = Brushes.Green;
        }

        private void ButtonLostFocus(object sender, RoutedEventArgs e)
        {
            var btn = e.Source as Button;
            btn.BorderBrush = oldBorderBrush;
        }

        private void TimeControlGotFocus(object sender, RoutedEventArgs e)
        {
            var timeUI = e.Source as Controls.TimeControl;
            oldBorderBrush = timeUI.BorderBrush;
            timeUI.BorderBrush = Brushes.Green;
        }

        private void TimeControlLostFocus(object sender, RoutedEventArgs e)
        {
            var timeUI = e.Source as Controls.TimeControl;
            timeUI.BorderBrush = oldBorderBrush;
        }

        /// <summary>
        /// Loads the selected grid row's card from the server into the form and switches to modify
        /// mode with a fixed card number. It then shows the person's photo from the local Panels
        /// cache, fetches it from the server when missing, or shows none.
        /// </summary>
        private void ReadCard()
        {
            // Mode flags and the photo path are reset before the server call, so a failed read
            // still leaves the form in modify mode with no pending photo.
            cardParams = null;
            newPhotoLoaded = false;
            isModifyingCard = true;
            nTextBox_CardNumber.IsEnabled = false;
            filename = "";

            mycard = dataGridCards.SelectedValue as MyCard;
            if (currentKantech != null && mycard != null)
            {
                cardParams = MessagesSender.Instance.GetCard(currentKantech.Id, mycard.CardNb);
                if (cardParams != null)
                {
                    // A card returned with a non-zero ErrorCode is reported. HandleError then sets
                    // the cardParams field to null, so the form is blanked.
                    if (cardParams.ErrorCode != 0)
                    {
                        HandleError(cardParams.ErrorCode, false);
                    }
                }
                else
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Error in communication with server."], MessageBoxButton.OK, MessageBoxImage.None);
                }
                // A null card fills the blank new-card defaults.
                SetCardParams(cardParams, mycard.CardNb);

                if (cardParams != null)
                {
                    // The cached photo path becomes filename. A later save will therefore upload
                    // this file again when it exists, then delete it after a successful modify.
                    filename = AppDomain.CurrentDomain.BaseDirectory + "Panels\\" + cardParams.PersonId.ToString() + ".jpg";
                    string remoteName = "Panels\\" + cardParams.PersonId.ToString() + ".jpg";
                    if (File.Exists(filename))
                    {
                        LoadPhoto(filename);
                    }
                    else if (Common.Panel.TryToGetFileFromServer(remoteName))
                    {
                        // The local path is loaded after a successful server fetch because both
                        // names share the Panels\ PersonId .jpg pattern.
                        LoadPhoto(filename);
                    }
                    else
                    {
                        imgPhoto.Source = null;
                    }
                }
                else
                {
                    imgPhoto.Source = null;
                }
                txtBlockPhoto.Text = (imgPhoto.Source == null) ? Translation.dictionary.Instance["Load photo"] : "";
            }
        }

        /// <summary>
        /// Takes a card number reported by the visualization singleton and puts it in a freshly
        /// blanked form. This happens only in new-card mode and only when the reporting reader's id
        /// is among the configured readers.
        /// </summary>
        private void CardNumberChanged(object sender, EventArgs e)
        {
            if (!isModifyingCard)
            {
                foreach (Door door in readers)
                {
                    // A reader listed more than once repeats the same reset and fill, with the
                    // same result.
                    if (door.Id == Visualization.Instance.ReaderId)
                    {
                        SetCardParams(null, null);
                        nTextBox_CardNumber.Value = Visualization.Instance.sCardNumber;
                    }
                }
            }
        }


        /// <summary>
        /// Resets the number box to the format's number pattern. When the keypad option is on, the
        /// PIN box is also reset to the PIN pattern, with its length taken from myCardFormat.
        /// </summary>
        private void SetCardFormatControls(MyCardNumberPINFormat sourceVar)
        {
            nTextBox_CardNumber.Value = sourceVar.StrCardNumberFormat;
            if (chkBoxWaitForKeypad.IsChecked.Value)
            {
                nTextBox_PIN.MaxLength = myCardFormat.StrPINFormat.Length;
                nTextBox_PIN.Password = sourceVar.StrPINFormat;
            }
        }

        /// <summary>
        /// Copies the four format fields into an existing destination object rather than replacing
        /// it. Callers holding that object see the change.
        /// </summary>
        private void SetCardFormatVariables(MyCardNumberPINFormat sourceVar, ref MyCardNumberPINFormat destVar)
        {
            destVar.CardNumberFormat = sourceVar.CardNumberFormat;
            destVar.StrCardNumberFormat = sourceVar.StrCardNumberFormat;
            destVar.StrPINFormat = sourceVar.StrPINFormat;
            destVar.GlobalCardFormat = sourceVar.GlobalCardFormat;
        }

        /// <summary>
        /// Reads the caret position and current text for the key filter and collapses any
        /// selection, so typing overwrites a single character. Left and Right move the caret onto a
        /// neighbouring ':' first. Because the key is not marked handled, the normal arrow move
        /// then takes the caret past the separator.
        /// </summary>
        private void PrepareNTextBox(object sender, out string strKey, out int pos, out string lastText, KeyEventArgs e)
        {
            pos = (sender as Controls.NTextBox).SelectionStart;
            (sender as Controls.NTextBox).SelectionLength = 0;
            lastText = (sender as Controls.NTextBox).Value;
            int afterPointPos = pos + 1;
            // Both neighbour positions are clamped into the text, so Substring below stays in
            // range for a caret at either end of a non-empty text.
            if (afterPointPos > lastText.Length - 1) afterPointPos = lastText.Length - 1;
            int beforePointPos = pos - 1;
            if (beforePointPos < 0) beforePointPos = 0;
            // KeyConverter gives names such as "5" for the digit keys but multi-letter names like
            // "Back" or "Left" for others; the format handlers look at the first character.
            strKey = new KeyConverter().ConvertToString(e.Key);
            if (e.Key == Key.Left)
            {
                if (lastText.Substring(beforePointPos, 1) == ":")
                {
                    (sender as Controls.NTextBox).SelectionStart = beforePointPos;
                    return;
                }
            }
            if (e.Key == Key.Right)
            {
                if (lastText.Substring(afterPointPos, 1) == ":")
                {
                    (sender as Controls.NTextBox).SelectionStart = afterPointPos;
                    return;
                }
            }
            return;
        }

        /// <summary>
        /// Chooses the key filter for a format. Hex formats accept 0-9 and A-F. Mixed formats use
        /// hex before the first ':' and decimal after it. Octal formats accept 0-7. Plain Dec
        /// leaves keys unfiltered, and every other format accepts digits only.
        /// </summary>
        private void HandleFormats(object sender, Common.CardsPINFormats cardPINFormat, string strFormat, 
            string strKey, int pos, string lastText, KeyEventArgs e)
        {
            switch (cardPINFormat)
            {
                case Common.CardsPINFormats.Hex:
                case Common.CardsPINFormats.PIN_Hex:
                    {
                        HandleHexFormat(sender, strFormat, strKey, pos, lastText, e);
                        break;
                    }
                case Common.CardsPINFormats.HexDec:
                case Common.CardsPINFormats.PinHex_CardDec:
                    {
                        HandleHexDecFormat(sender, strFormat, strKey, pos, lastText, e);
                        break;
                    }
                case Common.CardsPINFormats.Oct:
                case Common.CardsPINFormats.PIN_Oct:
                    {
                        HandleOctFormat(sender, strFormat, strKey, pos, lastText, e);
                        break;
                    }
                // Nothing marks the key handled here, so the text box processes it normally, with
                // no overwrite and no filtering.
                case Common.CardsPINFormats.Dec:
                    {
                        break;
                    }
                default:
                    {
                        HandleDecFormat(sender, strFormat, strKey, pos, lastText, e);
                        break;
                    }
            }
        }

        /// <summary>
        /// Overwrites the character at the caret with the key in upper case and moves the caret one
        /// place. When the next character is ':', it moves past it instead. The key is marked
        /// handled, so the box does not also insert it.
        /// </summary>
        private void ReplaceChar(object sender, string strFormat, string strKey, int pos, string lastText, KeyEventArgs e)
        {
            (sender as Controls.NTextBox).Value = lastText.Substring(0, pos) + strKey.ToUpper() + 
                lastText.Substring(pos + 1, lastText.Length - pos - 1);
            // Example: text 0000:00 with the caret at 3 and key a gives 000A:00. Position 4 is
            // ':', so the caret lands at 5.
            int afterPointPos = pos + 1;
            if (afterPointPos < strFormat.Length)
            {
                if (lastText.Substring(afterPointPos, 1) == ":")
                {
                    pos = afterPointPos;
                }
            }
            (sender as Controls.NTextBox).SelectionStart = pos + 1;
            e.Handled = true;            
        }

        /// <summary>
        /// Only single-character key names are accepted. Keys that are rejected, other than
        /// Left/Right, are swallowed, and typing stops once pos reaches the pattern length.
        /// </summary>
        private void HandleHexFormat(object sender, string strFormat, string strKey, int pos, string lastText, KeyEventArgs e)
        {
            // Example: "Back" begins with the hex letter B, and the length check is what keeps it
            // from being written as a digit.
            char strToChar = strKey[0];
            if (CharIsHex(strToChar) && (strKey.Length == 1) && (pos < strFormat.Length))
            {
                ReplaceChar(sender, strFormat, strKey, pos, lastText, e);
                return;
            }
            if ((e.Key != Key.Left) && (e.Key != Key.Right))
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Accepts a key whose name starts with a digit, while the caret is inside the pattern. Any
        /// other key except Left and Right is swallowed.
        /// </summary>
        private void HandleDecFormat(object sender, string strFormat, string strKey, int pos, string lastText, KeyEventArgs e)
        {
            if (Char.IsDigit(strKey[0]) && (pos < strFormat.Length))
            {
                ReplaceChar(sender, strFormat, strKey, pos, lastText, e);
                return;
            }
            if ((e.Key != Key.Left) && (e.Key != Key.Right))
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Like HandleDecFormat, but only 0-7 are accepted.
        /// </summary>
        private void HandleOctFormat(object sender, string strFormat, string strKey, int pos, string lastText, KeyEventArgs e)
        {
            char strToChar = strKey[0];
            if (CharIsOct(strToChar) && (pos < strFormat.Length))
            {
                ReplaceChar(sender, strFormat, strKey, pos, lastText, e);
                return;
            }
            if ((e.Key != Key.Left) && (e.Key != Key.Right))
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Splits the field at its first ':'. With no ':' in the text, IndexOf returns -1, the
        /// first test is never true, and the whole field is treated as decimal.
        /// </summary>
        private void HandleHexDecFormat(object sender, string strFormat, string strKey, int pos, string lastText, KeyEventArgs e)
        {
            int firstPointPos = lastText.IndexOf(":");
            if (pos < firstPointPos)
            {
                HandleHexFormat(sender, strFormat, strKey, pos, lastText, e);
                return;
            }
            else
            {
                HandleDecFormat(sender, strFormat, strKey, pos, lastText, e);
                return;
            }
        }

        /// <summary>
        /// Lower-cases the character and accepts any digit or 'a' to 'f', whose codes are 97 to
        /// 102.
        /// </summary>
        private bool CharIsHex(char c)
        {
            c = Char.ToLower(c);
            if ((Char.IsDigit(c)) || ((c >= 97) && (c <= 102)))
            {
                return true;
            }
            return false;
        }

        private bool CharIsOct(char c)
        {
            c = Char.ToLower(c);
            // Only '0' to '7' (codes 48 to 55) pass; '8', '9' and other digits are refused.
            if ((Char.IsDigit(c)) &&  ((c >= 48) && (c <= 55)))
            {
                return true;
            }
            return false;
        }
    }
}
