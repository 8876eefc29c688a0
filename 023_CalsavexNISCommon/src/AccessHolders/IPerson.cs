namespace Calsavex.NIS.Common.AccessHolders
{
    /// <summary>
    /// A card holder as one system knows him; a composite person gathers them.
    /// </summary>
    public interface IPerson
    {
    }
}
