namespace Calsavex.NIS.Common.Entities
{
    /// <summary>
    /// An item of a stored configuration, kept under its id and shown by its name.
    /// </summary>
    public interface IElement
    {
        long Id { get; }
        string Name { get; }
    }
}
