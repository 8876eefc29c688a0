namespace Quasaren.Common.Interfaces
{
    /// <summary>
    /// Obiekt jest uzywany zdalnie b¹dz lokalnie,
    /// wazne w OverView Tree do rozpoznawania uzywanych zdalnie 
    /// obiektow
    /// </summary>
    public interface IRemoteQuasarenObject
    {
        /// <summary>
        /// Ids of the remote system and of its owner; the overview tree uses them to tell remote
        /// objects apart.
        /// </summary>
        int RemoteNMSid { get; }
        int RemoteOwnerNMSid { get; }
    }
}
