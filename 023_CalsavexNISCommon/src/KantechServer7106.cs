/*
 * Same as KantechServer7102: a KantechServer6Base variant with pass-through constructors and no
 * added behaviour.
 */
namespace Calsavex.NIS.Common
{
    using System;
    using System.Windows;


    using Calsavex;

    using Logs;
    using Logs.Enum;
    using Utilities;
    using System.Xaml;
    
    [Serializable]
    public class KantechServer7106 : KantechServer6Base
    {
        public KantechServer7106() { }

        public KantechServer7106(String name, Int32 tag, String ip, String login, String pass) : base(name, tag, ip, login, pass) { }
    }
}
