/*
 * Holds a list of AppObject items and a user name, both freely settable.
 */
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    public class AppObjectsPacket
    {
        public List<AppObject> AppObjects { get; set; }
        public string UserName { get; set; }
    }
}
