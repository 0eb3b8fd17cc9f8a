/*
 * Stores a directed graph: Node and Edge carry integer ids plus string properties, and Graph keeps
 * the node array, the edge array and a per-node list of outgoing edges. Each constructor numbers
 * nodes 0..n-1, so a node's id equals its array index and its adjacency slot, then adds each edge
 * only to its source's list. Nodes built from names keep the name under the "original_name"
 * property, which the name-based constructors use to resolve edge endpoints. GetNeighbours reads
 * the adjacency list to hand neighbour nodes to Algorithms.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Graphs
{
    [System.Serializable]
    public class Node
    {
        public int id;
        /// <summary>
        /// Keys are unique, and SetProperty overwrites an existing value.
        /// </summary>
        private Dictionary<string, string> properties;

        public Node(int id)
        {
            this.id = id;

            this.properties = new Dictionary<string, string>();
        }

        public bool HasProperty(string key)
        {
            return properties.ContainsKey(key);
        }

        public string GetProperty(string key)
        {
            // Returns null for a missing key instead of throwing.
            return properties.ContainsKey(key) ? properties[key] : null;
        }

        public string GetName()
        {
            // GetName and SetName share the "original_name" key with GetNode(string).
            return GetProperty("original_name");
        }

        public void SetName(string name)
        {
            SetProperty("original_name", name);
        }

        public void SetProperty(string key, string value)
        {
            properties[key] = value;
        }
    }

    [System.Serializable]
    public class Edge
    {
        public int id;
        public int source;
        public int destination;
        public EdgeType type;
        public Dictionary<string, string> properties;

        // Edge made from A -> B, if undirected, Graph will create B -> A
        public Edge(int source, int destination)
        {
            this.source = source;
            this.destination = destination;

            // Edges built without a type get EdgeType.None.
            this.type = EdgeType.None;

            this.properties = new Dictionary<string, string>();
        }

        public Edge(int source, int destination, EdgeType type)
        {
            this.source = source;
            this.destination = destination;

            this.type = type;

            this.properties = new Dictionary<string, string>();
        }

        public bool HasProperty(string key)
        {
            return properties.ContainsKey(key);
        }

        public string GetProperty(string key)
        {
            return properties.ContainsKey(key) ? properties[key] : null;
        }
    }

    [System.Serializable]
    public class Graph 
    {
        public int nodeCount;
        public Node[] nodes;

        public Edge[] edges;

        /// <summary>
        /// adjacencyList[i] holds the outgoing edges of node i, so node ids must be 0..nodeCount-1.
        /// </summary>
        private List<List<Edge>> adjacencyList;

        /// <summary>
        /// Leaves every field unset, including adjacencyList, so GetNeighbours cannot be used until
        /// it is populated.
        /// </summary>
        public Graph()
        {
        }

        /// <summary>
        /// Edges come as (source id, destination id) pairs; each id must lie in 0..nodeCount-1 or
        /// indexing adjacencyList throws.
        /// </summary>
        public Graph(int nodeCount, KeyValuePair<int, int>[] _edges)
        {
            this.nodeCount = nodeCount;
            this.nodes = new Node[nodeCount];
            this.adjacencyList = new List<List<Edge>>();

            for (int i = 0; i < nodes.Length; ++i)
            {
                nodes[i] = new Node(i);
                adjacencyList.Add(new List<Edge>());
            }

            this.edges = new Edge[_edges.Length];

            for (int i = 0; i < _edges.Length; ++i)
            {
                this.edges[i] = new Edge(_edges[i].Key, _edges[i].Value);

                // Only the source's list gets the edge, so an undirected link needs both
                // directions in the input.
                adjacencyList[this.edges[i].source].Add(this.edges[i]);
            }
        }

        /// <summary>
        /// Resolves each edge endpoint by name through GetNode, which throws on an unknown name and
        /// returns the first match when names repeat.
        /// </summary>
        public Graph(string[] nodeNames, KeyValuePair<string, string>[] _edges)
        {
            this.nodeCount = nodeNames.Length;
            this.nodes = new Node[nodeNames.Length];
            this.adjacencyList = new List<List<Edge>>();

            for (int i = 0; i < nodes.Length; ++i)
            {
                nodes[i] = new Node(i);
                nodes[i].SetName(nodeNames[i]);
                adjacencyList.Add(new List<Edge>());
            }

            this.edges = new Edge[_edges.Length];

            for (int i = 0; i < _edges.Length; ++i)
            {
                Node sourceNode = GetNode(_edges[i].Key);
                Node destinationNode = GetNode(_edges[i].Value);

                this.edges[i] = new Edge(sourceNode.id, destinationNode.id);

                adjacencyList[this.edges[i].source].Add(this.edges[i]);
            }
        }

        /// <summary>
        /// Works like the name-pair constructor, but each tuple also supplies the EdgeType, e.g.
        /// ("A", "B", EdgeType.Road) adds a road edge from A to B.
        /// </summary>
        public Graph(string[] nodeNames, Tuple<string, string, EdgeType>[] _edges)
        {
            this.nodeCount = nodeNames.Length;
            this.nodes = new Node[nodeNames.Length];
            this.adjacencyList = new List<List<Edge>>();

            for (int i = 0; i < nodes.Length; ++i)
            {
                nodes[i] = new Node(i);
                nodes[i].SetName(nodeNames[i]);
                adjacencyList.Add(new List<Edge>());
            }

            this.edges = new Edge[_edges.Length];

            for (int i = 0; i < _edges.Length; ++i)
            {
                Node sourceNode = GetNode(_edges[i].Item1);
                Node destinationNode = GetNode(_edges[i].Item2);
                EdgeType edgeType = _edges[i].Item3;

                this.edges[i] = new Edge(sourceNode.id, destinationNode.id, edgeType);

                adjacencyList[this.edges[i].source].Add(this.edges[i]);
            }
        }

        /// <summary>
        /// Linear scan over all nodes, so each lookup costs O(n); a missing name throws
        /// UnityException.
        /// </summary>
        public Node GetNode(string nodeName)
        {
            foreach (Node node in nodes)
            {
                if (node.GetProperty("original_name") == nodeName)
                {
                    return node;
                }
            }

            // Node not found
            throw new UnityException("Node not found: " + nodeName);
        }

        /// <summary>
        /// Also a linear scan, though after the constructors nodes[nodeID] holds the same node.
        /// </summary>
        public Node GetNode(int nodeID)
        {
            foreach (Node node in nodes)
            {
                if (node.id == nodeID)
                {
                    return node;
                }
            }

            // Node not found
            throw new UnityException("Node not found: " + nodeID);
        }

        /// <summary>
        /// Returns one entry per outgoing edge in insertion order, so parallel edges give the same
        /// neighbour twice; an id outside the list range throws.
        /// </summary>
        public Node[] GetNeighbours(int nodeID)
        {
            Node[] neigh = new Node[adjacencyList[nodeID].Count];

            for (int i = 0; i < adjacencyList[nodeID].Count; i++)
            {
                neigh[i] = GetNode(adjacencyList[nodeID][i].destination);
            }
            
            return neigh;
        }
    }
}
