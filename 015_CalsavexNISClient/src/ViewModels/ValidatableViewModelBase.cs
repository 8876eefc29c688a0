/*
 * Implements INotifyDataErrorInfo by grouping validation rules per property name and mapping each
 * rule to its latest RuleResult. New rules start as valid. Validate runs every rule of one
 * property, stores the results and raises ErrorsChanged, while GetErrors and HasErrors only read
 * stored results, so they reflect the last Validate call. Every access to the rule table takes one
 * private lock, and ErrorsChanged is raised while that lock is held. A null property name is
 * looked up as the empty string.
 */
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Calsavex.NIS.Client.ViewModels
{

    abstract class ValidatableViewModelBase : ViewModelBase, INotifyDataErrorInfo
    {
        /// <summary>
        /// Outer key is the property name; the inner dictionary maps each rule to the result of its
        /// last run.
        /// </summary>
        private readonly Dictionary<string, Dictionary<ValidationRule, RuleResult>> _rules;
        /// <summary>
        /// Private lock object, so code outside this class cannot take or block on it.
        /// </summary>
        private readonly object _syncRoot;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        protected ValidatableViewModelBase(INavigator navigator)
        {
            Navigator = navigator;
            this._syncRoot = new object();

            _rules = new Dictionary<string, Dictionary<ValidationRule, RuleResult>>();
        }

        protected INavigator Navigator
        {
            get;
            private set;
        }

        /// <summary>
        /// Scans every rule of every property on each read, so the cost grows with the number of
        /// rules.
        /// </summary>
        public bool HasErrors
        {
            get
            {
                // Чтобы не поддерживать значение HasErrors,
                // установленное вручную, определяем значение.
                return !GetResult().IsValid;
            }
        }

        /// <summary>
        /// Reads stored results only; GetErrors(null) returns the errors of rules registered under
        /// the empty string.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            string name = SanitazeName(propertyName);
            return GetResult(name).Errors;
        }

        /// <summary>
        /// Добавление правила.
        /// </summary>
        /// <param name="propertyName">Имя свойства, к которому относится правило.</param>
        /// <param name="validation">Правило.</param>
        /// <returns>Добавленное правило.</returns>
        public ValidationRule AddRule(string propertyName, Func<RuleResult> validation)
        {
            // Создание нового правила.
            var rule = new ValidationRule(propertyName, validation);

            // Синхронизация работы с потоками.
            lock (_syncRoot)
            {
                // Получение или добавление коллекции правил по имени свойства.
                Dictionary<ValidationRule, RuleResult> ruleToResult;
                // The per-property dictionary is created the first time a rule for that name is
                // added.
                if (!_rules.TryGetValue(rule.PropertyName, out ruleToResult))
                {
                    ruleToResult = new Dictionary<ValidationRule, RuleResult>();
                    _rules.Add(rule.PropertyName, ruleToResult);
                }
                // Stored as valid, so a new rule adds no errors until Validate runs; adding raises
                // no ErrorsChanged.
                ruleToResult.Add(rule, RuleResult.Valid);
            }

            return rule;
        }

        /// <summary>
        /// Raises ErrorsChanged only when the rule was present; the property's inner dictionary
        /// stays even when it becomes empty.
        /// </summary>
        public void RemoveRule(ValidationRule rule)
        {
            if (rule == null)
            {
                throw new ArgumentNullException();
            }

            lock (_syncRoot)
            {
                Dictionary<ValidationRule, RuleResult> ruleToResult;

                if (_rules.TryGetValue(rule.PropertyName, out ruleToResult))
                {
                    // При удалении сообщаем об ошибке.
                    if (ruleToResult.Remove(rule)) OnErrorsChanged(rule.PropertyName);
                }
            }
        }

        public void RemoveRules()
        {
            lock (_syncRoot)
            {
                // Names are copied before Clear so they can still be reported once the table is
                // empty.
                var properties = _rules.Keys.ToArray();

                // Сброс всех правил.
                _rules.Clear();

                foreach (var name in properties)
                {
                    OnErrorsChanged(name);
                }
            }
        }

        /// <summary>
        /// Through CallerMemberName, a call from a property setter validates that property; a
        /// property with no rules yields an empty, successful result.
        /// </summary>
        public ValidationResult Validate([CallerMemberName] string propertyName = null)
        {
            string name = SanitazeName(propertyName);
            lock (_syncRoot)
            {
                ValidationResult result;
                Dictionary<ValidationRule, RuleResult> ruleToResult;

                if (_rules.TryGetValue(name, out ruleToResult))
                {
                    // Проход по всем правилам, вызываем код валидации.
                    foreach (var currentRule in ruleToResult.ToList())
                    {
                        // Iterates a ToList snapshot, because assigning into the dictionary while
                        // enumerating it directly throws InvalidOperationException.
                        ruleToResult[currentRule.Key] = currentRule.Key.Validate();
                    }

                    // GetResult takes _syncRoot again, which works because a thread may re-enter a
                    // Monitor lock it already holds.
                    result = GetResult(name);
                }
                else
                {
                    // Результат валидации успешный.
                    result = new ValidationResult();
                }

                // Сообщение об ошибках.
                OnErrorsChanged(propertyName);

                return result;
            }
        }

        /// <summary>
        /// Collects errors from invalid results only; a name with no rules gives an empty result.
        /// </summary>
        private ValidationResult GetResult(string propertyName)
        {
            ValidationResult result = new ValidationResult();
            lock (_syncRoot)
            {
                Dictionary<ValidationRule, RuleResult> ruleToResult;

                // Если есть правило для свойства, то добавляем в результат его ошибки.
                if (_rules.TryGetValue(propertyName, out ruleToResult))
                {
                    foreach (RuleResult ruleResult in ruleToResult.Values)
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

        /// <summary>
        /// Merges across all properties: two properties with one failing rule each give both error
        /// sets in one result.
        /// </summary>
        private ValidationResult GetResult()
        {
            ValidationResult result = new ValidationResult();
            lock (_syncRoot)
            {
                foreach (var ruleToResult in _rules.Values)
                {
                    foreach (RuleResult ruleResult in ruleToResult.Values)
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

        private void OnErrorsChanged(string propertyName)
        {
            var handler = ErrorsChanged;
            if (handler != null)
            {
                // The handler was copied into a local first, so an unsubscribe between the null
                // check and this call cannot cause a null reference. Handlers run inside the
                // caller's lock.
                handler(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }

        private static string SanitazeName(string name)
        {
            return name ?? string.Empty;
        }
    }
}
