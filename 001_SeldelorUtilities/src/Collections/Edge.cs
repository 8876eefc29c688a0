namespace Seldelor.Utilities.Collections
{
	/// <summary>
	/// A directed edge from one vertex to another, carrying a value.
	/// </summary>
	public class Edge<TVertex, TEdge>
	{
		public Vertex<TVertex, TEdge> From { get; }
		public Vertex<TVertex, TEdge> To { get; }
		public TEdge Value { get; set; }

		public Edge(Vertex<TVertex, TEdge> from, Vertex<TVertex, TEdge> to, TEdge value)
		{
			From = from;
			To = to;
			Value = value;
		}
	}
}
