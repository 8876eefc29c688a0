/*
 * Carries a public list field of IKaDeElementUpdatable elements, which is null until assigned.
 */
using Calsavex.NIS.Common.Essential;
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    public class KaDeControllerSettingsPacket
    {
        public List<IKaDeElementUpdatable> LIKadeUpdatableElem;
    }
}
