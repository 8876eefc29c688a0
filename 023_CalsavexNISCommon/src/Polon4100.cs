/*
 * Declares a serializable Polon device type whose only specific behaviour is building its child
 * objects by passing the values 128 and 2 to the base GenerateChildren overload.
 */
using Seldelor.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Ports;
using Utilities;
using Utilities.Enums;
using Torlaren.Integrations.Polon.P4000;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class Polon4100 : Polon
    {

        public Polon4100() : base() { }
        public Polon4100(string name, int comNb, int baudRate) : base(name, comNb, baudRate) { }

        public override IEnumerable<AppObject> GenerateChildren()
        {
            return GenerateChildren(128, 2);
        }
    }
}
