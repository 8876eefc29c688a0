namespace CalreVan.Interfaces
{
    /// <summary>
    /// Marks the body types that an OA-XML service element carries.
    /// </summary>
    public interface IOAPServiceBody
    {
    }
}
