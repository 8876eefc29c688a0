namespace Quasaren.Common.Interfaces
{
    /// <summary>Determine serialization method</summary>
    public enum SaveFileFormat
    {
        /// <summary>
        /// Binary or SOAP serialization of saved settings.
        /// </summary>
        Binary,
        Soap
    }

    /// <summary>Implement saving methods. See <see cref="ISerializerTable"/> and <see cref="ISerializeElement"/> for details</summary>
    public interface ISaveSettings
    {
        /// <summary>Destination filename</summary>
        string Filename { get; set; }
        /// <summary>Path at destination device</summary>
        string Path { get; }
        /// <summary>Name of the element</summary>
        string Name { get; }
        /// <summary>Description of the element</summary>
        string Description { get; }
        /// <summary>Serialization method</summary>
        SaveFileFormat Format { get; }
    }
}
