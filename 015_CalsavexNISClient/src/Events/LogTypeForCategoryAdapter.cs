/*
 * Shows a category event item in a checkable list, with the item's description as the name. The
 * check state is left to CheckableBase and is not tied to the item.
 */
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client.Events
{
    /// <summary>
    /// Обертка для отображения типа логов в списке
    /// </summary>
    public class LogTypeForCategoryAdapter : CheckableBase
    {
        public LogTypeForCategoryAdapter(LogCategoryEventItem eventKind)
        {
            EventKind = eventKind;
        }

        public LogCategoryEventItem EventKind { get; private set; }
        public override string Name => EventKind.Desc;
    }
}
