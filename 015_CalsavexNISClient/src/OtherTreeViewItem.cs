/*
 * Tree node tied to one visual element type, labelled with that type's translated name, which
 * keeps a reference to its owning tree.
 */
using System;
using System.Windows.Controls;
using Calsavex.NIS.Client;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client
{
    public class OtherTreeViewItem : TreeViewItem
    {
        private NOtherTree parentTree;

        public OtherTreeViewItem(Type vEType, NOtherTree parentTree)
        {
            VisualElementType = vEType;
            // Header text comes from VisualElementTools for the given type.
            Header = SetHeader(vEType);
            this.parentTree = parentTree;
        }

        public Type VisualElementType { get; private set; }

        private string SetHeader(Type vEType)
        {
            return VisualElementTools.ObtainTranslatedTypeName(vEType);
        }
    }
}
