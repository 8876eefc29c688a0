/*
 * One side of a vertex's edge list: the outgoing side holds edges whose From is the owner, and the
 * incoming side those whose To is. Adding, removing or clearing on either side also updates the
 * matching list at the edge's other end, so each edge sits in both ends' lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;


namespace Seldelor.Utilities.Collections
{
	public class VertexEdgeCollection<TVertex,TEdge> : ICollection<Edge<TVertex,TEdge>>
	{
        internal Vertex<TVertex, TEdge> Owner { get; private set; }
        private IList<Edge<TVertex, TEdge>> Edges { get; }
        private bool Outgoing { get; }
        
		internal VertexEdgeCollection(Vertex<TVertex, TEdge> ownwer, bool outgoing)
		{
			Owner = ownwer;
			Outgoing = outgoing;
			Edges = new List<Edge<TVertex, TEdge>>();
		}

		public int Count
		{
			get { return Edges.Count; }
		}


		#region ICollection<Edge<TVertex,TEdge>> Members

		public bool IsReadOnly
		{
			get { return Edges.IsReadOnly; }
		}

		public void Add(Edge<TVertex, TEdge> edge)
		{
			if (Outgoing)
			{
				if (edge.From != Owner) throw new InvalidOperationException();
				Edges.Add(edge);
				// Writes the other end's inner list directly, because its Add would call back here
				// and store the edge twice.
				edge.To.IncomingEdges.Edges.Add(edge);
			}
			else
			{
				if (edge.To != Owner) throw new InvalidOperationException();
				Edges.Add(edge);
				edge.From.OutgoingEdges.Edges.Add(edge);
			}
		}

		public void Clear()
		{
			if (Outgoing)
			{
				// Only the other ends change inside the loop. This list is cleared afterwards,
				// since removing from it while enumerating would throw.
				foreach (Edge<TVertex, TEdge> edge in Edges)
				{
					edge.To.IncomingEdges.Edges.Remove(edge);
				}
			}
			else
			{
				foreach (Edge<TVertex, TEdge> edge in Edges)
				{
					edge.From.OutgoingEdges.Edges.Remove(edge);
				}
			}
			Edges.Clear();
		}

		public bool Contains(Edge<TVertex, TEdge> edge)
		{
			return Edges.Contains(edge);
		}

		public void CopyTo(Edge<TVertex, TEdge>[] array, int arrayIndex)
		{
			Edges.CopyTo(array, arrayIndex);
		}

		public bool Remove(Edge<TVertex, TEdge> edge)
		{
			if (Edges.Remove(edge) == false) return false;
			if (Outgoing)
			{
				// The result reports the removal at the other end, after this side has already
				// dropped the edge.
				return edge.To.IncomingEdges.Edges.Remove(edge);
			}
			return edge.From.OutgoingEdges.Edges.Remove(edge);
		}

		#endregion

		#region IEnumerable<Edge<TVertex,TEdge>> Members

		public IEnumerator<Edge<TVertex, TEdge>> GetEnumerator()
		{
			return Edges.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		#endregion
	}
}
