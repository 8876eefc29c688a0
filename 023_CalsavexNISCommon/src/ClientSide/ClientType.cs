namespace Calsavex.NIS.Common.ClientSide
{
    /// <summary>
    /// Positional values: TorlarenClient is 0 and Torlaren2Client is 4. Append new clients at the end.
    /// </summary>
    public enum ClientType
    {
        TorlarenClient,     // CalsavexAdmin
        Quasaren2Client,     // Calsavex Video
        KdClient,       // KD
        DvsClient,      // Calsavex Power
        Torlaren2Client, // Torlaren
        None,
        Full = None,
        Nis = TorlarenClient
    }
}
