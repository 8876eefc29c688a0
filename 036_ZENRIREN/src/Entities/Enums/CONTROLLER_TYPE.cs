using System.ComponentModel;

namespace ZENRIREN.Entities.Enums
{
    /// <summary>
    /// Values equal the CONT_TYPE_PACKET model codes for the same models.
    /// </summary>
    public enum CONTROLLER_TYPE
    {
        [Description("KDH-KS2012-IP")]
        KS2012IP = 140,
        [Description("KDH-KS2024-IP")]
        KS2024IP = 141,
        [Description("KDH-KZ2000-IP-U")]
        KZ2000IPU = 143,
        [Description("KDH-KZ2000-IP-M")]
        KZ2000IPM = 142,

        // Names the other files give the same models: two doors, four doors, one door.
        ETHSB02 = KS2012IP,
        ETHSB04 = KS2024IP,
        KS1012RS = KS2012IP,
        KS1024RS = KS2024IP,
        INKBOARD = KZ2000IPM,
        INKBOARD_ETH = KZ2000IPU,
        KZ2000M = KZ2000IPM,
        KZ2000U = KZ2000IPU
    }
}
