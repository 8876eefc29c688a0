using System;

namespace Calsavex.NIS.Common.Comunication
{
    /// <summary>
    /// Carries one ValbeBex element whose settings are being sent.
    /// </summary>
    [Serializable]
    public class ValbeBexSettingsPacket
    {
        public ZENRIREN.Entities.IValbeBexElement elem { get; set; }
    }
}
