/*
 * Keeps editable copies of an ObvariaExpander's values for WPF binding. The constructor hooks its
 * own PropertyChanged, stores the expander as MainObject, copies each field and registers a rule
 * that requires a serial number. OnPropChanged forwards every change to the base handler and
 * re-runs that rule when the serial number changes. GetNewAppObject writes every value back into
 * the same expander. ExpanderNb maps to ExpanderId, and CentralUnitNumber maps to FluNumber.
 */
using Common;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Translation;

namespace Calsavex.NIS.Client
{
    internal class ObvariaExpanderPropViewModel : BasePropControlViewModel
    {
        private int _expanderNb;

        /// <summary>
        /// Starts as "0", so it is non-empty until the constructor copies the expander's
        /// SerialNumber.
        /// </summary>
        private string _expanderSerialNumber = "0";
        private int _expanderType;
        private int _CentralUnitNumber;

        private int _bypass;
        private string bypassText = "";

        public int ExpanderNb
        {
            get { return _expanderNb; }
            set
            {
                SetProperty(ref _expanderNb, value, "ExpanderNb");
            }
        }

        public string LabelExpanderNb
        {
            get { return dictionary.Instance["Number"]; }
        }

        public string ExpanderSerialNumber
        {
            get { return _expanderSerialNumber; }
            set
            {
                SetProperty(ref _expanderSerialNumber, value, "ExpanderSerialNumber");
            }
        }

        public string LabelExpanderSerialNumber
        {
            get { return dictionary.Instance["Serial number"]; }
        }

        public string ExpanderTypeText
        {
            get
            {
                // Computed again on every read from the current ExpanderType.
                return ObvariaHelper.GetExpanderTypeText(ExpanderType);
            }
        }

        public int ExpanderType
        {
            get { return _expanderType; }
            set
            {
                SetProperty(ref _expanderType, value, "ExpanderType");
            }
        }
        public string LabelExpanderType
        {
            get { return dictionary.Instance["Type"]; }
        }

        public int CentralUnitNumber
        {
            get { return _CentralUnitNumber; }
            set
            {
                SetProperty(ref _CentralUnitNumber, value, "CentralUnitNumber");
            }
        }

        public string LabelCentralUnitNumber
        {
            get { return dictionary.Instance["Central unit number"]; }
        }

        public int MaxNumber
        {
            get { return System.Int32.MaxValue; }
        }

        public int Bypass
        {
            get { return _bypass; }
            set
            {
                SetProperty(ref _bypass, value, "Bypass");
            }
        }

        public string LabelBypass
        {
            get { return dictionary.Instance["Bypass"]; }
        }

        public string BypassText
        {
            get
            {
                // Only 1 shows "Yes". Any other value, such as 0 or 2, shows "No".
                if (Bypass == 1)
                {
                    return dictionary.Instance["Yes"];
                }
                return dictionary.Instance["No"];
            }
        }

        public ObvariaExpanderPropViewModel(INavigator navigator, ITorlaren torlaren, List<AppObject> objs, ObvariaExpander exp)
            : base(navigator, torlaren, objs)
        {
            PropertyChanged += OnPropChanged;

            MainObject = exp;

            // ExpanderNb holds ExpanderId and CentralUnitNumber holds FluNumber. GetNewAppObject
            // maps them back the same way.
            ExpanderNb = exp.ExpanderId;
            ExpanderSerialNumber = exp.SerialNumber;
            ExpanderType = exp.ExpanderType;
            CentralUnitNumber = exp.FluNumber;
            Bypass = exp.Bypass;
            Name = exp.Name;

            // The rule is added after the field copies, so any Validate call made while
            // SerialNumber was being copied ran before this rule existed.
            AddRule("ExpanderSerialNumber", () => ValidateSerialNumber());
        }

        /// <summary>
        /// Copies the fields into the MainObject instance itself and returns it, without creating a
        /// copy. If T cannot hold an ObvariaExpander, "as" yields null.
        /// </summary>
        public override T GetNewAppObject<T>()
        {
            // The cast throws if MainObject is not an ObvariaExpander. Callers holding the
            // expander see the written values at once.
            ObvariaExpander exp = (ObvariaExpander)MainObject;

            exp.ExpanderId = ExpanderNb;
            exp.SerialNumber = ExpanderSerialNumber;
            exp.ExpanderType = ExpanderType;
            exp.FluNumber = CentralUnitNumber;
            exp.Bypass = Bypass;
            exp.Name = Name;

            return exp as T;
        }

        private RuleResult ValidateSerialNumber()
        {
            // Null, an empty string and whitespace-only text all fail. For example, "   " fails
            // while " A1 " passes.
            if (string.IsNullOrEmpty(_expanderSerialNumber) || string.IsNullOrWhiteSpace(_expanderSerialNumber))
            {
                return new RuleResult(dictionary.Instance["Serial number must be not empty"]);
            }
            return RuleResult.Valid;
        }

        private void OnPropChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyNameChanged(sender, e);

            // The serial number is the only property re-validated here. The other changes just
            // reach the base handler.
            if (e.PropertyName == "ExpanderSerialNumber")
            {
                Validate("ExpanderSerialNumber");
            }
        }
    }
}
