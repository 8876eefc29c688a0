/*
 * Finds the row and cell containers of a WPF DataGrid by index and starts editing a cell in the
 * selected row. A row that has not been generated, for example one skipped by virtualization, has
 * no container. GetRow and GetCell scroll the item into view and look again. GetCell by row and
 * column indexes chains GetRow and then the row-based GetCell, which searches the row's visual
 * tree for its cells presenter.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace Utilities.WPF
{
	public static class DataGridExtension
	{
		public static void InSelectedRowStartEditingCell( this DataGrid grid, int columnIndex )
		{
			// With no selected row SelectedIndex is -1 and there is nothing to edit.
			var selectedRow = grid.SelectedIndex;
			if( selectedRow < 0 )
				return;
			var cell = grid.GetCell( selectedRow , columnIndex );
			cell.Focus();
			// Focusing the cell first makes it the current cell, so BeginEdit edits that cell.
			grid.BeginEdit();
		}


		public static DataGridRow GetRow( this DataGrid grid, int index )
		{
			// Returns null while the row has no generated container.
			var row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex( index );

			if( row == null )
			{
				grid.UpdateLayout();
				// Scrolling the item into view makes the generator create its container. The
				// second lookup can still return null.
				grid.ScrollIntoView( grid.Items[ index ] );
				row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(index);
			}

			return row;
		}


		public static DataGridCell GetCell( this DataGrid grid, DataGridRow row, int column )
		{
			if( row != null )
			{
				var presenter = GetVisualChild<System.Windows.Controls.Primitives.DataGridCellsPresenter>(row);
				if (presenter == null)
				{
					grid.ScrollIntoView( row.Item, grid.Columns[column] );
					presenter = GetVisualChild<System.Windows.Controls.Primitives.DataGridCellsPresenter>(row);
				}

				return (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex( column );
			}

			return null;
		}


		public static T GetVisualChild<T>( Visual parent ) where T : Visual
		{
			// Searches depth-first, checking each child's whole subtree before its next sibling.
			// Returns default(T), which is null, when nothing matches.
			T child = default( T );

			var numVisuals = VisualTreeHelper.GetChildrenCount( parent );
			for( int i = 0; i < numVisuals; i++ )
			{
				var v = (Visual)VisualTreeHelper.GetChild( parent, i );
				child = v as T;
				if( child == null )
				{
					child = GetVisualChild<T>( v );
				}
				if( child != null )
				{
					break;
				}
			}
			return child;
		}


		public static DataGridCell GetCell( this DataGrid grid, int row, int column )
		{

			var rowContainer = grid.GetRow( row );
			return grid.GetCell( rowContainer, column );
		}
	}
}
