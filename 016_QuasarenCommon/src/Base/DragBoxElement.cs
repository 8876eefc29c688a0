/*
 * Typed view over DragBox. Both constructors hand the base a List<T>, and a single element is
 * wrapped in a one-item list.
 */
using System.Collections.Generic;

namespace Quasaren.Common.Base
{
	public class DragBoxElement<T> : DragBox
	{
		public DragBoxElement(List<T> elements)
			: base(elements)
		{
		}

		public DragBoxElement(T element)
			: base(new List<T>(new T[] { element }))
		{
		}

		public List<T> Items { get { return obj as List<T>; } }

		public T FirstItems { get { if (Items != null && Items.Count > 0) return Items[0]; else return default(T); } }

		private int numElement = -1;
		public int NumElement
		{
			// The stored index is reported only while exactly one item is held; with any other
			// count it is -1.
			get { if (Items.Count == 1) return numElement; else return -1; }
			set { numElement = value; }
		}
	}
}
