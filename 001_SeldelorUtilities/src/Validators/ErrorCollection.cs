/*
 * Keeps validation messages grouped by target object and then by property name. Add replaces a
 * property's messages. An empty list removes that property, and the target goes too once it has no
 * properties left, so HasErrors only checks whether any target remains. The GetErrors overloads
 * return every message, one property's messages across all targets, or one target's property, with
 * duplicate messages removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Seldelor.Utilities.Validators
{
    public class ErrorCollection
    {
        public ErrorCollection()
        {
            Errors = new Dictionary<object, IDictionary<string, IEnumerable<string>>>();
        }

        /// <summary>
        /// Stores the given sequence as is, without copying it. For example, Add(a, "Name",
        /// ["Required"]) followed by Add(a, "Name", []) leaves the collection empty.
        /// </summary>
        public void Add(object target, string propertyName, IEnumerable<string> errors)
        {
            IDictionary<string, IEnumerable<string>> collectedErrors;

            // Targets are matched by their Equals and GetHashCode.
            if (Errors.TryGetValue(target, out collectedErrors))
            {
                if (errors.Count() > 0)
                {
                    collectedErrors[propertyName] = errors;
                }
                else
                {
                    collectedErrors.Remove(propertyName);
                    if (collectedErrors.Count == 0)
                    {
                        Errors.Remove(target);
                    }
                }
            }
            else
            {
                // An empty list for an unknown target adds nothing.
                if (errors.Count() > 0)
                {
                    collectedErrors = new Dictionary<string, IEnumerable<string>> { { propertyName, errors } };
                    Errors.Add(target, collectedErrors);
                }
            }
        }

        public bool HasErrors
        {
            get
            {
                return Errors.Count > 0;
            }
        }

        public IEnumerable<string> GetErrors()
        {
            // The HashSet merges duplicates. ["A", "B"] under one property and ["A"] under another
            // give A and B, in an order the set does not guarantee.
            var result = new HashSet<string>();

            foreach (var collectedErrors in Errors.Values)
            {
                foreach (var errors in collectedErrors.Values)
                {
                    foreach (var error in errors)
                    {
                        if (!result.Contains(error))
                        {
                            result.Add(error);
                        }
                    }
                }
            }

            return result;
        }

        public IEnumerable<string> GetErrors(string propertyName)
        {
            // Gathers this property's messages from every target.
            var result = new HashSet<string>();

            foreach (var collectedErrors in Errors.Values)
            {
                IEnumerable<string> errors;
                if (collectedErrors.TryGetValue(propertyName, out errors))
                {
                    foreach (var error in errors)
                    {
                        if (!result.Contains(error))
                        {
                            result.Add(error);
                        }
                    }
                }
            }

            return result;
        }

        public IEnumerable<string> GetErrors(object target, string propertyName)
        {
            // Returns an empty set when either the target or the property is unknown.
            var result = new HashSet<string>();

            IDictionary<string, IEnumerable<string>> collectedErrors;
            IEnumerable<string> errors;
            if (Errors.TryGetValue(target, out collectedErrors) && collectedErrors.TryGetValue(propertyName, out errors))
            {
                foreach (var error in errors)
                {
                    result.Add(error);
                }
            }

            return result;
        }

        public void Clear()
        {
            Errors.Clear();
        }

        /// <summary>
        /// Maps target to property name to messages. Add never leaves an empty inner dictionary
        /// behind.
        /// </summary>
        private IDictionary<object, IDictionary<string, IEnumerable<string>>> Errors { get; }
    }
}
