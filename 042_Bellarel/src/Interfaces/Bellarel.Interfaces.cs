namespace Bellarel.Interfaces
{
    /// <summary>
    /// Number is nullable, so an item may have no number.
    /// </summary>
    public interface IElementsListItem
    {
        int? Number { get; set; }
    }

    public interface INodeElement
    {
        string Name { get; set; }
    }

    /// <summary>
    /// Marks reply frames that a request waits for: the receiver keeps them in its collection of
    /// answers instead of raising them as messages (a device-type reply is raised as well).
    /// </summary>
    public interface IActualiseFrame
    {
    }
}
