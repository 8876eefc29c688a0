namespace Seldelor.Utilities.Collections
{
	/// <summary>
	/// A directed graph: its vertices, and a view of the edges that they hold.
	/// </summary>
	public class Graph<TVertex, TEdge>
	{
		public GraphVertexCollection<TVertex, TEdge> Vertices { get; }
		public GraphEdgeCollection<TVertex, TEdge> Edges { get; }

		public Graph()
		{
			Vertices = new GraphVertexCollection<TVertex, TEdge>(this);
			Edges = new GraphEdgeCollection<TVertex, TEdge>(this);
		}
	}
}
