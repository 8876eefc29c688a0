/*
 * Declares what a group or user entry exposes: a settable direct-selection flag and a read-only
 * display name.
 */
namespace DorsaTor.Essential
{
    public interface IGroupOrUserViewModel
    {
        bool IsDirectlySelected { get; set; }
        string DisplayName { get; }
    }
}
