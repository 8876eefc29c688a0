/*
 * Builds a filtered device tree of restriction-property adapters for a multi-binding. The first
 * bound value is the restriction property list passed to the adapter factory, and the second is a
 * predicate on device element ids. Every current app object from the client-side singleton is
 * added to the builder, and the top-level nodes of the filtered view are returned.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Collections;

namespace Calsavex.NIS.Client.Converters
{
    public class RestrictionPropertiesToTreeNodesConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The predicate is kept in a field because FilterNode, handed to the view as its
            // filter, reads it, so it must be set before CreateTreeNodes runs. A converter
            // instance shared by several bindings holds only the latest predicate.
            isFiltered = values[1] as Func<long, bool>;
            DeviceTreeBuilder<AppObjectRestrictionPropertyAdapter> builder =
                new DeviceTreeBuilder<AppObjectRestrictionPropertyAdapter>(
                    new AppObjectRestrictionPropertyAdapterFactory(values[0] as List<RestrictionPropertyListItem>));
            builder.AddRange(ClientSide.Instance.CurrentAppObjects);

            return CreateTreeNodes(builder);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private Func<long, bool> isFiltered;

        private IList<TreeNode<AppObjectRestrictionPropertyAdapter>> CreateTreeNodes(DeviceTreeBuilder<AppObjectRestrictionPropertyAdapter> builder)
        {
            TreeNodeView<AppObjectRestrictionPropertyAdapter> view =
                TreeNodeView<AppObjectRestrictionPropertyAdapter>.CreateView(builder.ToTree(), null, null, null, int.MaxValue, null);
            view.Filter = AppObjectAdapter.GetTreeNodeViewFilter<AppObjectRestrictionPropertyAdapter>(FilterNode);
            return view.Root.Children;
        }

        /// <summary>
        /// If the second bound value was not a Func&lt;long, bool&gt;, isFiltered is null and this
        /// call throws.
        /// </summary>
        private bool FilterNode(TreeNode<AppObjectRestrictionPropertyAdapter> node) =>
            isFiltered(node.Value.DeviceElementId);
    }
}
