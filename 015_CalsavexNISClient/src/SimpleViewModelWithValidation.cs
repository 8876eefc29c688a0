using Calsavex.NIS.Common;
using Seldelor.Utilities.Bindable;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// A view model with validation whose collection items are plain bindable objects. The view
    /// checks its fields itself and sets the message it found (empty when all is valid) as
    /// Validate, which becomes the ValidationError.
    /// </summary>
    public class SimpleViewModelWithValidation : ViewModelWithValidation<BindableBase>
    {
        private string validate = string.Empty;

        public SimpleViewModelWithValidation()
        {
            validationTagsList.Add(nameof(Validate));
        }

        public string Validate
        {
            get => validate;
            set
            {
                validate = value;
                RefreshValidationError();
                OnPropertyChanged(nameof(Validate));
            }
        }

        public override void RefreshValidationError()
        {
            ValidationError = validate;
        }
    }
}
