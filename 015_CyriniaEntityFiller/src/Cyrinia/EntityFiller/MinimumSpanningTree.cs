/*
 * Builds a minimum spanning tree over a list of 2D points once, in the constructor, using Prim's
 * algorithm, then answers read-only queries about it: neighbours, leaves, degree, adjacency and
 * the edge set. The tree is stored as a map from each point to its incident edges, and each Edge
 * object sits in the lists of both its endpoints. Because of this, a list's length is the point's
 * degree, and the full edge set has to be deduplicated through Edge's order-independent equality.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Cyrinia.EntityFiller.SupportHelper;
using Cyrinia.EntityFiller;

namespace Cyrinia.EntityFiller
{
    public class MinimumSpanningTree
    {
        /// <summary>
        /// Filled only by BuildMST and never changed afterwards; every point in the tree is a key,
        /// including a lone point with an empty list.
        /// </summary>
        private readonly Dictionary<Point2D, List<Edge>> _adjacencyList;

        public MinimumSpanningTree(List<Point2D> vertices)
        {
            _adjacencyList = BuildMST(vertices);
        }

        /// <summary>
        /// Uses dense Prim's, which is O(n²) and needs no edge list. Example with A(0,0), B(1,0),
        /// C(3,0): the initial distances are B=1 and C=9 from A. B is picked and edge B–A is added.
        /// C then drops to 4 with parent B, and edge C–B is added.
        /// </summary>
        private Dictionary<Point2D, List<Edge>> BuildMST(List<Point2D> vertices)
        {
            var mst = new Dictionary<Point2D, List<Edge>>();
            
            if (vertices.Count == 0)
                return mst;

            if (vertices.Count == 1)
            {
                mst[vertices[0]] = new List<Edge>();
                return mst;
            }

            // Prim's algorithm for building MST
            var distances = new Dictionary<Point2D, double>();
            var parents = new Dictionary<Point2D, Point2D>();

            // The first point is the tree's root; any later copies equal to it are skipped so the
            // root is never linked to itself.
            var start = vertices[0];
            mst[start] = new List<Edge>();

            // Initialize with distances to the start vertex
            for (int i = 1; i < vertices.Count; i++)
            {
                var vertex = vertices[i];
                if (vertex.Equals(start))
                    continue;
                distances[vertex] = Distance(vertex, start);
                parents[vertex] = start;
            }

            // Each pass moves exactly one remaining point into the tree, so the loop runs once per
            // distinct point other than the start.
            while (distances.Count > 0)
            {
                // Find remaining vertex with minimum distance
                Point2D current = default;
                double minDist = double.MaxValue;
                // A strict less-than keeps the first minimum found, so ties go to whatever order
                // the dictionary enumerates in.
                foreach (var kvp in distances)
                {
                    if (kvp.Value < minDist)
                    {
                        minDist = kvp.Value;
                        current = kvp.Key;
                    }
                }

                var parent = parents[current];
                var edge = new Edge(current, parent);
                
                if (!mst.ContainsKey(current))
                    mst[current] = new List<Edge>();
                
                if (!mst.ContainsKey(parent))
                    mst[parent] = new List<Edge>();

                // The same Edge instance goes into both lists, which keeps the adjacency
                // symmetric.
                mst[current].Add(edge);
                mst[parent].Add(edge);

                distances.Remove(current);
                parents.Remove(current);

                // Update distances and parents
                var keys = new List<Point2D>(distances.Keys);
                // The keys are copied first because `distances` is written to inside the loop, and
                // enumerating the dictionary directly while doing so would throw.
                foreach (var neighbor in keys)
                {
                    var dist = Distance(current, neighbor);
                    // A remaining point is re-parented only when the new tree point is strictly
                    // closer than its current best link.
                    if (dist < distances[neighbor])
                    {
                        distances[neighbor] = dist;
                        parents[neighbor] = current;
                    }
                }
            }

            return mst;
        }

        /// <summary>
        /// Returns the squared Euclidean distance. This gives the same minimum tree because
        /// squaring is monotonic for non-negative lengths, and it is also what Edge.Weight stores.
        /// </summary>
        private static double Distance(Point2D a, Point2D b)
        {
            var dx = a.XMM - b.XMM;
            var dy = a.YMM - b.YMM;
            return dx * dx + dy * dy; // Square root not needed for comparison
        }

        public List<Point2D> GetAdjacentNodes(Point2D node)
        {
            var adjacentNodes = new List<Point2D>();
            
            if (_adjacencyList.TryGetValue(node, out var edges))
            {
                foreach (var edge in edges)
                {
                    // Each incident edge contributes its far endpoint, so the result has one entry
                    // per edge.
                    adjacentNodes.Add(edge.GetOtherEnd(node));
                }
            }
            
            return adjacentNodes;
        }

        public List<Point2D> GetLeaves()
        {
            var leaves = new List<Point2D>();
            
            foreach (var kvp in _adjacencyList)
            {
                // A count of zero also qualifies, so a tree built from a single point reports that
                // point as a leaf.
                if (kvp.Value.Count <= 1) // Leaf nodes have degree 1
                {
                    leaves.Add(kvp.Key);
                }
            }
            
            return leaves;
        }

        public List<Point2D> GetVertices()
        {
            return new List<Point2D>(_adjacencyList.Keys);
        }

        public List<Edge> GetAllEdges()
        {
            var edges = new HashSet<Edge>();
            
            foreach (var kvp in _adjacencyList)
            {
                foreach (var edge in kvp.Value)
                {
                    // Each edge appears under both endpoints, and the set collapses the two
                    // references into one.
                    edges.Add(edge);
                }
            }
            
            return new List<Edge>(edges);
        }

        public bool AreAdjacent(Point2D node1, Point2D node2)
        {
            if (!_adjacencyList.TryGetValue(node1, out var edges))
                return false;

            return edges.Any(edge => edge.GetOtherEnd(node1).Equals(node2));
        }

        public int GetDegree(Point2D node)
        {
            if (!_adjacencyList.TryGetValue(node, out var edges))
                return 0;

            return edges.Count;
        }

        public void DebugPrintTree()
        {
            Console.WriteLine("MST Adjacency List:");
            foreach (var kvp in _adjacencyList)
            {
                var neighbors = kvp.Value.Select(e => e.GetOtherEnd(kvp.Key)).ToList();
                Console.WriteLine($"{kvp.Key}: [{string.Join(", ", neighbors)}] ({kvp.Value.Count} connections)");
            }
        }

        public class Edge
        {
            private readonly Point2D _start;
            private readonly Point2D _end;
            private readonly double _weight;

            public Point2D Start => _start;
            public Point2D End => _end;
            public double Weight => _weight;

            public Edge(Point2D start, Point2D end)
            {
                _start = start;
                _end = end;
                // The weight is squared, so an edge from (0,0) to (3,4) has weight 25 and prints
                // as 25.00.
                _weight = Distance(start, end);
            }

            public Point2D GetOtherEnd(Point2D node)
            {
                // Any point that is not Start, including one that is not on the edge at all,
                // yields Start.
                return Start.Equals(node) ? End : Start;
            }

            public override bool Equals(object? obj)
            {
                if (obj is not Edge other) return false;
                // Treats edges as undirected, so A→B equals B→A.
                return (Start.Equals(other.Start) && End.Equals(other.End)) ||
                       (Start.Equals(other.End) && End.Equals(other.Start));
            }

            public override int GetHashCode()
            {
                // Order-independent hash for undirected edge
                var startHash = Start.GetHashCode();
                var endHash = End.GetHashCode();
                // XOR gives the same value whichever endpoint comes first, which keeps the hash
                // consistent with the undirected Equals.
                return startHash < endHash ? startHash ^ endHash : endHash ^ startHash;
            }

            public override string ToString()
            {
                return $"({Start} -> {End}: {Weight:F2})";
            }
        }
    }
}
