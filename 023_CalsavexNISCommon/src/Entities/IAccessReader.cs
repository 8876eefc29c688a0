namespace Calsavex.NIS.Common.Entities
{
    /// <summary>
    /// A card reader of a door; an access right names the reader and its schedules.
    /// </summary>
    public interface IAccessReader : IIdentifiable
    {
    }
}
