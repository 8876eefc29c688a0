/*
 * Holds two plain flags for a menu entry, visibility and enabled state; both stay false until set.
 */
namespace Quasaren.Common.Base
{
    public class MenuElement
    {
        private bool isVisable;
        public bool IsVisable
        {
            get { return isVisable; }
            set { isVisable = value; }
        }
        private bool isEnable;
        public bool IsEnable
        {
            get { return isEnable; }
            set { isEnable = value; }
        }

    }
}
