/*
 * Receives a newly selected object together with its sender, and a refresh request from a sender.
 */
namespace Quasaren.Common.Interfaces
{
    public interface IRefreshRootWindow
    {
        void NewSelectedObject(object sender, object obj );
        void RefreshFroms(object sender);
    }
}
