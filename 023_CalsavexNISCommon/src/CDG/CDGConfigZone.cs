/*
 * A zone number and the one-based element numbers in it. The zone is filled by ZoneFromByteArray
 * in the creator, while its own FromArrayConfig parses nothing and returns true.
 */
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common.CDG
{
    public class CDGConfigZone : IData
    {
        public int ZoneNb { get; set; }
        public List<int> ElementNumbers { get; set; }

        public CDGConfigZone()
        {
            if (ElementNumbers == null)
                ElementNumbers = new List<int>();
        }

        public bool FromArrayConfig(List<byte> data)
        {
            try
            {
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
