using System;

namespace Quasaren.Common.Base
{
	/// <summary>
	/// A concrete POD class to store any unit location
	/// </summary>
	[Serializable]
	public class ObjectLocation
	{
		int level;
		int id;
		int node;

		/// <summary>
		/// Builds uninitialized version
		/// </summary>
		public ObjectLocation()
			: this(0, 0, 0)
		{
		}

		/// <summary>
		/// Builds location on the specified lavel and ID without nodes
		/// </summary>
		/// <param name="level">Object level</param>
		/// <param name="id">Object ID</param>
		public ObjectLocation(int level, int id)
			: this(level, id, 0)
		{
		}

		/// <summary>
		/// Builds location on the specified level and ID with node being specified
		/// </summary>
		/// <param name="level">Object level</param>
		/// <param name="id">Object ID</param>
		/// <param name="node">Object node</param>
		public ObjectLocation(int level, int id, int node)
		{
			this.level = level;
			this.id = id;
			this.node = node;
		}

		/// <summary>
		/// POD for Node
		/// </summary>
		public int Node
		{
			get { return node; }
			set { node = value; }
		}
		/// <summary>
		/// POD for Level
		/// </summary>
		public int Level
		{
			get { return level; }
			set { level = value; }
		}
		/// <summary>
		/// POD  for ID
		/// </summary>
		public int Id
		{
			get { return id; }
			set { id = value; }
		}

		public override string ToString()
		{
			// Example: (2, 15, 0) gives "Level: 2, Id: 15, Node: 0".
			return "Level: " + level.ToString() + ", Id: " + id.ToString() + ", Node: " + node.ToString();
		}
	}
}
