/*
 * A serializable CDGCentral variant adding no members; its constructor passes name, comNb and
 * baudRate to the base.
 */
using Logs.Enum;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.DeviceTrouble;
using System;
using Utilities;


namespace Calsavex.NIS.Common
{
    [Serializable]
    public class MCDG6000 : CDGCentral
    {
        public MCDG6000() { }

        public MCDG6000(string name, int comNb, int baudRate) : base(name, comNb, baudRate)
        {

        }
    }
}
