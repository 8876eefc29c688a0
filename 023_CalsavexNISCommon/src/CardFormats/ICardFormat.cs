namespace Calsavex.NIS.Common.CardFormats
{
    /// <summary>
    /// One card format of a composite; the kinds derive from it.
    /// </summary>
    public interface ICardFormat
    {
    }
}
