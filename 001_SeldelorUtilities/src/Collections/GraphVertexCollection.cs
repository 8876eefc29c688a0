/*
 * Holds a graph's vertices in insertion order and ties each one to the graph while it is a member.
 * Removing or clearing cuts every edge to and from the vertex at both ends and unlinks it, so it
 * can be added to a graph again.
 */
using System;
using System.Collections.Generic;


namespace Seldelor.Utilities.Collections
{
	public class GraphVertexCollection<TVertex,TEdge> : ICollection<Vertex<TVertex,TEdge>>
	{
		public Graph<TVertex,TEdge> Graph { get; private set; }
        private IList<Vertex<TVertex, TEdge>> Vertices { get; }

		internal GraphVertexCollection(Graph<TVertex, TEdge> graph)
        {
			Graph = graph ?? throw new ArgumentNullException("graph");
			Vertices = new List<Vertex<TVertex, TEdge>>();
		}

		#region IEnumerable<Vertex<TVertex,TEdge>> Members

		public IEnumerator<Vertex<TVertex,TEdge>> GetEnumerator()
		{
			return Vertices.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion

		#region ICollection<Vertex<TVertex,TEdge>> Members

		public int Count
		{
			get { return Vertices.Count; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public void Add(Vertex<TVertex, TEdge> vertex)
		{
			// A vertex already in any graph, this one included, is refused, which also keeps
			// duplicates out.
			if (vertex.Graph != null) throw new InvalidOperationException();
			Vertices.Add(vertex);
			vertex.Graph = this.Graph;
		}

		public void Clear()
		{
			// As in Remove, each vertex loses its edges and its Graph link.
			foreach (var vertex in Vertices)
			{
				vertex.OutgoingEdges.Clear();
				vertex.IncomingEdges.Clear();
				vertex.Graph = null;
			}
			Vertices.Clear();
		}

		public bool Contains(Vertex<TVertex, TEdge> vertex)
		{
			return Vertices.Contains(vertex);
		}

		public void CopyTo(Vertex<TVertex, TEdge>[] array, int arrayIndex)
		{
			Vertices.CopyTo(array, arrayIndex);
		}

		public bool Remove(Vertex<TVertex, TEdge> vertex)
		{
			if (Vertices.Remove(vertex) == false) return false;
			// Clearing through the edge collections also drops these edges from the neighbors'
			// lists.
			vertex.OutgoingEdges.Clear();
			vertex.IncomingEdges.Clear();
			vertex.Graph = null;
			return true;
		}

		#endregion
	}
}
