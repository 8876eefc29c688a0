/*
 * Edits a Unite phone group's name and phone number in a property form, with the number kept as
 * text. Both constructors register the phone-number rule and a change handler, and the one that
 * takes a group also loads and checks its values. Every change to PhoneNumber reruns
 * ValidatePhone, which rejects empty text, "0", and numbers already held by other phone devices in
 * AppObjects. GetNewAppObject writes the edited values back onto the group held in MainObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using Translation;
using Utilities;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// A ViewModel for Ascom Unite Phone Group Property
    /// </summary>
    class AscomUnitePhoneGroupPropViewModel : BasePropControlViewModel
    {
        /// <summary>
        /// The starting value "1" passes both the empty check and the zero check in ValidatePhone.
        /// </summary>
        string phoneNumber = "1";
        /// <summary>
        /// c-tor
        /// </summary>
        /// <param name="n"></param>
        /// <param name="v"></param>
        /// <param name="objs"></param>
        public AscomUnitePhoneGroupPropViewModel(INavigator n, ITorlaren v, List<AppObject> objs) : base(n, v, objs)
        {
            // Without this handler, edits to PhoneNumber would not be checked again.
            AddRule(nameof(PhoneNumber), () => ValidatePhone());
            PropertyChanged += OnPropChanged;
        }
        /// <summary>
        /// C-tor with Ascom Unite Phone Group instance
        /// </summary>
        /// <param name="n"></param>
        /// <param name="v"></param>
        /// <param name="objs"></param>
        /// <param name="ph"></param>
        public AscomUnitePhoneGroupPropViewModel(INavigator n, ITorlaren v, List<AppObject> objs,UnitePhoneGroup ph) : base(n, v, objs)
        {
            // The rule and handler are set up before any values are assigned, so the assignment
            // below is already validated through OnPropChanged.
            AddRule(nameof(PhoneNumber), () => ValidatePhone());
            PropertyChanged += OnPropChanged;
            MainObject = ph;
            Name = ph.Name;
            // A stored "0" is shown as "1" because ValidatePhone rejects "0". For example, a group
            // saved with 0 opens with 1. Both ph and its number must be non-null.
            PhoneNumber = ph.PhoneNumber.ToString()=="0" ? "1" : ph.PhoneNumber.ToString();
            // Runs the rule once more directly, so the loaded number is checked even if setting it
            // raised no change.
            Validate(nameof(PhoneNumber));
        }
        /// <summary>
        /// Occures when property value is changed
        /// </summary>
        void OnPropChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Base handling runs first. Then any PhoneNumber change is checked again, so typing
            // "0" shows the zero message.
            OnPropertyNameChanged(sender, e);
            switch (e.PropertyName)
            {
                case nameof(PhoneNumber):
                    Validate(nameof(PhoneNumber));
                    break;
            }
        }
        /// <summary>
        /// Initialise data context
        /// </summary>
        public override void InitData()
        {
            base.InitData();
            // Only a new item (no MainObject) is reset to "1". An edited item keeps the number the
            // constructor loaded.
            if (MainObject == null)
                PhoneNumber = "1";
        }
        /// <summary>
        /// Gets the new AppObject
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public override T GetNewAppObject<T>()
        {            
           ((UnitePhoneGroup)MainObject).Name = Name;
           ((UnitePhoneGroup)MainObject).PhoneNumber = PhoneNumber;
           // MainObject must be a UnitePhoneGroup, or the cast throws. The same instance is
           // returned, or null if it cannot be converted to T.
           return MainObject as T;
        }
        /// <summary>
        /// validate phone number
        /// </summary>
        /// <returns></returns>
        public RuleResult ValidatePhone()
        {
            RuleResult res = null;
            try
            {
                // Checks run in order and the first failure wins: empty, then the exact text "0",
                // then duplicates. Because the zero check compares text, "00" passes it.
                if (string.IsNullOrEmpty(PhoneNumber))
                    res = new RuleResult(dictionary.Instance["Field cannot be empty"]);
                else if (PhoneNumber == "0")
                    res = new RuleResult(dictionary.Instance["Phone number must be bigger than zero"]);
                else if (AppObjects !=null)
                {
                    var results = AppObjects?.Where(x => x is IPhoneDevice && ((IPhoneDevice)x).PhoneNumber == PhoneNumber);
                    // When an existing item is edited, its own Id is skipped, so keeping its
                    // number is valid. For example, editing Id 5 with "200" fails only if another
                    // device also has "200". For a new item, any match fails.
                    var result = MainObject == null ? results?.FirstOrDefault() : results?.Where(x => x.Id != MainObject.Id).FirstOrDefault();
                    if (result != null)
                        res = new RuleResult(dictionary.Instance["Phone number is already in use"]);
                    else
                        res = RuleResult.Valid;
                }
                else
                {
                    res = RuleResult.Valid;
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and turned into a failed rule, so validation shows an
                // error instead of throwing.
                LogsTools.AddErrorToFileWithInnerExceptions("AscomUnitePhoneGroupViewModel ValidatePhone ", ex);
                res = new RuleResult(dictionary.Instance["Error"]);                
            }
            return res;
        }
        /// <summary>
        /// Gets or sets the phone number
        /// </summary>
        public string PhoneNumber
        {
            get { return phoneNumber; }
            set { SetProperty(ref phoneNumber, value, nameof(PhoneNumber)); }
        }
        /// <summary>
        /// Gets the label for phone number field
        /// </summary>
        public string LabelPhoneNumber
        {
            get { return dictionary.Instance["Group phone number"]; }
        }
    }
}
