/*
 * Forwards a request to enter edit mode to the view held by the wrapped ShownSlidableBar.
 */
namespace Calsavex.NIS.Client.SlidableBars
{
    public class EditedShownSlidableBar
    {
        private ShownSlidableBar _shownSlidableBar;

        public EditedShownSlidableBar(ShownSlidableBar shownSlidableBar)
        {
            _shownSlidableBar = shownSlidableBar;
        }

        public void StartEditMode()
        {
            _shownSlidableBar.ISlidableBarsView.StartEditMode();
        }
    }
}
