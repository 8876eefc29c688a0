/*
 * Serializable server type whose constructor forwards name, tag, IP address, login and password
 * unchanged to KantechServer6Base, adding no behaviour.
 */
using System;
using Logs;
using Calsavex.NIS.Common.Entities;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class KantechServer7111 : KantechServer6Base
    {
        public KantechServer7111()
        { }

        public KantechServer7111(string name, int tag, string ip, string login, string pass)
                : base(name, tag, ip, login, pass)
        {
        }
        
         
    }
}
