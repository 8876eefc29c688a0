/*
 * Shows an event kind in a checkable list, with its description as the name.
 */
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client.Events
{
    /// <summary>
    /// Обертка для отображения типа логов в списке
    /// </summary>
    public class LogTypeAdapter : CheckableBase
    {
        public LogTypeAdapter(EvkindColor eventKind)
        {
            EventKind = eventKind;
        }

        public EvkindColor EventKind { get; private set; }

        /// <summary>
        /// The check state is stored in EventKind.InFilter, so toggling the item changes the filter
        /// flag on the shared event kind. Change notification is raised only when the value
        /// actually differs.
        /// </summary>
        public override bool IsChecked 
        {
            get => EventKind.InFilter; 
            set
            {
                if (EventKind.InFilter != value)
                {
                    EventKind.InFilter = value;
                    OnPropertyChanged("IsChecked");
                }
                    
            }
        }

        public override string Name => EventKind.Desc;
    }
}
