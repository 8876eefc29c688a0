/*
 * Edits a Unite phone's name and phone number in a property form, with the number kept as text.
 * Both constructors register the phone-number rule and a change handler, and the one that takes a
 * phone also loads and checks its values. Every change to PhoneNumber reruns ValidatePhone, which
 * rejects empty text, "0", and numbers already held by other phone devices in AppObjects.
 * GetNewAppObject writes the edited values back onto the phone held in MainObject.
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
    /// A ViewModel for Ascom Unite Phone Property
    /// </summary>
    class AscomUnitePhonePropViewModel : BasePropControlViewModel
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
        public AscomUnitePhonePropViewModel(INavigator n, ITorlaren v, List<AppObject> objs) : base(n, v, objs)
        {
            // Without this handler, later edits to PhoneNumber would not be rechecked.
            AddRule(nameof(PhoneNumber), () => ValidatePhone());
            PropertyChanged += OnPropChanged;
        }
        /// <summary>
        /// C-tor with Ascom Unite Phone instance
        /// </summary>
        /// <param name="n"></param>
        /// <param name="v"></param>
        /// <param name="objs"></param>
        /// <param name="ph"></param>
        public AscomUnitePhonePropViewModel(INavigator n, ITorlaren v, List<AppObject> objs,UnitePhone ph) : base(n, v, objs)
        {
            // Registering the rule and handler first means that assigning PhoneNumber below
            // already triggers validation.
            AddRule(nameof(PhoneNumber), () => ValidatePhone());
            PropertyChanged += OnPropChanged;
            MainObject = ph;
            Name = ph.Name;
            // A saved number of "0" is replaced by "1", the value used for new phones. Both ph and
            // its number must be non-null.
            PhoneNumber = ph.PhoneNumber.ToString()=="0" ? "1" : ph.PhoneNumber.ToString();
            // An explicit check makes sure the loaded number is validated, whether or not the
            // setter reported a change.
            Validate(nameof(PhoneNumber));
        }
        /// <summary>
        /// Occures when property value is changed
        /// </summary>
        void OnPropChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The base handler runs first. Then PhoneNumber is revalidated on every change, so
            // clearing the field shows the empty message.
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
            // Only a phone being created, with MainObject null, is reset to "1". An edited phone
            // keeps its loaded number.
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
           ((UnitePhone)MainObject).Name = Name;
           ((UnitePhone)MainObject).PhoneNumber = PhoneNumber;
           // The cast requires MainObject to be a UnitePhone. The same instance is returned, or
           // null if it cannot be converted to T.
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
                // The first failing check decides the message: empty text, then exactly "0", then
                // a duplicate among other phone devices.
                if (string.IsNullOrEmpty(PhoneNumber))
                    res = new RuleResult(dictionary.Instance["Field cannot be empty"]);
                else if (PhoneNumber == "0")
                    res = new RuleResult(dictionary.Instance["Phone number must be bigger than zero"]);
                else if (AppObjects !=null)
                {
                    var results = AppObjects?.Where(x => x is IPhoneDevice && ((IPhoneDevice)x).PhoneNumber == PhoneNumber);
                    // The phone being edited is excluded by Id, so saving it unchanged is allowed.
                    // For example, if Id 3 holds "42", only another device with "42" causes a
                    // conflict. For a new phone, any match is a conflict.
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
                // Failures are logged and reported as an "Error" rule result rather than being
                // thrown to the caller.
                LogsTools.AddErrorToFileWithInnerExceptions("AscomUnitePhoneViewModel ValidatePhone ", ex);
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
            get { return dictionary.Instance["Phone number"]; }
        }
    }
}
