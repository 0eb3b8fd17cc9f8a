/*
 * Search record holding a node, the node it was reached from and the cost so far. CompareTo orders
 * by ascending pathCost, so sorting puts the cheapest first.
 */
using UnityEngine;

namespace Graphs
{
	public class PathNode : System.IComparable
	{
		public Node node;
		public Node parent;
		public float pathCost;

		public PathNode(Node node, Node parent, float pathCost)
		{
			this.node = node;
			this.parent = parent;
			this.pathCost = pathCost;
		}

		public int CompareTo(object obj)
		{
			PathNode other = obj as PathNode;
			if (other == null)
			{
				throw new System.ArgumentException("Argument is not a pathnode");
			}

			if (this.pathCost <= other.pathCost)
			{
				return -1;
			}
			else
			{
				return 1;
			}
		}
	}
    
}
