using Calsavex.NIS.Common.Entities;

namespace Calsavex.NIS.Common.AccessAreas
{
    /// <summary>
    /// An access area, known by its id and name.
    /// </summary>
    public interface IAccessArea : IIdentifiable, INameable
    {
    }
}
