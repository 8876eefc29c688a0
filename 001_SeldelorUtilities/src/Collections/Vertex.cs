/*
 * A graph node holding a value, a link to its graph, its incoming and outgoing edge lists, and
 * neighbor views, all bound to this vertex when it is built.
 */
namespace Seldelor.Utilities.Collections
{
	public class Vertex<TVertex, TEdge>
	{
        public Graph<TVertex, TEdge> Graph { get; internal set; }
        public TVertex Value { get; set; }
        public VertexEdgeCollection<TVertex, TEdge> IncomingEdges { get; }
        public VertexEdgeCollection<TVertex, TEdge> OutgoingEdges { get; }
        public NeighborCollection<TVertex, TEdge> IncomingNeighbors { get; }
        public NeighborCollection<TVertex, TEdge> OutgoingNeighbors { get; }
        
        
        /// <summary>
        /// Starts with no graph; GraphVertexCollection.Add sets the link and refuses vertices that
        /// are already linked.
        /// </summary>
        public Vertex(TVertex value) : this(null, value) => this.Value = value;
        
		internal Vertex(Graph<TVertex, TEdge> graph, TVertex value)
		{
			Graph = graph;
            Value = value;
			IncomingEdges = new VertexEdgeCollection<TVertex, TEdge>(this, false);
			OutgoingEdges = new VertexEdgeCollection<TVertex, TEdge>(this, true);
			IncomingNeighbors = new NeighborCollection<TVertex, TEdge>(this, false);
			OutgoingNeighbors = new NeighborCollection<TVertex, TEdge>(this, true);
		}

		public override string ToString()
		{
			return Value.ToString();
		}
    }
}
