/*
 * Declares the members every card-format editor view model must expose.
 */
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client.CardFormats
{
    abstract class CardFormatViewModelBase : ViewModelBase
    {
        public abstract string Name { get; }
        
        public abstract bool HasError { get; set; }
    }
}
