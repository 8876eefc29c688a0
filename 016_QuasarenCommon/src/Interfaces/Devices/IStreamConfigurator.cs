namespace Quasaren.Common.Interfaces.Devices
{ 
    /// <summary>
    /// kamera moze implementowac - wtedy nie trzeba jej znac
    /// </summary>
    public interface IStreamConfigurator
    {
        /// <summary>
        /// The compression type is read and set as a plain string. SetCompressionType returns a
        /// bool result.
        /// </summary>
        StreamConfiguration GetStreamConfiguration();
        string GetCurrentCompressionType { get; }
        bool SetCompressionType(string CType);
        
    }
}
