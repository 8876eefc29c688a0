using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Utilities.WPF
{


	public static class DependencyObjExtensions
	{

		/// <summary>
		/// returns first found child
		/// </summary>
		public static T FindChild<T>( this DependencyObject parent ) where T : DependencyObject
		{
			// Matches any child of type T, returning the first in search order.
			return FindChild<T>( parent, child => true );
		}


		public static T FindChild<T>( this DependencyObject parent, Func<T, Boolean> predicate ) where T : DependencyObject
		{
			return FindChildren( parent, predicate ).FirstOrDefault();
		}


		/// <summary>
		/// Lazy depth-first search that also yields matches nested inside other matches.
		/// </summary>
		public static IEnumerable<T> FindChildren<T>( this DependencyObject parent, Func<T, Boolean> predicate )
			where T : DependencyObject
		{

			var children = new List<DependencyObject>();
			// Visual-tree children are gathered only for visuals, then logical children added, so
			// content outside the visual tree is still found.
			if( parent is Visual || parent is Visual3D )
			{
				for( int i = 0, count = VisualTreeHelper.GetChildrenCount( parent ); i < count; i++ )
				{
					children.Add( VisualTreeHelper.GetChild( parent, i ) );
				}
			}

			foreach( var child in LogicalTreeHelper.GetChildren( parent ).OfType<DependencyObject>() )
			{
				// Skips logical children already reachable through the visual tree, so a node reached
				// through both trees is visited only once.
				if( !children.Contains( child )
					&& !( ( parent is Visual || parent is Visual3D )
						&& ( ( child is Visual && ( (Visual)child ).IsDescendantOf( parent ) )
							|| ( child is Visual3D && ( (Visual3D)child ).IsDescendantOf( parent ) ) ) ) )
				{
					children.Add( child );
				}
			}

			foreach( var child in children )
			{
				// Check if this is the specific type of control we are searching for
				if( child is T && predicate( (T)child ) )
				{
					yield return (T)child;
				}

				// Recursive call to go deeper into the tree
				foreach( var childOfChild in FindChildren<T>( child, predicate ) )
				{
					yield return childOfChild;
				}
			}
		}
	}
}
