/*
 * Extends the app objects packet with prepared Polon6000 elements, a central id and a list of log
 * strings; nothing initialises these lists, so they stay null until assigned.
 */
using Calsavex.NIS.Common.Essential;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.P6000.ConfigurationUpdater;
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    public class AppObjectsPolon6000Packet : AppObjectsPacket
    {
        public List<Polon6000PreparedElement> PreparedElements { get; set; }
        public long CentralId { get; set; }
        public List<string> Logs { get; set; }

    }
}
