/*
 * Runs best-first searches over a Graph, with a CostFunction pricing each edge and, for
 * reachability, deciding which nodes count. Each search keeps a Heap of PathNode entries (node,
 * parent node, accumulated cost) and a visited set of node ids. A node can sit in the heap several
 * times, but only its first extraction counts, so later stale entries are skipped. Settled entries
 * collect in a Path, and FindPath follows their parent links back from the destination.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Graphs
{
    public class Algorithms
    {
        public Algorithms()
        {
        }

        /// <summary>
        /// Collects the nodes reachable within maximumCost. Nodes failing IsValid are still
        /// expanded, so they can lead to valid nodes beyond them, but they are left out of the
        /// result.
        /// </summary>
        public static Path GetReachableNodes(Graph graph, CostFunction costFunction, Node startNode, float maximumCost)
        {
            Path paths = new Path();

            Heap<PathNode> heap = new Heap<PathNode>();
            HashSet<int> visited = new HashSet<int>();

            heap.AddItem(new PathNode(startNode, null, 0.0f));

            while (heap.Count > 0)
            {
                PathNode currentPath = heap.ExtractMinimum();
                if (visited.Contains(currentPath.node.id))
                    continue;

                if (costFunction.IsValid(currentPath.node))
                {
                    paths.AddNode(currentPath);
                }

                visited.Add(currentPath.node.id);

                Node[] neighbours = graph.GetNeighbours(currentPath.node.id);
                foreach (Node node in neighbours)
                {
                    // A node whose cost already equals the budget is not expanded further.
                    if (Mathf.Approximately(currentPath.pathCost, maximumCost))
                        continue;

                    float cost = currentPath.pathCost + costFunction.GetCost(currentPath.node, node);

                    // Approximately admits costs that equal the budget up to float rounding, e.g.
                    // three steps of 1/3 whose float sum lands slightly off a budget of 1.0. An
                    // infinite cost fails both tests and is dropped.
                    if (cost < maximumCost || Mathf.Approximately(cost, maximumCost))
                    {
                        if (!visited.Contains(node.id))
                            heap.AddItem(new PathNode(node, currentPath.node, cost));
                    }
                }
            }

            return paths;
        }

        /// <summary>
        /// Stops as soon as the destination is extracted, so its cost is final, and edges of
        /// infinite cost are never pushed. Returns null when the destination was never reached.
        /// </summary>
        public static Path FindPath(Graph graph, CostFunction costFunction, Node startNode, Node destinationNode)
        {
            Path paths = new Path();

            Heap<PathNode> heap = new Heap<PathNode>();
            HashSet<int> visited = new HashSet<int>();

            heap.AddItem(new PathNode(startNode, null, 0.0f));

            while (heap.Count > 0)
            {
                PathNode currentPath = heap.ExtractMinimum();
                if (visited.Contains(currentPath.node.id))
                    continue;

                paths.AddNode(currentPath);

                visited.Add(currentPath.node.id);

                if(currentPath.node.id == destinationNode.id)
                {
                    break;
                }

                Node[] neighbours = graph.GetNeighbours(currentPath.node.id);
                foreach (Node node in neighbours)
                {
                    if (costFunction.GetCost(currentPath.node, node) == float.PositiveInfinity)
                        continue;
                    
                    float cost = currentPath.pathCost + costFunction.GetCost(currentPath.node, node);
                    heap.AddItem(new PathNode(node, currentPath.node, cost));
                }
            }

            // Reconstruct path backwards
            Path finalPath = new Path();

            List<PathNode> inversePath = new List<PathNode>();

            // Walks parent links from the destination's entry; the start entry has a null parent,
            // which ends the walk.
            PathNode currentNode = paths.GetPathNode(destinationNode);
            if (currentNode == null) return null;

            while (currentNode != null)
            {
                inversePath.Add(currentNode);
                if (currentNode.parent == null)
                    break;
                currentNode = paths.GetPathNode(currentNode.parent);
            }

            // The walk collects nodes destination-first, so reversing gives start-to-destination
            // order, e.g. C, B, A becomes A, B, C.
            inversePath.Reverse();

            // Copy to output
            foreach (PathNode pathNode in inversePath)
            {
                finalPath.AddNode(pathNode);
            }

            return finalPath;
        }

        /// <summary>
        /// Returns the destination's accumulated cost from FindPath, or positive infinity when no
        /// path exists; e.g. two unit-cost steps give 2.
        /// </summary>
        public static float GetDistance(Graph graph, CostFunction costFunction, Node startNode, Node destinationNode)
        {
            Path resultPath = FindPath(graph, costFunction, startNode, destinationNode);

            if (resultPath == null)
            {
                return float.PositiveInfinity;
            }

            foreach (PathNode node in resultPath.Nodes)
            {
                if (node.node.id == destinationNode.id)
                {
                    return node.pathCost;
                }
            }

            return float.PositiveInfinity;
        }

        /// <summary>
        /// Settles every node reachable through finite-cost edges, with no budget or target, and
        /// returns each once with its cheapest cost and parent. IsValid is not consulted.
        /// </summary>
        public static Path GetDistanceFromAll(Graph graph, CostFunction costFunction, Node startNode)
        {
            Path paths = new Path();

            Heap<PathNode> heap = new Heap<PathNode>();
            HashSet<int> visited = new HashSet<int>();

            heap.AddItem(new PathNode(startNode, null, 0.0f));

            while (heap.Count > 0)
            {
                PathNode currentPath = heap.ExtractMinimum();
                if (visited.Contains(currentPath.node.id))
                    continue;

                paths.AddNode(currentPath);

                visited.Add(currentPath.node.id);

                Node[] neighbours = graph.GetNeighbours(currentPath.node.id);
                foreach (Node node in neighbours)
                {
                    if (costFunction.GetCost(currentPath.node, node) == float.PositiveInfinity)
                        continue;

                    float cost = currentPath.pathCost + costFunction.GetCost(currentPath.node, node);
                    heap.AddItem(new PathNode(node, currentPath.node, cost));
                }
            }
                
            return paths;
        }
    }
}
