/*
 * Presents every edge of a graph as one collection without storing edges itself. Each edge lives
 * in the OutgoingEdges list of its From vertex, and every member reads or changes those lists
 * across Graph.Vertices. Adding goes through the source vertex's outgoing list, which also records
 * the edge in the target's incoming list, so both ends stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Seldelor.Utilities.Collections
{
	public class GraphEdgeCollection<TVertex,TEdge> : ICollection<Edge<TVertex,TEdge>>
	{
		public Graph<TVertex,TEdge> Graph {get;internal set;}

        internal GraphEdgeCollection(Graph<TVertex,TEdge> graph)
		{
			Graph = graph ?? throw new ArgumentNullException("graph");
		}

		#region IEnumerable<Edge<TVertex,TEdge>> Members

		public IEnumerator<Edge<TVertex,TEdge>> GetEnumerator()
		{
			IEnumerator<Vertex<TVertex,TEdge>> vertex_enumerator = Graph.Vertices.GetEnumerator();
			return new EdgeEnumerator<TVertex, TEdge>(vertex_enumerator);
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		#endregion

		#region ICollection<Edge<TVertex,TEdge>> Members

		public int Count
		{
			get
			{
				// Sums each vertex's outgoing count: vertices with 2, 0 and 3 outgoing edges give
				// 5. Incoming lists are not added, so no edge is counted twice.
				return this.Graph.Vertices.Select<Vertex<TVertex, TEdge>, int>
					(delegate(Vertex<TVertex, TEdge> v) { return v.OutgoingEdges.Count; })
					.Aggregate<int, int>(0, delegate(int c0, int c1) { return c0 + c1; });
			}
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public void Add(Edge<TVertex, TEdge> edge)
		{
			if (edge.From.Graph != Graph) throw new InvalidOperationException();
			edge.From.OutgoingEdges.Add(edge);
		}

		public void Clear()
		{
			foreach (Vertex<TVertex, TEdge> vertex in Graph.Vertices)
			{
				vertex.OutgoingEdges.Clear();
			}
		}

		public bool Contains(Edge<TVertex, TEdge> edge)
		{
			if (edge.From.Graph != Graph) return false;
			return edge.From.OutgoingEdges.Contains(edge);
		}

		public void CopyTo(Edge<TVertex, TEdge>[] array, int arrayIndex)
		{
			if (array == null) throw new ArgumentNullException("array");
			// An arrayIndex equal to array.Length throws even when the graph has no edges.
			if (arrayIndex < 0 || arrayIndex >= array.Length) throw new ArgumentOutOfRangeException("arrayIndex");
			if ((array.Length - arrayIndex) < this.Count) throw new ArgumentException();
			Int32 c = arrayIndex;
			foreach (Vertex<TVertex, TEdge> vertex in Graph.Vertices)
			{
				// Copies vertex by vertex in Graph.Vertices order, advancing c by each list's size
				// so the blocks sit back to back.
				vertex.OutgoingEdges.CopyTo(array, c);
				c += vertex.OutgoingEdges.Count;
			}
		}

		public bool Remove(Edge<TVertex, TEdge> edge)
		{
			return edge.From.OutgoingEdges.Remove(edge);
		}

		#endregion
	}
}
