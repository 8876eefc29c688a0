/*
 * Pairs a property name with a function that produces a RuleResult. Validator uses rules as
 * dictionary keys, and this class does not override Equals, so a rule is matched only by the exact
 * instance AddRule returned.
 */
using System;

namespace Seldelor.Utilities.Validators
{
    public class ValidationRule
    {
        public ValidationRule(string propertyName, Func<RuleResult> validate)
        {
            if (validate == null)
            {
                throw new ArgumentNullException("validate");
            }

            _validate = validate;
            // A null name becomes an empty string, matching Validator's SanitazeName, so a rule
            // added with null is found when validating with null.
            _propertyName = (propertyName == null ? string.Empty : propertyName);
        }

        public string PropertyName
        {
            get
            {
                return _propertyName;
            }
        }

        public Func<RuleResult> Validate
        {
            get
            {
                return _validate;
            }
        }

        public static ValidationRule Empty
        {
            get
            {
                return s_empty;
            }
        }

        private static readonly ValidationRule s_empty;

        private readonly string _propertyName;

        private readonly Func<RuleResult> _validate;

        static ValidationRule()
        {
            // A rule with an empty name that always yields RuleResult.Valid. NullValidator.AddRule
            // returns it.
            s_empty = new ValidationRule(string.Empty, ValidResult);
        }

        private static RuleResult ValidResult()
        {
            return RuleResult.Valid;
        }
    }
}
