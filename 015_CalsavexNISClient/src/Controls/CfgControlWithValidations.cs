/*
 * Binds a validation view model to a configuration page and mirrors its error state into the
 * CfgControl validation properties. The view model becomes the DataContext when the control loads.
 * After that, each change to a property the view model flags as needing validation triggers a
 * refresh, and its message and flag are copied across. The empty subclasses only fix the type
 * arguments for each page.
 */
using System.ComponentModel;
using System.Windows;
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client.Controls
{
    public class CfgControlWithValidations<T1, T2> : CfgControl
        where T1 : ViewModelWithValidation<T2>
        where T2 : BindableBase
    {
        /// <summary>
        /// Must be assigned before Loaded fires; if it is still null then, no DataContext or change
        /// handler is set up.
        /// </summary>
        protected T1 ViewModel { get; set; }

        public CfgControlWithValidations()
        {
            Loaded += ConfigControlWithViewModel_Loaded;
        }

        private void ConfigControlWithViewModel_Loaded(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null)
            {
                DataContext = ViewModel;
                ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The refresh runs before the copy so the copied message and flag reflect the change
            // that was just made.
            if (ViewModel.NeedValidation(e.PropertyName))
            {
                ViewModel.RefreshValidationError();
                ValidationError = ViewModel.ValidationError;
                NoValidationError = ViewModel.NoValidationError;
            }
        }
    }

    /// <summary>
    /// Empty closed subclasses give each page a non-generic base type.
    /// </summary>
    public class CfgControlWithGroupsAndUsersValidations : CfgControlWithValidations<ConfigGroupsAndUsersViewModel, DorsaTor.Essential.GroupWithUsers>
    {
    }

    public class CfgControlWithTriggersValidations : CfgControlWithValidations<ConfigTriggersViewModel, DorsaTor.Essential.Trigger>
    {
    }

    public class CfgControlWithSlidableBarsValidations: CfgControlWithValidations<ConfigSlidableBarsViewModel, SlidableBarTemplate>
    {
    }

    public class CfgControlWithTimeFilterValidations : CfgControlWithValidations<ConfigTimeFilterViewModel, DorsaTor.Essential.SetTimeFilter>
    {
    }

    public class CfgControlWithFilterValidation : CfgControlWithValidations<ConfigFiltersViewModel, FilterWindowViewModel>
    {
    }

    public class CfgControlWithCategoryValidation : CfgControlWithValidations<ConfigLogCategoriesViewModel, LogCategoryWindowViewModel>
    {
    }
    public class CfgControlWithSimpleValidation : CfgControlWithValidations<SimpleViewModelWithValidation, BindableBase>
    {
    }

    public class CfgControlWithVideoViewValidations : CfgControlWithValidations<QUASAREN2_Controls.VideoConfig.ConfigVideoViewViewModel, Calsavex.NIS.Common.QUASARENControls.VideoView>
    {
    }
}
