/*
 * An IValidator that never reports errors. It accepts and discards rules, always returns the
 * shared ValidationResult.Valid from Validate, and returns one shared empty array from GetErrors.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Seldelor.Utilities.Validators
{
    [Serializable]
    public class NullValidator : IValidator
    {
        /// <summary>
        /// The event's backing field is excluded from serialization, so subscribers are not
        /// serialized along with the validator.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// One empty array returned by every GetErrors call.
        /// </summary>
        private static readonly string[] s_errors;

        static NullValidator()
        {
            s_errors = new string[0];
        }

        public bool HasErrors
        {
            get
            {
                return false;
            }
        }

        public ValidationRule AddRule(string propertyName, Func<RuleResult> validation)
        {
            // Returns the shared ValidationRule.Empty rather than a new rule, so nothing
            // registered here can later be removed.
            return ValidationRule.Empty;
        }

        public IEnumerable GetErrors(string propertyName)
        {
            return s_errors;
        }

        public void RemoveRule(ValidationRule rule)
        {
        }

        public void RemoveRules()
        {
        }

        public ValidationResult Validate([CallerMemberName]string propertyName = null)
        {
            return ValidationResult.Valid;
        }

        private void OnErrorsChanged(string propertyName)
        {
            if (ErrorsChanged != null)
            {
                ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }
    }
}
