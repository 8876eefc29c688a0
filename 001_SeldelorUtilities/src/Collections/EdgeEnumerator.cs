using System;
using System.Collections;
using System.Collections.Generic;

namespace Seldelor.Utilities.Collections
{
	/// <summary>
	/// Walks the outgoing edges of each vertex in turn, so every edge of the graph comes once.
	/// </summary>
	internal class EdgeEnumerator<TVertex, TEdge> : IEnumerator<Edge<TVertex, TEdge>>
	{
		private IEnumerator<Vertex<TVertex, TEdge>> VertexEnumerator { get; }
		private IEnumerator<Edge<TVertex, TEdge>> edgeEnumerator;

		public Edge<TVertex, TEdge> Current { get; private set; }
		object IEnumerator.Current => Current;

		public EdgeEnumerator(IEnumerator<Vertex<TVertex, TEdge>> vertexEnumerator)
		{
			VertexEnumerator = vertexEnumerator ?? throw new ArgumentNullException("vertexEnumerator");
		}

		public bool MoveNext()
		{
			while (edgeEnumerator == null || !edgeEnumerator.MoveNext())
			{
				edgeEnumerator?.Dispose();
				if (!VertexEnumerator.MoveNext())
				{
					edgeEnumerator = null;
					Current = null;
					return false;
				}
				edgeEnumerator = VertexEnumerator.Current.OutgoingEdges.GetEnumerator();
			}
			Current = edgeEnumerator.Current;
			return true;
		}

		public void Dispose()
		{
			edgeEnumerator?.Dispose();
			VertexEnumerator.Dispose();
		}

		public void Reset()
		{
			throw new NotSupportedException();
		}
	}
}
