/*
 * Groups extension inputs. The type adds nothing beyond ValbeBexElementGroup and passes only name
 * and parentId to the base.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ValbeBexExInputElementGroup : ValbeBexElementGroup
    {
        public ValbeBexExInputElementGroup()
        { }
        
        public ValbeBexExInputElementGroup(string name, long contId, long parentId)
           : base(name, parentId)
        {
        }
    }
}
