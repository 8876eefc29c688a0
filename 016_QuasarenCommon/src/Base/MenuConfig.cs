/*
 * Holds a single MenuElement, exposed as Maps, with visibility and enabled flags.
 */
namespace Quasaren.Common.Base
{
    public class MenuConfig
    {
        private MenuElement maps;
        public MenuElement Maps
        {
            get { return maps; }
            set { maps = value; }
        }
    }
}
