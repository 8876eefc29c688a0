/*
 * Polon variant built on the Polon base, whose child objects come from the base two-argument
 * GenerateChildren overload.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class Polon4200:Polon
    {
        public Polon4200()
        {
        }

        public Polon4200(string name, int comNb, int baudRate) : base(name, comNb, baudRate)
        {
        }

        public override IEnumerable<AppObject> GenerateChildren()
        {
            // Passes 256 and 4; the 4 matches the value GetPolonLines reports below.
            return GenerateChildren(256, 4);
        }

        public override int GetPolonLines => 4;
    }
}
