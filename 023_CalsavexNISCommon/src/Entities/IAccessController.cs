namespace Calsavex.NIS.Common.Entities
{
    /// <summary>
    /// The controller that drives doors and readers; an access right names it with the reader.
    /// </summary>
    public interface IAccessController : IIdentifiable
    {
    }
}
