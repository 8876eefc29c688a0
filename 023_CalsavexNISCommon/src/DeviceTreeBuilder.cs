/*
 * Builds a tree of AppObject items in which every node carries a broker object made by a supplied
 * factory. AddRange feeds the items, plus one extra empty AppObject, into the base TreeBuilder and
 * resolves the parent-child links through the parents provider. ToTree then takes the unresolved
 * item with Id 0 as the root, and Build recursively wraps that item and its children. FindParents
 * works on a finished tree and matches an object's parents back to tree nodes by id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calsavex.NIS.Common.Collections;
using Calsavex.NIS.Common.Helpers;

namespace Calsavex.NIS.Common
{
    // Generic - use for wrap tree node object
    class DeviceElementBroker : IDeviceElementBroker
    {
        private readonly AppObject _deviceElement;

        public DeviceElementBroker(AppObject deviceElement)
        {
            _deviceElement = deviceElement;
        }

        public long DeviceElementId
        {
            get
            {
                return _deviceElement.Id;
            }
        }

        public AppObject DeviceElement
        {
            get
            {
                return _deviceElement;
            }
        }

        public void AddChild(AppObject child)
        {
        }
    }
    // Generic - use for wrap tree node object
    class DeviceElementBrokerFactory : IDeviceElementBrokerFactory<DeviceElementBroker>
    {
        public DeviceElementBroker CreateBrokerInstance(AppObject deviceElement)
        {
            return new DeviceElementBroker(deviceElement);
        }
    }
    public class DeviceTreeBuilder<T> : TreeBuilder<AppObject>
        where T : IDeviceElementBroker
    {
        private IDeviceElementBrokerFactory<T> _brokerFactory;

        /// <summary>
        /// Uses AppObjectParentsProvider to link items, while the other constructor takes a custom
        /// provider. Both constructors reject a null factory with ArgumentNullException.
        /// </summary>
        public DeviceTreeBuilder(IDeviceElementBrokerFactory<T> brokerFactory)
            : base(new AppObjectParentsProvider())
        {
            if (brokerFactory == null)
            {
                throw new ArgumentNullException();
            }

            _brokerFactory = brokerFactory;
        }

        public DeviceTreeBuilder(IDeviceElementBrokerFactory<T> brokerFactory, IParentsProvider<AppObject> parrentProvier)
            : base(parrentProvier)
        {
            if (brokerFactory == null)
            {
                throw new ArgumentNullException();
            }

            _brokerFactory = brokerFactory;
        }

        public IDeviceElementBrokerFactory<T> BrokerFactory
        {
            get
            {
                return _brokerFactory;
            }
        }

        public void AddRange(List<AppObject> appObjects)
        {
            // The empty AppObject is added after the given items and before Resolve, so the
            // builder holds an extra top item even when the list is null or empty.
            var rootNode = new AppObject();

            if (appObjects != null)
            {
                Add((IEnumerable<AppObject>)appObjects);
            }

            Add(rootNode);

            Resolve();
        }

        public TreeNode<T> ToTree()
        {
            // Picks the first unresolved item with Id 0. If there is no such item, FirstOrDefault
            // gives null and Build receives it.
            var root = UnresolvedChildren.Where(u => u.Id == 0)
                     .FirstOrDefault();

            return Build(root);
        }

        /// <summary>
        /// Flattens the whole tree into its AppObjects so that GetParents can search them. Then,
        /// for each parent in the order returned, it collects every node with the same id. A parent
        /// with no matching node adds nothing, and all nodes that share an id are added.
        /// </summary>
        public List<TreeNode<T>> FindParents(TreeNode<T> root, AppObject appObject)
        {
            // Find Parents id
            var allObjects = root.Select(n => n.Value.DeviceElement).ToList();

            var parents = appObject.GetParents(allObjects);

            var parentNodes = new List<TreeNode<T>>();

            foreach (var parent in parents)
            {
                foreach (var node in root)
                {
                    if (parent.Id == node.Value.DeviceElementId)
                    {
                        parentNodes.Add(node);
                    }
                }
            }
            return parentNodes;
        }

        private TreeNode<T> Build(AppObject root)
        {
            // Each node gets its broker from the factory. The children listed for this object in
            // the base parent-children map are then built depth first, in the map's order.
            var node = new TreeNode<T>(BrokerFactory.CreateBrokerInstance(root));

            foreach (var child in _parentChildrenMap[root])
            {
                var childNode = Build(child);
                node.Children.Add(childNode);
            }

            return node;
        }
    }
}
