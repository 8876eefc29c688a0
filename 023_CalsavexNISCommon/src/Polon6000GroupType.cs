/*
 * Serializable group kinds numbered 0 to 6. Zone is an XmlIgnore alias of Zones, value 1.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public enum Polon6000GroupType
    {
        Centrals = 0,
        Zones = 1,
        Modules = 2,
        Lines = 3,
        Elements = 4,
        Inputs = 5,
        Outputs = 6,
        [System.Xml.Serialization.XmlIgnore] Zone = Zones
    }
}
