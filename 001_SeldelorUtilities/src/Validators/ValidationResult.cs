/*
 * Collects the messages of failing rules. A result is valid exactly when it holds no messages.
 */
using System.Collections.Generic;

namespace Seldelor.Utilities.Validators
{
    public class ValidationResult
    {
        public ValidationResult()
        {
            _errors = new List<string>();
        }

        public ValidationResult(IEnumerable<string> errors)
        {
            // Copies the sequence, so later changes to the source do not affect this result.
            _errors = new List<string>(errors);
        }

        /// <summary>
        /// The same instance is returned to every caller.
        /// </summary>
        public static ValidationResult Valid
        {
            get
            {
                return s_valid;
            }
        }

        public IEnumerable<string> Errors
        {
            get
            {
                return _errors;
            }
        }

        public bool IsValid
        {
            get
            {
                return _errors.Count == 0;
            }
        }

        /// <summary>
        /// Used by Validator to append each failing rule's messages.
        /// </summary>
        internal void AddErrors(IEnumerable<string> errors)
        {
            _errors.AddRange(errors);
        }

        private static readonly ValidationResult s_valid;

        private readonly List<string> _errors;

        static ValidationResult()
        {
            s_valid = new ValidationResult(new string[0]);
        }
    }
}
