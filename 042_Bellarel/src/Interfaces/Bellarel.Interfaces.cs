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
}
