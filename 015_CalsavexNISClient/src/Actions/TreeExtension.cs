using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Collections;

namespace Calsavex.NIS.Client.Actions
{
    /// <summary>
    /// Класс-расширение для иерархического дерева об.
    /// </summary>
    public static class TreeExtension
    {
        /// <summary>
        /// Флаг, сообщающий о том что процесс
        /// выбора элемента окончен
        /// </summary>
        private static bool flag;

        /// <summary>
        /// Дерево об.
        /// </summary>
        private static NAppObjectsTree Tree;

        /// <summary>
        /// Начать процесс выбора элемента
        /// </summary>
        /// <param name="tree">Дерево об.</param>
        /// <param name="dataItem">Выбранный об.</param>
        /// <param name="ic">Текущий элемент дерева.</param>
        public static void DoWork(AppObjectsTreePage page, NAppObjectsTree tree, object dataItem, ItemsControl ic)
        {
            // Tree and flag are static, so only one search may run at a time. DoWork must come
            // first so that expandBranch has a tree and no leftover match stops the walk.
            flag = false;
            Tree = tree;
            SelectItem(page, dataItem, ic);
        }

        /// <summary>
        /// Выбор элемента
        /// </summary>
        /// <param name="dataItem">Выбранный об.</param>
        /// <param name="ic">Текущий элемент иерархического дерева.</param>
        public static void SelectItem(AppObjectsTreePage page, object dataItem, ItemsControl ic)
        {
            // Entered after a match, this only clears the flag and returns without searching.
            if (flag)
            {
                flag = false;
                return;
            }

            SelectTreeViewItemForBinding(page, dataItem, ic);
        }

        /// <summary>
        /// Выбор элемента иерархического дерева
        /// </summary>
        /// <param name="dataItem">Объект приложения или элемент иерархического дерева.</param>
        /// <param name="ic">Текущий элемент иерархического дерева.</param>
        public static void SelectTreeViewItemForBinding(AppObjectsTreePage page, object dataItem, ItemsControl ic)
        {
            // Containers that are not ItemsControls arrive here as null, so that branch ends
            // without a match.
            if (ic == null || dataItem == null)
            {
                flag = false;
                return;
            }

            IItemContainerGenerator itemGenerator = ic.ItemContainerGenerator;
            // Starting before index 0 and moving forward makes GenerateNext return containers in
            // the same order as ic.Items. Disposing ends the batch even on an early return.
            using (itemGenerator.StartAt(itemGenerator.GeneratorPositionFromIndex(-1), GeneratorDirection.Forward))
            {
                foreach (object item in ic.Items)
                {
                    if (flag) return;

                    DependencyObject container = itemGenerator.GenerateNext(out var newcontainer);

                    // Only new containers need preparing. Without this step their DataContext and
                    // children would be unavailable for the match and the recursion.
                    if (newcontainer)
                    {
                        itemGenerator.PrepareItemContainer(container);
                    }

                    // Объект базы данных
                    AppObject appObject = GetAppObject(item);

                    // GetAppObjectId gives -1 when dataItem carries no AppObject. Items that are
                    // neither TreeNode nor TreeViewItem make GetAppObject throw on its cast.
                    if (appObject != null && appObject.Id == GetAppObjectId(dataItem))
                    {
                        // Значит этот объект является элементом базы SystemElem
                        if (appObject is SystemElem)
                        {
                            // Ancestors are opened through the tree lookup so the found item is
                            // visible.
                            expandBranch((appObject as SystemElem).ParentId);
                        }
                        
                        // Если текущий элемент является узлом дерева, то раскрываем его
                        if (ic is TreeViewItem)
                        {
                            (ic as TreeViewItem).IsExpanded = true;
                        }
                        
                        page.selected = container as TreeViewItem;
                        // This makes every enclosing loop return at its flag check, which ends the
                        // depth-first walk.
                        flag = true;
                        break;
                    }

                    SelectItem(page, dataItem, container as ItemsControl);
                }
            }
        }

        /// <summary>
        /// Функция раскрывает ветку, до того элемента, который надо найти
        /// </summary>
        /// <param name="parentId">Идентификатор родительского элемента</param>
        private static void expandBranch(long parentId)
        {
            // Climbing stops when a parent id has no TreeViewItem or at a CommonSystem. Any other
            // AppObject here must be a SystemElem, or the cast throws.
            if (Tree.GetItem(parentId) is TreeViewItem item)
            {
                item.IsExpanded = true;
                
                AppObject appObject = GetAppObject(item);
                
                if (appObject != null && !(appObject is CommonSystem))
                {
                    expandBranch(((SystemElem)appObject).ParentId);
                }
            }
        }

        /// <summary>
        /// Получение объекта приложения из выбранного объекта
        /// </summary>
        /// <param name="item">Тот объект, который
        /// надо получить</param>
        /// <returns>Объект приложения</returns>
        private static AppObject GetAppObject(object item)
        {
            if (item == null)
            {
                return null;
            }

            if (item is TreeNode<AppObjectNode>)
            {
                return (item as TreeNode<AppObjectNode>).Value.AppObject;
            }

            TreeViewItem treeItem = (TreeViewItem)item;
            if (treeItem.DataContext is TreeNode<AppObjectNode>)
            {
                return (treeItem.DataContext as TreeNode<AppObjectNode>).Value.AppObject;
            }
            
            return null;
        }

        /// <summary>
        /// Получение идентификатора объекта приложения
        /// </summary>
        /// <param name="item">Выбранный объект</param>
        /// <returns>Значение идентификатора,
        /// если объекта не оказался, то -1</returns>
        private static long GetAppObjectId(object item)
        {
            var appObject = GetAppObject(item);

            if (appObject == null)
            {
                // -1 is the no-object value that gets compared against Id.
                return -1;
            }

            return appObject.Id;
        }
    }
}
