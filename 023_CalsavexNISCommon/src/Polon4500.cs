/*
 * Polon variant whose child objects come from the base GenerateChildren overload, called with 508
 * and 4.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class Polon4500:Polon
    {
        public Polon4500()
        {
        }

        public Polon4500(string name, int comNb, int baudRate) : base(name, comNb, baudRate)
        {
        }

        public override IEnumerable<AppObject> GenerateChildren()
        {
            return GenerateChildren(508, 4);
        }

        /// <summary>
        /// Reports 4, the same value passed as the second argument above.
        /// </summary>
        public override int GetPolonLines => 4;
    }
}
