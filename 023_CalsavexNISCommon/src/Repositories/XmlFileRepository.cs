/*
 * Stores the items in an XML file through a container type. Each full read loads the container
 * from Path. Each full set builds a new container from the items, saves it and returns the save
 * result.
 */
using System.Collections.Generic;

namespace Calsavex.NIS.Common.Repositories
{
    public class XmlFileRepository<TContainer, TId, TItem> : SynchronizedRepository<TId, TItem>
        where TContainer : IRepository<TId, TItem>, new()
    {
        public XmlFileRepository(string path, bool recreate = false)
        {
            this.Path = path;
            this.Recreate = recreate;
        }

        public string Path { get; private set; }

        public bool Recreate { get; private set; }

        protected override IEnumerable<TItem> GetAllCore()
        {
            TContainer container = Loader.Load<TContainer>(this.Path, SyncRoot);
            // When no container is loaded, reads return the empty container's items, and Recreate
            // also writes that empty container to Path.
            if (container == null)
            {
                container = new TContainer();
                if (this.Recreate)
                {
                    Loader.Save<TContainer>(this.Path, container, this.SyncRoot, false);
                }
            }

            return container.GetAll();
        }

        protected override bool TrySetCore(IEnumerable<TItem> items)
        {
            var container = new TContainer();
            container.TrySet(items);
            return Loader.Save<TContainer>(this.Path, container, this.SyncRoot, false);
        }
    }
}
