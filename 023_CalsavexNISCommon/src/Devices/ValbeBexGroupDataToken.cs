/*
 * Plain holder that pairs an access group and its short index with the reader tokens that belong
 * to it.
 */
using System.Collections.Generic;
using Calsavex.NIS.Common.AccessGroups;

namespace Calsavex.NIS.Common.Devices
{
    public class ValbeBexGroupDataToken
    {
        public IAccessGroup Group { get; set; }

        public short GroupIndex { get; set; }

        public List<ValbeBexReaderDataToken> Readers { get; set; }
    }
}
