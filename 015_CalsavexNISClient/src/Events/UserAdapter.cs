/*
 * Wraps a User as a checkable list item whose name is the user's DisplayName.
 */
using Seldelor.Utilities.Bindable;
using DorsaTor.Essential;

namespace Calsavex.NIS.Client.Events
{
    public class UserAdapter : CheckableAdapter<User>
    {
        public UserAdapter(User user, bool isChecked) : base(user, isChecked, true)
        {
        }

        public override string Name => Element.DisplayName;
    }
}
