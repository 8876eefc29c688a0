/*
 * Wraps an AppObject for a checkable tree view, with check, expand, last-child and has-children
 * flags that raise change notifications through SetProperty. GetTreeNodeViewFilter turns a plain
 * node filter into a view filter that also refreshes these flags. It marks which child is last,
 * collapses leaves, records whether a node has children, and unchecks and disables nodes the
 * filter rejects.
 */
using Seldelor.Utilities.Bindable;
using System;
using Calsavex.NIS.Common.Collections;

namespace Calsavex.NIS.Common
{
	public class AppObjectAdapter : BindableBase, IDeviceElementBroker
	{
		private readonly AppObject _deviceElement;

		public override string ToString()
		{
			if (DeviceElement == null)
				return base.ToString();

			return DeviceElement.Name;
		}

		public AppObjectAdapter(AppObject appObject)
		{
			_deviceElement = appObject;
			// Set through the field, so a new adapter starts checkable without raising a change
			// notification.
			_canCheck = true;
		}

		public string Name { get { return DeviceElement.Name; } }
		public RelayCommand<TreeNode<AppObjectAdapter>> CheckAllCommand { get; set; }
		public RelayCommand<TreeNode<AppObjectAdapter>> UncheckAllCommand { get; set; }

		private bool? _isChecked;
		public virtual bool? IsChecked
		{
			get { return _isChecked; }
			set
			{
				SetProperty(ref _isChecked, value, "IsChecked");
			}
		}

		private bool _canCheck;
		public bool CanCheck
		{
			get { return _canCheck; }
			set
			{
				SetProperty(ref _canCheck, value, "CanCheck");
			}
		}

		private bool _isExpanded;
		public bool IsExpanded
		{
			get { return _isExpanded; }
			set
			{
				SetProperty(ref _isExpanded, value, "IsExpanded");
			}
		}

		private bool _isLast;
		public bool IsLast
		{
			get { return _isLast; }
			set
			{
				SetProperty(ref _isLast, value, "IsLast");
			}
		}

		private bool _hasChildren;
		public bool HasChildren
		{
			get { return _hasChildren; }
			set
			{
				SetProperty(ref _hasChildren, value, "HasChildren");
			}
		}

		public long DeviceElementId
		{
			get { return DeviceElement.Id; }
		}

		public AppObject DeviceElement
		{
			get { return _deviceElement; }
		}

		public virtual void AddChild(AppObject child)
		{
		}

		public static Func<TreeNode<T>, bool> GetTreeNodeViewFilter<T>(Func<TreeNode<T>, bool> FilterNode) where T : AppObjectAdapter
		{
			return new Func<TreeNode<T>, bool>(node =>
				{
					if (node.HasChildren)
					{
						// Every child except the last is cleared and the last is set. With three
						// children, indices 0 and 1 get IsLast false and index 2 gets true.
						for (int i = 0; i < node.Children.Count - 1; i++)
							node.Children[i].Value.IsLast = false;

						node.Children[node.Children.Count - 1].Value.IsLast = true;
					}
					else
					{
						if (node.Value != null)
							node.Value.IsExpanded = false;
					}

					if (node.Value != null)
					{
						node.Value.HasChildren = node.HasChildren;

						// Rejected nodes also lose their check, so an item the filter drops never
						// stays selected.
						if (FilterNode(node))
						{
							node.Value.CanCheck = true;
							return true;
						}
						else
						{
							node.Value.CanCheck = false;
							node.Value.IsChecked = false;

							return false;
						}
					}
					else
						return false;
				});
		}
	}
}
