/*
 * Navigation contract: go to a view model, go back with a boolean, read Result.
 */
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client.Helpers
{
    interface INavigator
    {
        bool Result { get; }
        void GoTo(ViewModelBase viewModel);
        void GoBack(bool result);
    }
}
