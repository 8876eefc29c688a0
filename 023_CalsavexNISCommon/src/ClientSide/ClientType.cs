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
        [System.Xml.Serialization.XmlIgnore] Full = None,
        [System.Xml.Serialization.XmlIgnore] Nis = TorlarenClient,
        [System.Xml.Serialization.XmlIgnore] Admin = TorlarenClient,
        [System.Xml.Serialization.XmlIgnore] LEGACY = TorlarenClient,
        [System.Xml.Serialization.XmlIgnore] QUASAREN2 = Quasaren2Client,
        [System.Xml.Serialization.XmlIgnore] KaDeAdmin = KdClient,
        [System.Xml.Serialization.XmlIgnore] KaDe = KdClient,
        [System.Xml.Serialization.XmlIgnore] NORMAL = Torlaren2Client,
        [System.Xml.Serialization.XmlIgnore] Normal = Torlaren2Client,
        Browser = 6,
        Desktop = 7,
        Service = 8,
        View = 9,
        Veracity = 10
    }
}
