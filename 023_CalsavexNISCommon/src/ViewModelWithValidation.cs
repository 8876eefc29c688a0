/*
 * A view model base that carries one validation error message and a list of tags naming the events
 * that call for validation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities.Bindable;

namespace Calsavex.NIS.Common
{
    public class ViewModelWithValidation<T> : BindableBaseWithCollection<T> where T: Seldelor.Utilities.Bindable.BindableBase
    {
        protected List<string> validationTagsList;

        private string _validationError;

        public ViewModelWithValidation()
        {
            // Starts with only "ItemPropertyChanged", and NeedValidation checks for an exact,
            // case-sensitive match.
            validationTagsList = new List<string>
            {
                "ItemPropertyChanged",
            };
        }

        public bool NeedValidation(string validaitonTag)
        {
            return validationTagsList.Contains(validaitonTag);
        }

        public string ValidationError
        {
            get => _validationError;
            // NoValidationError is derived from this field, so its change is announced too,
            // keeping bindings on either property in step.
            set
            {
                SetProperty(ref _validationError, value, nameof(ValidationError));
                OnPropertyChanged(nameof(NoValidationError));
            }

        }

        public bool NoValidationError
        {
            get { return string.IsNullOrEmpty(_validationError); }
        }

        /// <summary>
        /// The base version clears the error, which makes NoValidationError true.
        /// </summary>
        public virtual void RefreshValidationError()
        {
            this.ValidationError = string.Empty;
        }
    }
}
