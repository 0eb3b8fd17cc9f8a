/*
 * Ordered list of PathNodes built with AddNode. Nodes returns a copied array, and GetPathNode
 * finds an entry by node id with a linear search, returning null if none matches.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Graphs
{
	public class Path
	{
		List<PathNode> nodes;

		public Path()
		{
			nodes = new List<PathNode>();
		}

		public PathNode[] Nodes
		{
			get
			{
				return nodes.ToArray();
			}
		}

		public void AddNode(PathNode node)
		{
			nodes.Add(node);
		}

		public PathNode GetPathNode(Node node)
		{
			for (int i = 0; i < nodes.Count; i++)
			{
				if (nodes[i].node.id == node.id)
				{
					return nodes[i];
				}
			}

			return null;
		}
	}
}
