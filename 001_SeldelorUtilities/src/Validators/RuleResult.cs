/*
 * Outcome of one rule: either valid with no messages, or invalid with exactly one message. Valid
 * hands out one shared instance. Validator compares results by reference, so a rule that returns
 * it counts as unchanged.
 */
using System;
using System.Collections.Generic;

namespace Seldelor.Utilities.Validators
{
    public class RuleResult
    {
        public RuleResult()
        {
            _isValid = true;
            _errors = s_errors;
        }

        public RuleResult(string error)
        {
            // A null message throws. _isValid keeps its default of false, so this constructor
            // always produces an invalid result.
            if (error == null)
            {
                throw new ArgumentNullException();
            }

            _errors = new string[] { error };
        }

        public static RuleResult Valid
        {
            get
            {
                return s_valid;
            }
        }

        public bool IsValid
        {
            get
            {
                return _isValid;
            }
        }

        public IEnumerable<string> Errors
        {
            get
            {
                return _errors;
            }
        }

        private static readonly RuleResult s_valid;
        private static readonly string[] s_errors;

        private readonly bool _isValid;
        private readonly IEnumerable<string> _errors;

        static RuleResult()
        {
            // s_errors must be assigned before s_valid, because the parameterless constructor
            // reads it. In the other order, Valid would carry null Errors.
            s_errors = new string[0];
            s_valid = new RuleResult();
        }
    }
}
