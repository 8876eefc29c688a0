/*
 * A WPF user control for creating, editing and deleting the access cards of the KaDe passed to its
 * constructor, and for attaching a photo to each card holder. LoadCards asks the server for cards.
 * ReadCardsFromServer may run on any thread; it fills the grid with this KaDe's cards and selects
 * one, and ReadCard then loads that card into the form through SetCardParams. Saving validates the
 * form and copies it into kadeCardParams with GetCardParams, uploads the file in filename, calls
 * AddCard or ModifyCard and reloads the list. The flags isModifyingCard, newPhotoLoaded and
 * pendingFormChanges decide whether changing the grid selection asks to save first. Visualization
 * events deliver swiped card numbers and error notices, and the card number and PIN fields are
 * edited digit by digit in overwrite mode.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Utilities;
using DorsaTor.CachedBitmapImages;
using MessageBox = System.Windows.MessageBox;
using Image = System.Drawing.Image;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using Panel = Calsavex.NIS.Common.Panel;
namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for EditKaDeCardPropControl.xaml
    /// </summary>
    public partial class EditKaDeCardPropControl : UserControl
    {
        /// <summary>
        /// Holds the card last read from the server, and is also the object GetCardParams writes
        /// into on save, so a rejected form leaves it partly overwritten with form values.
        /// </summary>
        private CardParameters kadeCardParams = new CardParameters();
        /// <summary>
        /// Scratch object that SaveCardIfChanged fills from the form to compare with
        /// kadeCardParams; it is reused, so fields a stopped validation did not reach keep the
        /// values of an earlier call.
        /// </summary>
        private CardParameters newKaDeCardParams = new CardParameters();
        private KaDe currentKaDe;
        /// <summary>
        /// Thirteen zeros: the initial card number text, whose length bounds the digit positions
        /// HandleDecFormat will overwrite.
        /// </summary>
        private const string CARDNUMBERFORMAT = "0000000000000";
        /// <summary>
        /// Six zeros: put into the PIN field when keypad entry is turned on; its length matches the
        /// minimum PIN length GetCardParams accepts.
        /// </summary>
        private const string PINFORMAT = "000000";
        /// <summary>
        /// Card number to select again after the list reloads; it is compared as exact text with
        /// MyCard.CardNb.
        /// </summary>
        private string actualCardNumber = "";
        /// <summary>
        /// Last card state text the combo accepted; cBCardState_SelectionChanged restores it when a
        /// choice of EXPIRED is refused.
        /// </summary>
        private string oldSelection;
        /// <summary>
        /// 2^40 - 2, that is 1099511627774, the largest card number GetCardParams accepts.
        /// </summary>
        private const long MAXCARDNUMBER = (1L << 40) - 2;
        /// <summary>
        /// Text flags stored in CardParameters string fields such as UsingEndDate and
        /// WaitForKeypad, and compared back in SetCardParams.
        /// </summary>
        private const string YES = "1";
        private const string NO = "0";
        /// <summary>
        /// Lets ReadCardsFromServer queue itself onto the UI thread through Dispatcher.BeginInvoke.
        /// </summary>
        public delegate void DelReadCardsFromServer(List<Person> cardsPersons);

        /// <summary>
        /// Both lists are filled through ref by GetCardTypesAccessGroups in the constructor; either
        /// may stay null, and then its combo gets no items.
        /// </summary>
        private List<CardSettings> cardDepartments;
        private List<CardSettings> cardAccessGroups;
        /// <summary>
        /// Backing list of the grid, rebuilt on each ReadCardsFromServer call and searched by both
        /// find boxes.
        /// </summary>
        private List<MyCard> myCards = new List<MyCard>();
        /// <summary>
        /// Doors loaded from Readers.xml; CardNumberChanged only reacts to reader ids that appear
        /// here.
        /// </summary>
        private List<Calsavex.NIS.Common.Door> readers = new List<Door>();
        /// <summary>
        /// Set by ReadCard once an existing card is shown: the number field is then locked, saving
        /// modifies instead of adding, and changing the grid selection may prompt to save.
        /// </summary>
        private bool isModifyingCard;
        /// <summary>
        /// Path of the photo SendPhoto uploads: Photo.jpg after the user picks an image, the
        /// downloaded Panels copy after ReadCard, or "" for none.
        /// </summary>
        private string filename;
        /// <summary>
        /// Set when a photo is picked or removed so SaveCardIfChanged sees a change; cleared by
        /// ReadCard and after an upload.
        /// </summary>
        private bool newPhotoLoaded;
        /// <summary>
        /// Set when a save did not go through, so SaveCardIfChanged still offers to save the form.
        /// </summary>
        private bool pendingFormChanges;
        /// <summary>
        /// One shared slot for the brush a control had before it got focus; restoring works because
        /// a control loses focus before the next one gains it.
        /// </summary>
        private Brush oldBorderBrush;
        public EditKaDeCardPropControl(KaDe activeDevice)
        {
            // Builds the form for one KaDe: texts, fixed combos, a disabled end date, event
            // subscriptions, format defaults, popup sizes, the readers file and the server's
            // departments and access groups. The grid itself is filled later by LoadCards.
            this.InitializeComponent();
            this.currentKaDe = activeDevice;
            this.SetTexts();
            this.FillComboCardStatus();
            this.FillComboGender();
            this.DisableEndDate();
            // Subscribed here and again on Loaded; SubscribeVisualizationEvents removes them
            // first, so each handler stays attached once.
            Visualization.Instance.CardNumberChanged += CardNumberChanged;
            Visualization.Instance.CardAddSendErrorKaDe += CardAddSendErrorKaDe;
            Visualization.Instance.CardModifySendErrorKaDe += CardModifySendErrorKaDe;
            Visualization.Instance.CardDeleteSendErrorKaDe += CardDeleteSendErrorKaDe;
            Visualization.Instance.CardDeletedKaDe += CardDeletedKaDe;
            Visualization.Instance.CardDeletedErrorKaDe += CardDeletedErrorKaDe;
            this.Loaded += SubscribeVisualizationEvents;
            this.Unloaded += UnsubscribeVisualizationEvents;
            // Puts the thirteen-zero number in the card field and turns keypad entry off, which
            // also clears and disables the PIN.
            this.SetCardFormatControls();
            this.cBDepartment.SelectedIndex = -1;
            this.timeControlBirth.PopupMain.Width = 225;
            this.timeControlBirth.PopupMain.Height = 175;
            this.timeControlTo.PopupMain.Width = 225;
            this.timeControlTo.PopupMain.Height = 175;
            // The combo's values are the translated texts, not the keys; GetCardState maps them
            // back before saving.
            this.cBCardState.SelectedValue = Translation.dictionary.Instance["VALID"];
            readers = Loader.Load<List<Door>>(Loader.ConfigurationDirectory + "Readers.xml", null);
            // When Load returns null an empty list is used, so the loop in CardNumberChanged
            // always has a list to walk.
            if (readers == null)
            {
                readers = new List<Door>();
            }

            cBAccessGroup.Items.Clear();
            // If this returns false, both combos stay without items, and any save then stops at
            // "Select access group" because the selected index is -1.
            if (ClientSide.Instance.GetCardTypesAccessGroups(ref cardDepartments, ref cardAccessGroups, currentKaDe.Id))
            {

                List<string> departmentsList = new List<string>();
                if (cardDepartments != null)
                {
                    // The leading empty entry is the "no department" choice; SetCardParams(null)
                    // selects it and GetCardParams stores it as "".
                    departmentsList.Add("");
                    foreach (CardSettings el in cardDepartments)
                    {
                        departmentsList.Add(el.Name);
                    }

                    cBDepartment.ItemsSource = departmentsList;
                }

                List<string> accessGroupsList = new List<string>();
                if (cardAccessGroups != null)
                {
                    // Only the entries whose sNb is "0" or "1" get translated names, and all
                    // others show their Name. The list keeps the server's order because the
                    // selected position, not sNb, is saved as CardAccessGroupId.
                    foreach (CardSettings el in cardAccessGroups)
                    {
                        if (el.sNb == "0")
                        {
                            accessGroupsList.Add(Translation.dictionary.Instance["No access group"]);

                        }
                        else if (el.sNb == "1")
                        {
                            accessGroupsList.Add(Translation.dictionary.Instance["Administrator group"]);

                        }
                        else
                            accessGroupsList.Add(el.Name);
                    }
                    cBAccessGroup.ItemsSource = accessGroupsList;
                    // Defaults to the second entry, the same index SetCardParams(null) selects.
                    cBAccessGroup.SelectedIndex = 1;
                }

            }


        }

        /// <summary>
        /// Runs on each Loaded event. Removing first keeps each handler attached once, whether it
        /// came from the constructor or from an earlier load, and Unloaded removes them again so an
        /// unloaded control gets no notices.
        /// </summary>
        private void SubscribeVisualizationEvents(object sender, RoutedEventArgs e)
        {
            UnsubscribeVisualizationEvents(sender, e);
            Visualization.Instance.CardNumberChanged += CardNumberChanged;
            Visualization.Instance.CardAddSendErrorKaDe += CardAddSendErrorKaDe;
            Visualization.Instance.CardModifySendErrorKaDe += CardModifySendErrorKaDe;
            Visualization.Instance.CardDeleteSendErrorKaDe += CardDeleteSendErrorKaDe;
            Visualization.Instance.CardDeletedKaDe += CardDeletedKaDe;
            Visualization.Instance.CardDeletedErrorKaDe += CardDeletedErrorKaDe;
        }
        private void UnsubscribeVisualizationEvents(object sender, RoutedEventArgs e)
        {
            Visualization.Instance.CardNumberChanged -= CardNumberChanged;
            Visualization.Instance.CardAddSendErrorKaDe -= CardAddSendErrorKaDe;
            Visualization.Instance.CardModifySendErrorKaDe -= CardModifySendErrorKaDe;
            Visualization.Instance.CardDeleteSendErrorKaDe -= CardDeleteSendErrorKaDe;
            Visualization.Instance.CardDeletedKaDe -= CardDeletedKaDe;
            Visualization.Instance.CardDeletedErrorKaDe -= CardDeletedErrorKaDe;
        }
        private void SetTexts()
        {
            this.nTextBox_CardNumber.Title = Translation.dictionary.Instance["Card number"];
            this.nTextBox_UserName.Title = Translation.dictionary.Instance["User name."];
            this.cBAccessGroup.Title = Translation.dictionary.Instance["Access group"];
            this.chkBoxUseEndDate.Content = Translation.dictionary.Instance["Use end date"];
            this.labelTo.Content = Translation.dictionary.Instance["End date"];
            this.cBCardState.Title = Translation.dictionary.Instance["Card state"];
            this.chkBoxWaitForKeypad.Content = Translation.dictionary.Instance["Wait for keypad"];
            this.labelPin.Content = Translation.dictionary.Instance["PIN"];
            // Grid columns 0 and 1 must be the user name and card number columns for these headers
            // to fit.
            this.dataGridCards.Columns[0].Header = Translation.dictionary.Instance["User name"];
            this.dataGridCards.Columns[1].Header = Translation.dictionary.Instance["Card number"];
            this.buttonRefreshCards.Content = Translation.dictionary.Instance["Refresh"];
            this.buttonSave.Content = Translation.dictionary.Instance["Create"];
            this.txtBlockPhoto.Text = Translation.dictionary.Instance["Load photo"];
            this.buttonReaders.Content = Translation.dictionary.Instance["Readers"];
            this.chkBoxPermitDismissSecurity.Content = Translation.dictionary.Instance["Permit dismiss security"];
            this.chkBoxFirstCard.Content = Translation.dictionary.Instance["All card holders are first card"];
            this.cBDepartment.Title = Translation.dictionary.Instance["Department"];
            nTextBox_UserCode.Title = Translation.dictionary.Instance["Code"];
            labelBirth.Content = Translation.dictionary.Instance["Date of birth"];
            cBGender.Title = Translation.dictionary.Instance["Gender"];
            refreshBtnAlert.Text = Translation.dictionary.Instance["Press refresh button, to have actual data"];
        }
        private void FillComboCardStatus()
        {
            cBCardState.Items.Clear();
            this.cBCardState.Items.Add(Translation.dictionary.Instance["VALID"]);
            this.cBCardState.Items.Add(Translation.dictionary.Instance["EXPIRED"]);
        }
        private void FillComboGender()
        {
            cBGender.Items.Clear();
            this.cBGender.Items.Add(Translation.dictionary.Instance["Man"]);
            this.cBGender.Items.Add(Translation.dictionary.Instance["Woman"]);
        }
        /// <summary>
        /// Refuses a manual choice of EXPIRED while the end date is unset (DateTime.MinValue) or is
        /// today or later, by going back to oldSelection; EXPIRED therefore sticks only with a past
        /// end date.
        /// </summary>
        private void cBCardState_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string cardState = (string)this.cBCardState.SelectedValue;
            if ((this.timeControlTo.Value.Date == DateTime.MinValue) || (this.timeControlTo.Value.Date >= DateTime.Now.Date))
            {
                if (cardState == Translation.dictionary.Instance["EXPIRED"])
                {
                    this.cBCardState.SelectedValue = oldSelection;
                }
            }

            // Recorded after any revert, so it holds the value the combo kept.
            oldSelection = (string)this.cBCardState.SelectedValue;
        }
        private void buttonSave_Click(object sender, RoutedEventArgs e)
        {
            // The button stays disabled for the whole call, with 250 ms pauses on the UI thread
            // before and after; any exception is logged and the button is enabled again.
            buttonSave.IsEnabled = false;
            Thread.Sleep(250);
            try
            {
                if (ClientMethods.CheckServerReadOnlyMode())
                {
                    ClientMethods.ShowMessageWindow(Translation.Texts.ReadOnlyMode);
                }
                else if (this.GetCardParams(this.kadeCardParams))
                {
                    this.kadeCardParams.DeviceId = this.currentKaDe.Id;
                    // The photo goes up before the card call, so it is sent even when the card
                    // save then fails.
                    this.SendPhoto();
                    if (isModifyingCard)
                    {
                        int result = MessagesSender.Instance.ModifyCard(kadeCardParams);
                        if (result == 0)
                        {
                            // After a successful modify the local Panels copy for this person is
                            // removed; the reload that follows reads the card and fetches its
                            // photo again.
                            if (filename != "")
                            {
                                string pictureFilename = System.AppDomain.CurrentDomain.BaseDirectory + "Panels\\" + kadeCardParams.PersonId.ToString() + ".jpg";
                                if (System.IO.File.Exists(pictureFilename))
                                {
                                    System.IO.File.Delete(pictureFilename);
                                }
                            }
                            LoadCards();
                        }
                        else
                        {
                            HandleError(result);
                            // Only a failed modify sets this flag; a failed add leaves it as it
                            // was.
                            pendingFormChanges = true;
                        }
                    }
                    else
                    {
                        // Minutes are always written as 00, so a save at 14:37 stores a start hour
                        // of 14:00.
                        kadeCardParams.StartDate = DateTime.Now.ToString("dd-MM-yy HH:00");


                        int result = MessagesSender.Instance.AddCard(kadeCardParams);
                        if (result == 0)
                        {
                            // Waits 1.5 seconds on the UI thread before reloading the list.
                            Thread.Sleep(1500);
                            LoadCards();
                        }
                        else
                        {
                            HandleError(result);
                        }
                    }
                }
                else
                {
                    pendingFormChanges = true;
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("buttonSave_Click (KaDe card):", ex);
            }
            Thread.Sleep(250);
            buttonSave.IsEnabled = true;
        }

        /// <summary>
        /// Maps result codes to messages: -1 to -4 are database add, modify, delete and read
        /// errors, -5 to -7 controller add, modify and delete errors, and -8 a duplicate card. Any
        /// other code, for example -9, shows "Error -9". The Visualization error handlers call this
        /// with fixed codes.
        /// </summary>
        private void HandleError(int result)
        {
            switch (result)
            {
                case (-1):
                    {
                        MessageWindow.Show(Translation.dictionary.Instance["Error occurred while adding card to database"], MessageBoxButton.OK);
                        break;
                    }
                case (-2):
                    {
                        MessageWindow.Show(Translation.dictionary.Instance["Error occurred while modyfing card in database"], MessageBoxButton.OK);
                        break;
                    }
                case (-3):
                    {
                        MessageWindow.Show(Translation.dictionary.Instance["Error occurred while deleting card from database"], MessageBoxButton.OK);
                        break;
                    }
                case (-4):
                    {
                        MessageWindow.Show(Translation.dictionary.Instance["Error occurred while reading card from database"], MessageBoxButton.OK);
                        break;
                    }
                case (-5):
                    {
                        MessageWindow.Show(Translation.dictionary.Instance["Card cannot be added to all controllers"], MessageBoxButton.OK);
                        break;
                    }
                case (-6):
                    {
                        MessageWindow.Show(Translation.dictionary.Instance["Card cannot be modified on all controllers"], MessageBoxButton.OK);
                        break;
                    }
                case (-7):
                    {
                        MessageWindow.Show(Translation.dictionary.Instance["Card cannot be deleted from all controllers"], MessageBoxButton.OK);
                        break;
                    }
                case (-8):
                    {
                        MessageWindow.Show(Translation.dictionary.Instance["Can't add card. This card already exists."], MessageBoxButton.OK);
                        break;
                    }
                default:
                    {
                        MessageWindow.Show(Translation.dictionary.Instance["Error"] + " " + result.ToString(), MessageBoxButton.OK);
                        break;
                    }
            }
        }
        private void SendPhoto()
        {
            // Uploads only when filename is non-empty, exists and is at most 10,000,000 bytes; a
            // larger file just shows a message and leaves newPhotoLoaded set. Because ReadCard
            // points filename at the downloaded copy, saving a modified card sends that copy again
            // when it exists.
            if (filename != "" && File.Exists(filename))
            {
                TransferedFile tf = new TransferedFile();
                tf.BufferFromFile(filename);
                if (tf.FileLength <= 10000000)
                {
                    MessagesSender.Instance.SavePhoto(tf);
                    // Cleared once SavePhoto returns, whatever it returned.
                    newPhotoLoaded = false;
                }
                else
                {
                    MessageWindow.Show(Translation.dictionary.Instance["File is too large. File size must be less than 10 MB."], MessageBoxButton.OK);
                }
            }
        }
        /// <summary>
        /// Turns the translated combo text back into the stored key; any other text, null included,
        /// gives "".
        /// </summary>
        private string GetCardState(string cardState)
        {

            if (cardState == Translation.dictionary.Instance["VALID"])
                return "VALID";
            else if (cardState == Translation.dictionary.Instance["EXPIRED"])
                return "EXPIRED";

            return "";
        }
        /// <summary>
        /// Copies the form into the given object and stops at the first failed rule with a message
        /// and false: card number from 1 to MAXCARDNUMBER, a non-empty user name, a PIN of at least
        /// six characters when keypad entry is on, and a selected access group. Fields set before a
        /// failure stay written in the object. Exceptions are logged and give false.
        /// </summary>
        private bool GetCardParams(CardParameters kadeCardParams)
        {
            // Hours only: 18:45 is written as 18:00, the same pattern SetCardParams parses.
            string format = "dd-MM-yy HH:00";
            try
            {
                kadeCardParams.UsingEndDate = (chkBoxUseEndDate.IsChecked.Value) ? YES : NO;
                long cardNumber = 1;
                // Text that is not a whole number skips this check and leaves CardNumber as it
                // was. Zero, such as the thirteen-zero default, counts as empty. A valid number is
                // stored as typed, leading zeros included.
                if (Int64.TryParse(nTextBox_CardNumber.Value, out cardNumber))
                {
                    if (cardNumber <= MAXCARDNUMBER)
                    {
                        if (cardNumber > 0)
                        {
                            kadeCardParams.CardNumber = this.nTextBox_CardNumber.Value;
                        }
                        else
                        {
                            MessageWindow.Show(Translation.dictionary.Instance["Card number cannot be empty"], MessageBoxButton.OK);
                            return false;
                        }
                    }
                    else
                    {
                        MessageWindow.Show(Translation.dictionary.Instance["Card number cannot be larger than"] + " " + MAXCARDNUMBER.ToString(), MessageBoxButton.OK);
                        return false;
                    }
                }
                kadeCardParams.UserName = this.nTextBox_UserName.Value;
                if (kadeCardParams.UserName == "")
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Write user name"], MessageBoxButton.OK);
                    return false;
                }

                kadeCardParams.WaitForKeypad = (chkBoxWaitForKeypad.IsChecked.Value) ? YES : NO;
                // The PIN is read even when keypad entry is off; the field is then empty because
                // DisableKeypadCode cleared it.
                kadeCardParams.KeypadCode = this.nTextBox_PIN.Password;
                if (chkBoxWaitForKeypad.IsChecked.Value && kadeCardParams.KeypadCode.Length < 6)
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Pin code is too short"], MessageBoxButton.OK);
                    return false;
                }

                // An index of -1 (no selection) wraps to 255 in this unchecked cast.
                kadeCardParams.Gender = (byte)this.cBGender.SelectedIndex;


                // Written even when no end date is used; UsingEndDate tells whether it counts.
                kadeCardParams.EndDate = this.timeControlTo.Value.ToString(format);
                kadeCardParams.DateOfBirth = this.timeControlBirth.Value.ToString("dd-MM-yy");
                kadeCardParams.CardState = GetCardState((string)this.cBCardState.SelectedValue);
                kadeCardParams.WaitForKeypad = (chkBoxWaitForKeypad.IsChecked.Value) ? YES : NO;
                kadeCardParams.PermitDismissSecurity = chkBoxPermitDismissSecurity.IsChecked.Value;
                kadeCardParams.FirstCard = this.chkBoxFirstCard.IsChecked.Value;
                kadeCardParams.Code = this.nTextBox_UserCode.Value;
                // A department combo without a selection stores "".
                kadeCardParams.Department = cBDepartment.SelectedValue == null ? "" : (string)cBDepartment.SelectedValue;
                // The position in cBAccessGroup is stored as the id, and SetCardParams sets
                // SelectedIndex from it, so the two only agree while the server list keeps its
                // order.
                kadeCardParams.CardAccessGroupId = this.cBAccessGroup.SelectedIndex;
                if (kadeCardParams.CardAccessGroupId < 0)
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Select access group"], MessageBoxButton.OK);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("KaDe GetCardParams: ", ex);
                return false;
            }
        }
        /// <summary>
        /// Shows a card in the form, or the defaults for a new card when given null. Returns false
        /// only when an exception was logged.
        /// </summary>
        private bool SetCardParams(CardParameters kadeCardParams)
        {
            try
            {
                if (kadeCardParams != null)
                {
                    DateTime endDate = new DateTime();
                    DateTime birthDate = new DateTime();
                    // Set first: if the Unchecked handler runs, it forces VALID, which the state
                    // computed below then replaces.
                    this.chkBoxUseEndDate.IsChecked = (kadeCardParams.UsingEndDate == YES);
                    this.nTextBox_CardNumber.Value = kadeCardParams.CardNumber;
                    this.nTextBox_UserName.Value = kadeCardParams.UserName;
                    // A null EndDate leaves the picker on its previous value; text that does not
                    // parse sets DateTime's default, year 1.
                    if (kadeCardParams.EndDate != null)
                    {
                        if (DateTime.TryParseExact(kadeCardParams.EndDate, "dd-MM-yy HH:00",
                                                    CultureInfo.InvariantCulture, DateTimeStyles.None, out endDate))
                        {
                            timeControlTo.Value = endDate;
                        }
                        else
                        {
                            timeControlTo.Value = new System.DateTime();
                        }
                    }
                    if (kadeCardParams.DateOfBirth != null)
                    {
                        if (DateTime.TryParseExact(kadeCardParams.DateOfBirth, "dd-MM-yy",
                                                    CultureInfo.InvariantCulture, DateTimeStyles.None, out birthDate))
                        {
                            timeControlBirth.Value = birthDate;
                        }
                        else
                        {
                            timeControlBirth.Value = new System.DateTime();
                        }
                    }

                    // The state is recomputed, not taken from the server: VALID when no end date
                    // is used, when the end day is after today, or when it is today and its hour
                    // is later than now. With an end date of today 18:00, the card is VALID at
                    // 17:30 and EXPIRED at 18:10. When EndDate was null, endDate keeps hour 0. The
                    // result is also written back into kadeCardParams.
                    if ((kadeCardParams.UsingEndDate == "0") || (this.timeControlTo.Value.Date > DateTime.Now.Date) ||
                         ((this.timeControlTo.Value.Date == DateTime.Now.Date) && (endDate.Hour > DateTime.Now.Hour)))
                    {
                        kadeCardParams.CardState = "VALID";
                        this.cBCardState.SelectedValue = Translation.dictionary.Instance["VALID"];
                    }
                    else
                    {
                        kadeCardParams.CardState = "EXPIRED";
                        this.cBCardState.SelectedValue = Translation.dictionary.Instance["EXPIRED"];
                    }
                    // The PIN is written after the box is checked, because
                    // chkBoxWaitForKeyPad_Checked, when it runs, fills the field with PINFORMAT.
                    this.chkBoxWaitForKeypad.IsChecked = (kadeCardParams.KeypadCode != "");
                    this.nTextBox_PIN.Password = kadeCardParams.KeypadCode;
                    this.cBAccessGroup.SelectedIndex = kadeCardParams.CardAccessGroupId;
                    this.cBDepartment.SelectedValue = kadeCardParams.Department;
                    this.nTextBox_UserCode.Value = kadeCardParams.Code;
                    this.chkBoxFirstCard.IsChecked = kadeCardParams.FirstCard;
                    this.chkBoxPermitDismissSecurity.IsChecked = kadeCardParams.PermitDismissSecurity;
                    this.cBGender.SelectedIndex = kadeCardParams.Gender;
                }
                else
                {
                    // Defaults for a new card: the thirteen-zero number, VALID, access group index
                    // 1, empty department, all boxes unchecked, end and birth dates at midnight
                    // tomorrow, and the first gender entry.
                    this.chkBoxUseEndDate.IsChecked = false;
                    this.chkBoxUseEndDate.IsChecked = false;
                    this.nTextBox_CardNumber.Value = CARDNUMBERFORMAT;
                    this.nTextBox_UserName.Value = "";
                    this.cBCardState.SelectedValue = Translation.dictionary.Instance["VALID"];
                    this.nTextBox_PIN.Password = "";
                    this.cBAccessGroup.SelectedIndex = 1;
                    this.cBDepartment.SelectedValue = "";
                    this.nTextBox_UserCode.Value = "";
                    this.chkBoxFirstCard.IsChecked = false;
                    this.chkBoxWaitForKeypad.IsChecked = false;
                    this.chkBoxPermitDismissSecurity.IsChecked = false;
                    timeControlTo.Value = DateTime.Now.Date.AddDays(1);
                    timeControlBirth.Value = DateTime.Now.Date.AddDays(1);
                    cBGender.SelectedIndex = 0;
                }
                return true;
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("KaDe SetCardParams: ", ex);
                return false;
            }
        }
        private void DisableEndDate()
        {
            this.timeControlTo.IsEnabled = false;
        }
        private void EnableEndDate()
        {
            this.timeControlTo.IsEnabled = true;
        }
        private void LoadPhoto(string path)
        {
            // The image is loaded through CachedBitmapImages.FromFile from the full path.
            BitmapImage bmp = CachedBitmapImages.FromFile(path);
            imgPhoto.Source = bmp;
        }


        /// <summary>
        /// Clears the grid and asks the server for this KaDe's cards; ReadCardsFromServer fills the
        /// grid afterwards. The card to reselect is remembered, and both find boxes are emptied.
        /// </summary>
        private void LoadCards()
        {
            dataGridCards.ItemsSource = null;
            if (this.currentKaDe != null)
            {
                StartReadingCardsFromServer(this.currentKaDe.Id);
            }
            // With the grid emptied just above, this usually takes the number from the text box.
            SetActualCardNumber();
            txtBoxFindCardNumber.Text = "";
            txtBoxFindUserName.Text = "";
        }
        private void StartReadingCardsFromServer(long id)
        {
            ClientSide.Instance.GetCards(id);
        }
        /// <summary>
        /// May be called from any thread; off the UI thread it queues itself with Send priority and
        /// returns. A null list leaves the grid empty.
        /// </summary>
        public void ReadCardsFromServer(List<Person> cardsPersons)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Send,
                    new DelReadCardsFromServer(ReadCardsFromServer), cardsPersons);
            }
            else if (cardsPersons != null)
            {
                // Only cards whose ACParentId equals this KaDe's id are listed, sorted by MyCard's
                // own ordering.
                myCards.Clear();
                foreach (Person person in cardsPersons)
                {
                    foreach (ACCard card in person.Cards)
                    {
                        if (card.ACParentId == this.currentKaDe.Id)
                        {
                            myCards.Add(new MyCard(card.Name, card.CardNb));
                        }
                    }
                }
                myCards.Sort();
                dataGridCards.ItemsSource = myCards;
                // A non-empty list always ends with a card selected and loaded.
                SelectActualCard();
            }

        }
        /// <summary>
        /// Prefers the grid's selected card; otherwise it parses the number field, which drops
        /// leading zeros, so "0000000012345" becomes "12345". Text that does not parse gives "",
        /// and SelectActualCard then falls back to the first row.
        /// </summary>
        private void SetActualCardNumber()
        {
            MyCard myCard = (MyCard)dataGridCards.SelectedValue;
            if (myCard != null)
            {
                actualCardNumber = myCard.CardNb;
            }
            else
            {
                try
                {
                    actualCardNumber = Int64.Parse(nTextBox_CardNumber.Value).ToString();
                }
                catch (Exception)
                {

                    actualCardNumber = "";
                }
            }
        }
        /// <summary>
        /// Selects the card that matches actualCardNumber, or else the first row, then labels the
        /// button Modify and loads the card with ReadCard. An empty list changes nothing, so the
        /// form keeps what it showed.
        /// </summary>
        private void SelectActualCard()
        {
            if (myCards.Count > 0)
            {
                bool turnToTop = true;
                if (!string.IsNullOrEmpty(actualCardNumber))
                {
                    MyCard card = myCards.FirstOrDefault(c => c.CardNb == actualCardNumber);
                    if (card != null)
                    {
                        dataGridCards.ScrollIntoView(card);
                        dataGridCards.SelectedItem = card;
                        turnToTop = false;
                    }
                }
                if (turnToTop)
                {
                    dataGridCards.ScrollIntoView(myCards[0]);
                    dataGridCards.SelectedItem = myCards[0];
                }
                buttonSave.Content = Translation.dictionary.Instance["Modify"];
                ReadCard();
            }
        }
        /// <summary>
        /// Deletes the selected card after the user answers Yes. result stays 0 when nothing is
        /// selected or the answer is No. Here -2 means a connection problem, unlike HandleError's
        /// -2.
        /// </summary>
        private void buttonDeleteCard_Click(object sender, RoutedEventArgs e)
        {
            int result = 0;
            MyCard myCard = (MyCard)dataGridCards.SelectedValue;
            if (myCard != null && MessageWindow.Show(Translation.dictionary.Instance["Are you sure you want to delete this card ?"],
                Translation.dictionary.Instance["TORLAREN"], MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                result = MessagesSender.Instance.DeleteCard(this.currentKaDe.Id, myCard.CardNb);
            }
            if (result == -2)
            {
                MessageWindow.Show(Translation.dictionary.Instance["Can't delete card. Connection problem."], MessageBoxButton.OK);
            }
            else
            {
                // The form is reset when a delete returns 1 and the list had a single row; the
                // list itself is reloaded by CardDeletedKaDe.
                if (result == 1 && dataGridCards.Items.Count == 1)
                {
                    SetDefaultPersonData();
                }
            }
        }
        private void buttonAddCard_Click(object sender, RoutedEventArgs e)
        {

            SetDefaultPersonData();

        }
        /// <summary>
        /// Puts the form into create mode: clears the selection and the photo, unlocks the number
        /// field, empties filename and labels the button Create.
        /// </summary>
        private void SetDefaultPersonData()
        {
            this.dataGridCards.SelectedIndex = -1;
            this.SetCardParams(null);
            this.imgPhoto.Source = null;
            this.txtBlockPhoto.Text = Translation.dictionary.Instance["Load photo"];
            this.isModifyingCard = false;
            this.nTextBox_CardNumber.IsEnabled = true;
            this.filename = "";
            this.buttonSave.Content = Translation.dictionary.Instance["Create"];
            cBGender.SelectedIndex = 0;
        }
        private void butttonRefreshCards_Click(object sender, RoutedEventArgs e)
        {
            LoadCards();
        }
        /// <summary>
        /// Selects the first card whose name contains the text, ignoring case; no match keeps the
        /// current selection, and an empty search matches the first row.
        /// </summary>
        private void txtBoxFindUserName_Changed(object sender, TextChangedEventArgs e)
        {
            string search = txtBoxFindUserName.Text;
            var card = myCards.Where(c => c.Name.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0).FirstOrDefault();
            if (card != null)
            {
                dataGridCards.ScrollIntoView(card);
                dataGridCards.SelectedValue = card;
            }

        }
        /// <summary>
        /// Same as the name search but on card numbers as text, so "1234" also matches
        /// "0000001234".
        /// </summary>
        private void txtBoxFindCardNumber_Changed(object sender, TextChangedEventArgs e)
        {
            string search = txtBoxFindCardNumber.Text;
            var card = myCards.Where(c => c.CardNb.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0).FirstOrDefault();
            if (card != null)
            {
                dataGridCards.ScrollIntoView(card);
                dataGridCards.SelectedValue = card;
            }
        }
        private void dataGridCards_Loaded(object sender, EventArgs e)
        {
            LoadCards();
        }



        /// <summary>
        /// Returns true only when the form differs from kadeCardParams, the photo changed, or a
        /// save did not go through, and
        /// the user chose Yes; the caller then saves. Reading the form here can show the same
        /// validation messages as a save.
        /// </summary>
        private bool SaveCardIfChanged()
        {
            try
            {
                // Compares only after a card has been read. The result of GetCardParams is
                // ignored, so a form that fails validation is still compared, and its messages
                // still appear.
                if (kadeCardParams != null && kadeCardParams.CardNumber != null)
                {
                    GetCardParams(newKaDeCardParams);
                    // A non-zero CompareKaDe result means the form differs from the card last
                    // read.
                    if (newKaDeCardParams.CompareKaDe(kadeCardParams) != 0 || newPhotoLoaded || pendingFormChanges)
                    {
                        if (MessageWindow.Show(Translation.dictionary.Instance["Do you want to save changes?"], "",
                                               MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            return true;
                        }
                        return false;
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
        /// When an existing card is shown, a Yes to the prompt saves the form, which still holds
        /// the previous card, and that save reloads the list; a No drops the edits and reads the
        /// newly selected card. In create mode the selection just loads the card.
        /// </summary>
        private void dataGridCards_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isModifyingCard)
            {
                if (SaveCardIfChanged())
                {
                    buttonSave_Click(sender, e);
                }
                else
                {
                    ReadCard();
                }
            }
            else
            {
                ReadCard();
            }
        }
        private void imgPhoto_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        /// <summary>
        /// Converts any picked image to JPEG as Photo.jpg in the application folder and shows it;
        /// SendPhoto uploads it at the next save. On any failure filename goes back to its previous
        /// value and an error is shown.
        /// </summary>
        private void buttonImage_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog fDialog = new System.Windows.Forms.OpenFileDialog();
            fDialog.DefaultExt = ".jpg";
            fDialog.Filter = Translation.dictionary.Instance["Photo"] + " (.bmp;.gif;.jpg;.png;.tif)|*.bmp;*.gif;*.jpg;*.png;*.tif";
            if (fDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string previousFilename = filename;
                try
                {
                filename = System.AppDomain.CurrentDomain.BaseDirectory + "Photo.jpg";
                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }
                // The source file is read fully into memory, so System.Drawing decodes it from a
                // stream rather than from the picked file.
                using (System.IO.MemoryStream memory = new System.IO.MemoryStream(File.ReadAllBytes(fDialog.FileName)))
                {
                    using (Image rawImage = Image.FromStream(memory))
                    {
                        rawImage.Save(filename, System.Drawing.Imaging.ImageFormat.Jpeg);
                    }
                }
                LoadPhoto(filename);
                newPhotoLoaded = true;
                // The hint text shows only while no image is displayed.
                txtBlockPhoto.Text = imgPhoto.Source == null ? Translation.dictionary.Instance["Load photo"] : "";
                }
                catch (Exception ex)
                {
                    filename = previousFilename;
                    LogsTools.AddErrorToFileWithInnerExceptions("buttonImage_Click (KaDe card):", ex);
                    MessageWindow.Show(Translation.dictionary.Instance["Error"], MessageBoxButton.OK);
                }
            }
        }
        /// <summary>
        /// Removes the shown photo and the local Panels copy for the current person. filename
        /// becomes "", so SendPhoto sends nothing, and newPhotoLoaded makes the removal count for
        /// SaveCardIfChanged.
        /// </summary>
        private void buttonImage_RightClick(object sender, RoutedEventArgs e)
        {
            if (imgPhoto.Source != null)
            {
                if (MessageWindow.Show(Translation.dictionary.Instance["Are you sure you want to delete this photo ?"],
                    MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    txtBlockPhoto.Text = Translation.dictionary.Instance["Load photo"];
                    imgPhoto.Source = null;
                    filename = System.AppDomain.CurrentDomain.BaseDirectory + "Panels\\" + kadeCardParams.PersonId.ToString() + ".jpg";
                    if (File.Exists(filename))
                    {
                        File.Delete(filename);
                    }
                    filename = "";
                    newPhotoLoaded = true;
                }
            }
        }
        private Image GetImage(byte[] byteArray)
        {
            using (System.IO.MemoryStream memory = new System.IO.MemoryStream(byteArray))
            {
                return Image.FromStream(memory);
            }
        }
        /// <summary>
        /// Reloads Readers.xml, offers the current app objects that are KaDeDoorBase in
        /// ReaderListWindow, and writes readers back to Readers.xml after the dialog closes. With
        /// no app objects, nothing is shown or saved.
        /// </summary>
        private void buttonReaders_Click(object sender, RoutedEventArgs e)
        {
            List<Door> doors = new List<Door>();

            readers = Loader.Load<List<Door>>(Loader.ConfigurationDirectory + "Readers.xml", null);
            if (readers == null)
            {
                readers = new List<Door>();
            }

            List<AppObject> aol = ClientSide.Instance.CurrentAppObjects;
            if (aol != null)
            {
                foreach (AppObject ao in aol)
                {
                    if (ao is KaDeDoorBase)
                    {
                        // A KaDeDoorBase that is not a Door becomes null through the 'as' cast and
                        // is added as null.
                        doors.Add(ao as Door);
                    }
                }
                ReaderListWindow rlw = new ReaderListWindow(doors, readers);

                rlw.ShowDialog();
                if (readers != null)
                {
                    Loader.Save<List<Door>>(Loader.ConfigurationDirectory + "Readers.xml", readers, null, true);
                }
            }
        }
        private void chkBoxUseEndDate_Checked(object sender, RoutedEventArgs e)
        {
            EnableEndDate();
        }
        /// <summary>
        /// Turning the end date off always makes the card VALID.
        /// </summary>
        private void chkBoxUseEndDate_Unchecked(object sender, RoutedEventArgs e)
        {
            DisableEndDate();
            cBCardState.SelectedValue = Translation.dictionary.Instance["VALID"];
        }
        private void chkBoxWaitForKeyPad_Checked(object sender, RoutedEventArgs e)
        {
            EnableKeypadCode();
        }
        private void chkBoxWaitForKeyPad_Unchecked(object sender, RoutedEventArgs e)
        {
            DisableKeypadCode();
        }
        /// <summary>
        /// Any end date from today on gives VALID and an earlier one gives EXPIRED; the hour plays
        /// no part here, unlike in SetCardParams.
        /// </summary>
        private void timeControlTo_DateChanged(object sender, CalendarDateChangedEventArgs e)
        {
            if ((timeControlTo.Value.Date >= DateTime.Now.Date) || ((timeControlTo.Value.Date == DateTime.Now.Date) && timeControlTo.Value.Hour > DateTime.Now.Hour))
            {
                cBCardState.SelectedValue = Translation.dictionary.Instance["VALID"];
            }
            else
            {
                cBCardState.SelectedValue = Translation.dictionary.Instance["EXPIRED"];
            }
        }
        /// <summary>
        /// Tab is let through so focus can move; every other key goes through the overwrite editor,
        /// which accepts only digits inside the six PIN positions.
        /// </summary>
        private void nTextBox_PIN_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!(e.Key == Key.Tab))
            {
                string strKey;
                int pos;
                string lastText;
                this.PrepareNTextBox(sender, out strKey, out pos, out lastText, e);
                this.HandleFormats(nTextBox_PIN, CardsPINFormats.DecFormat, PINFORMAT, strKey, pos, lastText, e);
            }
        }
        /// <summary>
        /// The same editor for the card number, with thirteen positions.
        /// </summary>
        private void nTextBox_CardNumber_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!(e.Key == Key.Tab))
            {
                string strKey;
                int pos;
                string lastText;
                this.PrepareNTextBox(sender, out strKey, out pos, out lastText, e);
                this.HandleFormats(nTextBox_CardNumber, CardsPINFormats.DecFormat, CARDNUMBERFORMAT, strKey, pos, lastText, e);
            }
        }
        /// <summary>
        /// An emptied PIN is what GetCardParams then stores as the keypad code, and SetCardParams
        /// shows an empty code as keypad entry turned off.
        /// </summary>
        private void DisableKeypadCode()
        {
            nTextBox_PIN.Password = "";
            nTextBox_PIN.IsEnabled = false;
        }
        /// <summary>
        /// Fills six zeros because typing only overwrites existing characters; this default also
        /// passes the six-character check in GetCardParams.
        /// </summary>
        private void EnableKeypadCode()
        {
            nTextBox_PIN.IsEnabled = true;
            nTextBox_PIN.Password = PINFORMAT;
        }

        /// <summary>
        /// Each focus handler stores the control's current brush in oldBorderBrush and paints it
        /// green; the matching lost-focus handler puts the stored brush back.
        /// </summary>
        private void TextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            TextBox txtB = e.Source as TextBox;
            oldBorderBrush = txtB.BorderBrush;
            txtB.BorderBrush = Brushes.Green;
        }
        private void TextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txtB = e.Source as TextBox;
            txtB.BorderBrush = oldBorderBrush;
        }
        private void NTextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            NTextBox txtB = e.Source as NTextBox;
            oldBorderBrush = txtB.BorderBrush;
            txtB.BorderBrush = Brushes.Green;
        }
        private void NTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            NTextBox txtB = e.Source as NTextBox;
            txtB.BorderBrush = oldBorderBrush;
        }
        private void NComboBoxGotFocus(object sender, RoutedEventArgs e)
        {
            NComboBox txtB = e.Source as NComboBox;
            oldBorderBrush = txtB.BorderBrush;
            txtB.BorderBrush = Brushes.Green;
        }
        private void NComboBoxLostFocus(object sender, RoutedEventArgs e)
        {
            NComboBox txtB = e.Source as NComboBox;
            txtB.BorderBrush = oldBorderBrush;
        }
        /// <summary>
        /// Check boxes are marked through Background instead of the border.
        /// </summary>
        private void CheckBoxGotFocus(object sender, RoutedEventArgs e)
        {
            CheckBox txtB = e.Source as CheckBox;
            oldBorderBrush = txtB.Background;
            txtB.Background = Brushes.Green;
        }
        private void CheckBoxLostFocus(object sender, RoutedEventArgs e)
        {
            CheckBox txtB = e.Source as CheckBox;
            txtB.Background = oldBorderBrush;
        }
        private void ButtonGotFocus(object sender, RoutedEventArgs e)
        {
            Button txtB = e.Source as Button;
            oldBorderBrush = txtB.BorderBrush;
            txtB.BorderBrush = Brushes.Green;
        }
        private void ButtonLostFocus(object sender, RoutedEventArgs e)
        {
            Button txtB = e.Source as Button;
            txtB.BorderBrush = oldBorderBrush;
        }
        private void TimeControlGotFocus(object sender, RoutedEventArgs e)
        {
            TimeControl txtB = e.Source as TimeControl;
            oldBorderBrush = txtB.BorderBrush;
            txtB.BorderBrush = Brushes.Green;
        }
        private void TimeControlLostFocus(object sender, RoutedEventArgs e)
        {
            TimeControl txtB = e.Source as TimeControl;
            txtB.BorderBrush = oldBorderBrush;
        }

        /// <summary>
        /// Loads the selected grid card from the server into the form and fetches its photo. The
        /// flags are reset before the selection check, so edit mode is set even when no row is
        /// selected. An error code is shown, but the returned values still go to the form; a null
        /// reply shows a message and resets the form to defaults. Exceptions end the method without
        /// a message.
        /// </summary>
        private void ReadCard()
        {
            try
            {
                newPhotoLoaded = false;
                pendingFormChanges = false;
                isModifyingCard = true;
                nTextBox_CardNumber.IsEnabled = false;
                filename = "";

                MyCard myCard = dataGridCards.SelectedValue as MyCard;
                if (this.currentKaDe != null && myCard != null)
                {
                    kadeCardParams = MessagesSender.Instance.GetCard(this.currentKaDe.Id, myCard.CardNb);
                    if (kadeCardParams != null)
                    {
                        if (kadeCardParams.ErrorCode != 0)
                        {
                            HandleError(kadeCardParams.ErrorCode);
                        }

                    }
                    else
                    {
                        MessageWindow.Show(Translation.dictionary.Instance["Error in communication with server."], MessageBoxButton.OK);
                    }

                    SetCardParams(kadeCardParams);

                    if (kadeCardParams != null)
                    {
                        // The Panels folder must exist before a server copy can be stored there,
                        // and any earlier local copy is removed before the download.
                        string picturepath = System.AppDomain.CurrentDomain.BaseDirectory +  "Panels\\";
                        if (!Directory.Exists(picturepath))
                        {
                            Directory.CreateDirectory(picturepath);
                        }
                        filename = System.AppDomain.CurrentDomain.BaseDirectory + "Panels\\" + kadeCardParams.PersonId.ToString() + ".jpg";
                        if (File.Exists(filename))
                        {
                            File.Delete(filename);
                        }
                        // Called with the path relative to the application folder, while LoadPhoto
                        // gets the full path built above.
                        if (Panel.TryToGetFileFromServer("Panels\\" + kadeCardParams.PersonId.ToString() + ".jpg"))
                        {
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

                    txtBlockPhoto.Text = imgPhoto.Source == null ? Translation.dictionary.Instance["Load photo"] : "";
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// In create mode only, a swiped card from a reader listed in readers resets the form to
        /// defaults and then puts the swiped number in the number field.
        /// </summary>
        private void CardNumberChanged(object sender, EventArgs e)
        {
            if (!isModifyingCard)//kad se radi o novoj kartici
            {
                foreach (Door door in readers)
                {
                    if (door.Id == Visualization.Instance.ReaderId)
                    {
                        SetCardParams(null);
                        this.nTextBox_CardNumber.Value = Visualization.Instance.sCardNumber;
                    }
                }
            }
        }
        private void CardDeletedKaDe(object sender, EventArgs e)
        {
            LoadCards();
        }
        private void CardDeletedErrorKaDe(object sender, EventArgs e)
        {
            // Each error event passes a fixed code, so its message comes from the matching case in
            // HandleError.
            HandleError((-3));
        }
        private void CardAddSendErrorKaDe(object sender, EventArgs e)
        {
            HandleError((-5));
        }
        private void CardModifySendErrorKaDe(object sender, EventArgs e)
        {
            HandleError((-6));
        }
        private void CardDeleteSendErrorKaDe(object sender, EventArgs e)
        {
            HandleError((-7));
        }
        /// <summary>
        /// Initial state for the number and keypad controls, with the PIN emptied and disabled.
        /// </summary>
        private void SetCardFormatControls()
        {
            this.nTextBox_CardNumber.Value = CARDNUMBERFORMAT;
            this.chkBoxWaitForKeypad.IsChecked = false;
            DisableKeypadCode();
        }
        /// <summary>
        /// Reads the caret position and current text, clears any selection, and turns the pressed
        /// key into text. Top-row and numpad digits both become "0" to "9", so 7 from either row
        /// gives "7". Left and Right jump onto a ":" next to the caret and return early.
        /// </summary>
        private void PrepareNTextBox(object sender, out string strKey, out int pos, out string lastText, KeyEventArgs e)
        {
            pos = (sender as NTextBox).SelectionStart;
            (sender as NTextBox).SelectionLength = 0;
            lastText = (sender as NTextBox).Value;
            // tmp is the next index and prev the previous one, each clamped to the bounds of the
            // text.
            int tmp = pos + 1;

            if (tmp > lastText.Length - 1)
                tmp = lastText.Length - 1;
            int prev = pos - 1;
            if (prev < 0)
                prev = 0;


            strKey = new KeyConverter().ConvertToString(e.Key);

            int keyCode = KeyInterop.VirtualKeyFromKey(e.Key);
            int zeroKey = KeyInterop.VirtualKeyFromKey(Key.D0);
            int nineKey = KeyInterop.VirtualKeyFromKey(Key.D9);
            int numZeroKey = KeyInterop.VirtualKeyFromKey(Key.NumPad0);
            int numNineKey = KeyInterop.VirtualKeyFromKey(Key.NumPad9);

            if ((keyCode >= numZeroKey) && (keyCode <= numNineKey))
                strKey = (keyCode - numZeroKey).ToString();

            if ((keyCode >= zeroKey) && (keyCode <= nineKey))
                strKey = (keyCode - zeroKey).ToString();

            if (e.Key == Key.Left)
                if (lastText.Substring(prev, 1) == ":")
                {
                    (sender as NTextBox).SelectionStart = prev;
                    return;
                }
            if (e.Key == Key.Right)
                if (lastText.Substring(tmp, 1) == ":")
                {
                    (sender as NTextBox).SelectionStart = tmp;
                    return;
                }

        }
        /// <summary>
        /// Both the card number and the PIN field end up in HandleDecFormat.
        /// </summary>
        private void HandleFormats(object sender, CardsPINFormats cardPINFormat, string strFormat, string strKey, int pos, string lastText, KeyEventArgs e)
        {
            this.HandleDecFormat(sender, strFormat, strKey, pos, lastText, e);
        }
        private void ReplaceChar(object sender, string strFormat, string strKey, int pos, string lastText, KeyEventArgs e)
        {
            (sender as NTextBox).Value = lastText.Substring(0, pos) + strKey.ToUpper() + lastText.Substring(pos + 1, lastText.Length - pos - 1);
            // Overwrites the character at pos, keeping the text length, and moves the caret one
            // place right, or two when the next character is ":". Example: "000000" with the caret
            // at 2 and key 5 gives "005000" with the caret at 3. Marking the event handled stops
            // the box from inserting the key as well.
            int tmp = pos + 1;
            if ((tmp < strFormat.Length) && (lastText.Substring(tmp, 1) == ":"))
                pos = tmp;
            (sender as NTextBox).SelectionStart = pos + 1;
            e.Handled = true;
        }
        private void HandleDecFormat(object sender, string strFormat, string strKey, int pos, string lastText, KeyEventArgs e)
        {
            // A digit inside the format length overwrites. Any other key except Left and Right is
            // swallowed, so Backspace, Delete and letters do nothing. With the caret after the
            // last of the 13 digits, pos is 13 and typing is ignored.
            if (Char.IsDigit(strKey[0]) && (pos < strFormat.Length))
            {
                this.ReplaceChar(sender, strFormat, strKey, pos, lastText, e);
                return;
            }
            else
            {
                if (!((e.Key == Key.Left) || (e.Key == Key.Right)))
                {
                    e.Handled = true;
                }
            }
        }
    }
}
