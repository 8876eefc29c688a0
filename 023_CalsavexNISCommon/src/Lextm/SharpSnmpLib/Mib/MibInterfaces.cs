/*
 * Interfaces for a MIB object tree. IEntity gives an object's module, name, parent name and
 * numeric value. IDefinition adds parent and child links, lookup of a child by index, and the
 * numeric OID form. IModule lists a module's objects, entities and dependents. IObjectTree holds
 * the root, tracks loaded and pending modules, and offers import, removal, refresh, lookup by
 * module and name, and search by numeric id.
 */
using System.Collections.Generic;

namespace Lextm.SharpSnmpLib.Mib
{
    public interface IDefinition : IEntity, IConstruct
    {
        IEnumerable<IDefinition> Children { get; }

        IDefinition ParentDefinition { get; }

        IDefinition GetChildAt(uint index);

        uint[] GetNumericalForm();

        DefinitionType Type { get; }
    }

    public interface IEntity : IConstruct
    {
        string ModuleName { get; }

        string Name { get; }

        string Parent { get; set; }

        uint Value { get; }
    }

    public interface IModule
    {
        string Name { get; }

        IList<IEntity> Objects { get; }

        IList<IEntity> Entities { get; }

        IList<string> Dependents { get; }
    }

    public interface IObjectTree
    {
        IDefinition Root { get; }

        ICollection<string> LoadedModules { get; }

        ICollection<string> PendingModules { get; }

        IDefinition Find(string moduleName, string name);

        void Remove(string moduleName);

        void Import(IEnumerable<IModule> modules);

        void Refresh();

        SearchResult Search(uint[] id);
    }
}
