/*
 * Names three search actions: run, cancel or clear a search.
 */
namespace Calsavex.NIS.Client.Controls
{
    public enum SearchOperation
    {
        Search,
        CancelSearch,
        ClearSearch
    }
}
