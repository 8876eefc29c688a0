/*
 * View contract for slidable bars that takes a view model, refreshes layout, enters edit mode and
 * loads a template onto a panel.
 */
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client.SlidableBars
{
    public interface ISlidableBarsView
    {
        void LoadViewModel(SlidableBarsViewModel vieModel);
        void RefreshLayout();
        void StartEditMode();
        void LoadOnPanel(SlidableBarTemplate template, IPanelWindowLayoutManager layoutManager);
    }
}
