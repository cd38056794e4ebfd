/*
 * An undirected graph over arbitrary items, which get dense integer ids in the order they are
 * first looked up. Nodes sit in a list indexed by id, a hashtable maps each item to its node, and
 * a set of normalized edges keeps duplicates out. Each node keeps an adjacency list and a count of
 * neighbours still alive. Kill marks a node dead and lowers its neighbours' counts, so a caller
 * can remove nodes one by one while tracking the degree that remains. Nodes are created implicitly
 * by the item indexer, including through AddEdge(object, object).
 */
using System;
using System.Collections;

namespace Utilities
{
    /// <summary>
    /// Undirected graph of arbitrary items
    /// </summary>
    public class Graph
    {
        /// <summary>
        /// A node's Id equals its position here, because ids are assigned as nodes.Count when the
        /// node is created.
        /// </summary>
        private ArrayList nodes;
        /// <summary>
        /// Used as a set: each Edge is both key and value, and lookups rely on Edge's value
        /// equality.
        /// </summary>
        private Hashtable edges;
        private Hashtable itemToNode;

        public Graph()
        {
            nodes = new ArrayList();
            edges = new Hashtable();
            itemToNode = new Hashtable();
        }

        public Graph(int capacity)
        {
            nodes = new ArrayList(capacity);
            edges = new Hashtable(capacity);
            itemToNode = new Hashtable(capacity);
        }

        public int NodeCount { get { return nodes.Count; } }

        /// <summary>
        /// Returns null for an unknown item and, unlike this[object], creates nothing.
        /// </summary>
        public Node LookupNode(Object item)
        {
            return (Node)itemToNode[item];
        }

        /// <summary>
        /// Retrieve a node from the graph by its id
        /// </summary>
        public Node this[int id] { get { return (Node)nodes[id]; } }

        /// <summary>
        /// Retrieve a node from the graph by the value it stores
        /// </summary>
        public Node this[object item]
        {
            // A read can add a node: three new items looked up in turn get ids 0, 1 and 2.
            get
            {
                Node retval = (Node)itemToNode[item];
                if (retval == null)
                {
                    retval = new Node(nodes.Count, item);
                    nodes.Add(retval);
                    itemToNode[item] = retval;
                }
                return retval;
            }
        }

        public void AddEdge(int id1, int id2)
        {
            // Ordering the pair makes (5,2) and (2,5) the same Edge(2,5), so the Contains check
            // catches both directions. Both ids must already exist, since this[int] indexes the
            // node list directly.
            int tid1 = id1 > id2 ? id2 : id1;
            int tid2 = id1 > id2 ? id1 : id2;

            Edge edge = new Edge(tid1, tid2);

            if (edges.Contains(edge))
                return;

            edges.Add(edge, edge);

            Node n1 = this[tid1];
            Node n2 = this[tid2];

            if (n1.edges == null)
                n1.edges = new ArrayList(3);

            n1.edges.Add(n2);
            // Only neighbours alive when the edge is added are counted; an edge to an already dead
            // node adds nothing here, and Kill on that node has already run, so the count stays
            // consistent. When id1 equals id2, n1 and n2 are the same node and it gets itself
            // twice.
            n1.liveEdgeCount += n2.Alive ? 1 : 0;

            if (n2.edges == null)
                n2.edges = new ArrayList(3);

            n2.edges.Add(n1);
            n2.liveEdgeCount += n1.Alive ? 1 : 0;
        }

        public void AddEdge(Object item1, Object item2)
        {
            AddEdge(this[item1].Id, this[item2].Id);
        }

        /// <summary>
        /// Nodes in the graph as visible from the outside, the consumer
        /// of the graph won't know which item they relate to, they'll
        /// just know by what alias index they can be referenced
        /// </summary>
        public sealed class Node
        {
            public readonly int Id;
            public readonly Object Item;
            internal ArrayList edges;

            public bool alive;
            public int liveEdgeCount;

            internal Node(int id, Object item)
            {
                this.Id = id;
                this.Item = item;
                this.alive = true;
                this.liveEdgeCount = 0;
            }

            /// <summary>
            /// With no edges a fresh empty list is returned, so additions to it are lost; otherwise
            /// the node's own list is returned.
            /// </summary>
            public ArrayList Edges { get { return edges == null ? new ArrayList() : edges; } }
            public bool Alive { get { return alive; } }
            public int LiveEdgeCount { get { return liveEdgeCount; } }

            /// <summary>
            /// The alive check makes a second Kill do nothing, so neighbours are decremented only
            /// once per edge entry. The killed node keeps its own liveEdgeCount.
            /// </summary>
            public void Kill()
            {
                if (!alive) return;

                if (edges != null)
                    foreach (Node n in edges)
                        n.liveEdgeCount--;

                alive = false;
            }
        }

        /// <summary>
        /// A holds the smaller id and B the larger, as set by AddEdge.
        /// </summary>
        private class Edge
        {
            public int A;
            public int B;

            public Edge(int a, int b) { A = a; B = b; }

            override public bool Equals(object obj)
            {
                if (obj == null) return false;
                if (!(obj is Edge)) return false;
                Edge e = (Edge)obj;

                return (e.A == this.A && e.B == this.B);
            }

            override public int GetHashCode()
            {
                // Packs A into the high bits and B into the low bits; for example, (2,5) gives
                // 131077. Ids above 65535 share bits, which only adds collisions, since Equals
                // compares both fields.
                return (A << 16) | B;
            }
        }
    }
}
