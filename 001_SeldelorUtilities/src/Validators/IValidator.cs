/*
 * Extends INotifyDataErrorInfo with per-property rules. AddRule returns the rule that RemoveRule
 * takes, and Validate defaults to the calling member's name.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Seldelor.Utilities.Validators
{
    public interface IValidator : INotifyDataErrorInfo
    {
        ValidationRule AddRule(String propertyName, Func<RuleResult> validation);
        void RemoveRule(ValidationRule rule);
        void RemoveRules();
        ValidationResult Validate([CallerMemberName] String propertyName = null);
    }
}
