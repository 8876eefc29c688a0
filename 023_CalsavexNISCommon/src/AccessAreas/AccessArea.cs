/*
 * Abstract base for access areas that holds an id and a name, both copied by the copy constructor.
 */
using System;

namespace Calsavex.NIS.Common.AccessAreas
{
    [Serializable]
    public abstract class AccessArea : IAccessArea
    {
        protected AccessArea()
        {
        }

        protected AccessArea(IAccessArea area)
        {
            Id = area.Id;
            Name = area.Name;
        }

        public long Id { get; set; }

        public string Name { get; set; }
    }
}
