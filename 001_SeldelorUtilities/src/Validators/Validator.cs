/*
 * Implements IValidator by storing, for each property name, every registered rule together with
 * its last result. Validate reruns one property's rules, stores the new results and raises
 * ErrorsChanged when any result object changed. HasErrors and GetErrors only read stored results,
 * so they reflect the last Validate call rather than current values. Rules and the lock object are
 * not serialized, and both come back empty after deserialization.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Seldelor.Utilities.Validators
{
    [Serializable]
    public class Validator : IValidator
    {
        public Validator()
        {
            _syncRoot = new object();
            // Maps property name to each rule and the result of its last evaluation.
            _rules = new Dictionary<string, Dictionary<ValidationRule, RuleResult>>();
        }

        [field: NonSerialized]
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public bool HasErrors
        {
            get
            {
                // Combines the stored results of every property without running any rule.
                return GetResult().IsValid == false;
            }
        }

        /// <summary>
        /// Runs no rules. An unknown property gives an empty list.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            var name = SanitazeName(propertyName);
            var result = GetResult(name);
            return result.Errors;
        }

        public ValidationRule AddRule(string propertyName, Func<RuleResult> validation)
        {
            var rule = new ValidationRule(propertyName, validation);

            lock (_syncRoot)
            {
                Dictionary<ValidationRule, RuleResult> rsList;
                if (!_rules.TryGetValue(rule.PropertyName, out rsList))
                {
                    rsList = new Dictionary<ValidationRule, RuleResult>();
                    _rules.Add(rule.PropertyName, rsList);
                }

                // A new rule starts as Valid, so it counts as an error only after Validate runs
                // it. AddRule raises no ErrorsChanged. Every call creates a new rule instance, so
                // this Add never hits a duplicate key.
                rsList.Add(rule, RuleResult.Valid);
            }

            return rule;
        }

        public void RemoveRule(ValidationRule rule)
        {
            if (rule == null)
            {
                throw new ArgumentNullException();
            }

            lock (_syncRoot)
            {
                Dictionary<ValidationRule, RuleResult> rsList;
                if (_rules.TryGetValue(rule.PropertyName, out rsList))
                {
                    // The event fires only if this exact instance was registered.
                    if (rsList.Remove(rule))
                    {
                        OnErrorsChanged(rule.PropertyName);
                    }
                }
            }
        }

        public void RemoveRules()
        {
            lock (_syncRoot)
            {
                // The names are copied before Clear so each property that had rules gets an
                // ErrorsChanged.
                string[] keys = _rules.Keys.ToArray();
                _rules.Clear();
                foreach (var propertyName in keys)
                {
                    OnErrorsChanged(propertyName);
                }
            }
        }

        /// <summary>
        /// With CallerMemberName, a call with no argument from inside a property uses that
        /// property's name.
        /// </summary>
        public ValidationResult Validate([CallerMemberName]string propertyName = null)
        {
            var name = SanitazeName(propertyName);

            lock (_syncRoot)
            {
                ValidationResult result;
                Dictionary<ValidationRule, RuleResult> rsList;
                if (_rules.TryGetValue(name, out rsList))
                {
                    bool notifyChanges = false;
                    // ToList takes a snapshot so assigning rsList entries inside the loop does not
                    // break enumeration.
                    foreach (var rule in rsList.ToList())
                    {
                        var oldResult = rsList[rule.Key];
                        var newResult = rule.Key.Validate();
                        // Changes are detected by reference. A rule that always returns
                        // RuleResult.Valid counts as unchanged. A rule that builds new
                        // RuleResult("Required") on each call counts as changed every time, so the
                        // event fires on every Validate.
                        if (!object.ReferenceEquals(oldResult, newResult))
                        {
                            rsList[rule.Key] = newResult;
                            notifyChanges = true;
                        }
                    }
                    result = GetResult(name);
                    if (notifyChanges)
                        OnErrorsChanged(propertyName);
                }
                else
                {
                    // A property with no rules gets a fresh, valid result and raises no event.
                    result = new ValidationResult();
                }

                return result;
            }
        }

        /// <summary>
        /// Appends the messages of each failing rule for one property. Two rules failing with
        /// "Required" and "Too long" give both messages, and duplicates across rules are kept.
        /// </summary>
        private ValidationResult GetResult(string propertyName)
        {
            var result = new ValidationResult();

            lock (_syncRoot)
            {
                Dictionary<ValidationRule, RuleResult> rsList;
                if (_rules.TryGetValue(propertyName, out rsList))
                {
                    foreach (var ruleResult in rsList.Values)
                    {
                        if (!ruleResult.IsValid)
                        {
                            result.AddErrors(ruleResult.Errors);
                        }
                    }
                }
            }

            return result;
        }

        private ValidationResult GetResult()
        {
            var result = new ValidationResult();

            lock (_syncRoot)
            {
                foreach (var rsList in _rules.Values)
                {
                    foreach (var ruleResult in rsList.Values)
                    {
                        if (!ruleResult.IsValid)
                        {
                            result.AddErrors(ruleResult.Errors);
                        }
                    }
                }
            }

            return result;
        }

        [NonSerialized]
        private Dictionary<string, Dictionary<ValidationRule, RuleResult>> _rules;

        private void OnErrorsChanged(string propertyName)
        {
            // Handlers run while the caller still holds _syncRoot. A handler that reads GetErrors
            // on the same thread re-enters the lock without blocking.
            if (ErrorsChanged != null)
            {
                ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Turns null into an empty string, matching how ValidationRule stores null names.
        /// </summary>
        private static string SanitazeName(string name)
        {
            return name ?? string.Empty;
        }

        [NonSerialized]
        private object _syncRoot;

        /// <summary>
        /// Non-serialized fields are null after deserialization. This recreates them, so the
        /// validator works again but starts with no rules.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            _syncRoot = new object();
            _rules = new Dictionary<string, Dictionary<ValidationRule, RuleResult>>();
        }
    }
}
