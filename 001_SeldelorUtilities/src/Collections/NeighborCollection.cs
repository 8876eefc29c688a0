/*
 * Lists the vertices at the far end of one vertex's outgoing edges, or the near end of its
 * incoming ones. The list is read afresh from the current edge lists on every enumeration rather
 * than stored. A vertex joined by two edges appears twice, and a self loop yields the owner
 * itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Seldelor.Utilities.Collections
{
	public class NeighborCollection<TVertex,TEdge> : IEnumerable<Vertex<TVertex,TEdge>>
	{
        internal Vertex<TVertex, TEdge> Owner { get; private set; }
        private bool Outgoing { get; }
    
        
		public NeighborCollection(Vertex<TVertex,TEdge> owner, bool outgoing)
		{
			Owner = owner ?? throw new ArgumentNullException("owner");
			Outgoing = outgoing;
		}

		#region IEnumerable<Vertex<TVertex,TEdge>> Members

		public IEnumerator<Vertex<TVertex, TEdge>> GetEnumerator()
		{
			return new NeighborEnumerator<TVertex,TEdge>(Owner, Outgoing);
		}

		IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion
	}

	internal class NeighborEnumerator<TVertex, TEdge> : IEnumerator<Vertex<TVertex,TEdge>>
	{
        private IEnumerator<Edge<TVertex,TEdge>> EdgeEnumerator { get; }
        private bool Outgoing { get; }

        public Vertex<TVertex,TEdge> Current { get; private set; }
        object IEnumerator.Current => Current;
        
		public NeighborEnumerator(Vertex<TVertex,TEdge> vertex, bool outgoing)
		{
			if (vertex == null) throw new ArgumentNullException("vertex");
			Outgoing = outgoing;
			EdgeEnumerator = (Outgoing ? vertex.OutgoingEdges : vertex.IncomingEdges).GetEnumerator();
		}


		public void Dispose()
		{
			EdgeEnumerator.Dispose();
		}

		public bool MoveNext()
		{
			if (EdgeEnumerator.MoveNext())
			{
				// Outgoing edges lead to To and incoming edges come from From. The enumerator
				// wraps the vertex's edge List, so changing those edges mid-loop throws
				// InvalidOperationException.
				Current = Outgoing ? EdgeEnumerator.Current.To : EdgeEnumerator.Current.From;
				return true;
			}
			Current = null;
			return false;
		}

		/// <summary>
		/// Reset is unsupported; call GetEnumerator again to restart.
		/// </summary>
		public void Reset()
		{
			throw new NotSupportedException();
		}
	}
}
