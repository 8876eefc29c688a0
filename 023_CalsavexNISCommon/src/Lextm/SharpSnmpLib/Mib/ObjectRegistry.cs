// Part of the MIB reader kept with the device imports (the rest of this folder): written for
// this project from the callers, a small stand-in for the object registry of the SNMP library.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lextm.SharpSnmpLib.Mib
{
    /// <summary>
    /// The result of a search by numerical OID: the deepest definition reached and the
    /// sub-identifiers that no definition matched.
    /// </summary>
    public sealed class SearchResult
    {
        public SearchResult(IDefinition definition, uint[] remaining)
        {
            Definition = definition;
            Remaining = remaining;
        }

        public IDefinition Definition { get; private set; }

        public uint[] Remaining { get; private set; }
    }

    internal sealed class Definition : IDefinition
    {
        private readonly List<Definition> _children = new List<Definition>();

        public Definition(IEntity entity, Definition parent)
        {
            ModuleName = entity == null ? string.Empty : entity.ModuleName;
            Name = entity == null ? string.Empty : entity.Name;
            Value = entity == null ? 0 : entity.Value;
            Parent = entity == null ? null : entity.Parent;
            Type = entity is ObjectType ? DefinitionType.Scalar : DefinitionType.OidValueAssignment;
            ParentDefinition = parent;
            if (parent != null)
                parent._children.Add(this);
        }

        public string ModuleName { get; private set; }

        public string Name { get; private set; }

        public string Parent { get; set; }

        public uint Value { get; private set; }

        public DefinitionType Type { get; private set; }

        public IDefinition ParentDefinition { get; private set; }

        public IEnumerable<IDefinition> Children { get { return _children; } }

        public IDefinition GetChildAt(uint index)
        {
            return _children.FirstOrDefault(c => c.Value == index);
        }

        public uint[] GetNumericalForm()
        {
            var result = new List<uint>();
            for (IDefinition d = this; d != null && d.ParentDefinition != null; d = d.ParentDefinition)
                result.Insert(0, d.Value);
            return result.ToArray();
        }

        internal void Detach()
        {
            ((Definition)ParentDefinition)?._children.Remove(this);
        }
    }

    /// <summary>
    /// The definitions of the imported modules, placed under their parents. Module names are
    /// compared without case. A module whose definitions hang from names no loaded module
    /// defines waits among the pending modules until Refresh finds them.
    /// </summary>
    internal sealed class ObjectTree : IObjectTree
    {
        private readonly Definition _root = new Definition(null, null);
        private readonly Dictionary<string, Definition> _definitions = new Dictionary<string, Definition>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, IModule> _pending = new Dictionary<string, IModule>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> _loaded = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public IDefinition Root { get { return _root; } }

        public ICollection<string> LoadedModules { get { return _loaded; } }

        public ICollection<string> PendingModules { get { return _pending.Keys; } }

        public IDefinition Find(string moduleName, string name)
        {
            Definition result;
            return _definitions.TryGetValue(Key(moduleName, name), out result) ? result : null;
        }

        public void Remove(string moduleName)
        {
            foreach (var key in _definitions.Keys.Where(k => k.StartsWith(moduleName + "::", StringComparison.OrdinalIgnoreCase)).ToList())
            {
                _definitions[key].Detach();
                _definitions.Remove(key);
            }
            _loaded.Remove(moduleName);
            _pending.Remove(moduleName);
        }

        public void Import(IEnumerable<IModule> modules)
        {
            foreach (var module in modules)
                _pending[module.Name] = module;
            Refresh();
        }

        /// <summary>
        /// Loads every pending module whose definitions can all be placed, until no more can.
        /// </summary>
        public void Refresh()
        {
            bool loadedOne = true;
            while (loadedOne)
            {
                loadedOne = false;
                foreach (var module in _pending.Values.ToList())
                {
                    if (TryLoad(module))
                    {
                        _pending.Remove(module.Name);
                        _loaded.Add(module.Name);
                        loadedOne = true;
                    }
                }
            }
        }

        public SearchResult Search(uint[] id)
        {
            IDefinition current = _root;
            int i = 0;
            for (; i < id.Length; i++)
            {
                var child = current.GetChildAt(id[i]);
                if (child == null)
                    break;
                current = child;
            }
            return new SearchResult(current, id.Skip(i).ToArray());
        }

        private bool TryLoad(IModule module)
        {
            var placed = new Dictionary<string, Definition>(StringComparer.OrdinalIgnoreCase);
            var left = module.Entities.ToList();
            bool progress = true;
            while (left.Count > 0 && progress)
            {
                progress = false;
                foreach (var entity in left.ToList())
                {
                    Definition parent = string.IsNullOrEmpty(entity.Parent) ? _root : FindParent(module, placed, entity.Parent);
                    if (parent == null)
                        continue;
                    placed[entity.Name] = new Definition(entity, parent);
                    left.Remove(entity);
                    progress = true;
                }
            }
            if (left.Count > 0)
            {
                foreach (var definition in placed.Values)
                    definition.Detach();
                return false;
            }
            foreach (var definition in placed.Values)
                _definitions[Key(module.Name, definition.Name)] = definition;
            return true;
        }

        private Definition FindParent(IModule module, Dictionary<string, Definition> placed, string name)
        {
            Definition result;
            if (placed.TryGetValue(name, out result))
                return result;
            foreach (var dependent in module.Dependents)
            {
                if (_definitions.TryGetValue(Key(dependent, name), out result))
                    return result;
            }
            return null;
        }

        private static string Key(string moduleName, string name)
        {
            return moduleName + "::" + name;
        }
    }

    public class ObjectRegistry
    {
        protected ObjectRegistry()
        {
            Tree = new ObjectTree();
        }

        public static ObjectRegistry Default
        {
            get { return DefaultObjectRegistry.Instance; }
        }

        public IObjectTree Tree { get; private set; }
    }

    /// <summary>
    /// The registry with the base of the OID tree loaded, as the SMI modules define it
    /// (SNMPv2-SMI, and RFC1155-SMI for SMIv1 modules): iso, org, dod, internet and the branches
    /// under it, such as enterprises (1.3.6.1.4.1).
    /// </summary>
    public sealed class DefaultObjectRegistry : ObjectRegistry
    {
        private static readonly Lazy<DefaultObjectRegistry> s_instance = new Lazy<DefaultObjectRegistry>(() => new DefaultObjectRegistry());

        private DefaultObjectRegistry()
        {
            var modules = new[] { "SNMPv2-SMI", "RFC1155-SMI" }.Select(name =>
            {
                var module = new MibModule(name);
                foreach (var node in new[]
                {
                    Tuple.Create("iso", "", 1u), Tuple.Create("org", "iso", 3u), Tuple.Create("dod", "org", 6u),
                    Tuple.Create("internet", "dod", 1u), Tuple.Create("directory", "internet", 1u),
                    Tuple.Create("mgmt", "internet", 2u), Tuple.Create("mib-2", "mgmt", 1u),
                    Tuple.Create("transmission", "mib-2", 10u), Tuple.Create("experimental", "internet", 3u),
                    Tuple.Create("private", "internet", 4u), Tuple.Create("enterprises", "private", 1u),
                    Tuple.Create("security", "internet", 5u), Tuple.Create("snmpV2", "internet", 6u),
                    Tuple.Create("snmpDomains", "snmpV2", 1u), Tuple.Create("snmpProxys", "snmpV2", 2u),
                    Tuple.Create("snmpModules", "snmpV2", 3u)
                })
                {
                    module.Entities.Add(new OidValueAssignment(name, node.Item1, node.Item2, node.Item3));
                }
                return (IModule)module;
            });
            Tree.Import(modules);
        }

        public static DefaultObjectRegistry Instance
        {
            get { return s_instance.Value; }
        }
    }
}
