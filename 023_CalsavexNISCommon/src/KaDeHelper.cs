/*
 * Fetches an object by id from the shared AppObjects registry and casts it to KaDe.
 */
namespace Calsavex.NIS.Common
{
    public static class KaDeHelper
    {
        public static KaDe GetInstance(long id)
        {
            return (KaDe)SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(id);
        }
    }
}
