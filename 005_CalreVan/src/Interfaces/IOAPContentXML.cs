namespace CalreVan.Interfaces
{
    /// <summary>
    /// A part of an OAP message that can keep the raw XML it was read from.
    /// </summary>
    public interface IOAPContentXML
    {
        string ContentXml { get; set; }
    }
}
