using System;
using System.Collections.Generic;
using System.Linq;
using Cyrinia.Aura.Engine.Util.GeometryBasics;

namespace Cyrinia.Aura.Engine.Util.TreeBuilder
{
    /// <summary>
    /// A forest built from inset layers. Layer 0 gives the roots, and each later layer i is
    /// attached at depth i.
    /// </summary>
    public class TreeCollection
    {
        /// <summary>The list of Trees in this TreeBuilder</summary>
        public List<Tree> Trees { get; private set; }

        /// <summary>
        /// Build the TreeBuilder from the Lists of Inset polygons
        /// </summary>
        /// <param name="polygons">The Insets</param>
        public TreeCollection(List<List<InsetFArea>> polygons)
        {
            Trees = new List<Tree>();

            // Null or empty input leaves Trees empty rather than throwing.
            if (polygons == null || !polygons.Any())
                return;

            // Create the initial Trees for each polygon in the first layer
            foreach (var polygon in polygons.First())
            {
                var singleTree = new Tree(polygon);
                Trees.Add(singleTree);
            }

            // Add all remaining layers to the nodes
            GenerateTreeOfNodes(polygons);
        }

        private void GenerateTreeOfNodes(List<List<InsetFArea>> polygons)
        {
            var depth = 1;
            // Each pass consumes one layer. Three layers attach layer 1 at depth 1 and layer 2 at
            // depth 2. A single layer skips the loop.
            while (polygons.Count != 1)
            {
                // Skip the first layer as it has already been generated
                var polysWithoutFirst = polygons.Skip(1).ToList();

                // For each polygon, find the closest matching node and attach it
                foreach (var polygon in polysWithoutFirst.First())
                {
                    // A property cannot be passed by ref, so it goes through a local and is
                    // written back.
                    var trees = Trees;
                    TreeCollectionHelper.AddToBestNode(polygon, depth, ref trees);
                    Trees = trees;
                }

                depth++;
                polygons = polysWithoutFirst;
            }
        }
    }

    public static class TreeCollectionHelper
    {
        public static void AddToBestNode(InsetFArea inset, int depth, ref List<Tree> trees)
        {
            // Find the first node that is containing inside

            var options = new Dictionary<Tree, ITreeNode>();
            foreach (var t in trees)
            {
                // Trees too shallow to hold candidates at this depth are skipped.
                if (t.DepthNodes.Count < depth)
                    continue;

                foreach (var n in t.DepthNodes[depth - 1])
                {
                    // Add to options if it contains
                    if (PolygonHelper.IsInside(inset.Middle, n.Data.Middle))
                    {
                        // Only the first containing node per tree is taken, so each tree is added
                        // at most once and the key never repeats.
                        options.Add(t, n);
                        break;
                    }
                }
            }

            switch (options.Count)
            {
                // With no containing node, the inset starts a new root tree.
                case 0:
                {
                    // No valid parent - create a new tree for this inset
                    var tree = new Tree(inset);
                    trees.Add(tree);
                    return;
                }
                case 1:
                {
                    // Create a new node for this inset
                    var newNode = new TreeNode(inset)
                    {
                        // Set the parent pointer to the only option
                        Parent = options.First().Value,
                        Depth = depth
                    };

                    // Add it to the node collection for the depth indicated
                    options.First().Key.AddNodeToDepth(newNode, depth);

                    // Insert the current polygon into it's parent's child collection
                    options.First().Value.Children.Add(newNode);
                    return;
                }
            }

            /* Find the closest parent node if more than one was found */
            var smallestDistance = options.First();
            // Among candidates from several trees, a candidate replaces the current pick only when
            // it lies inside it. The innermost one wins, and the first stays if none nest.
            foreach (var node in options.Skip(1))
            {
                // Check whether the node lies inside the current closest one
                if (!PolygonHelper.IsInside(node.Value.Data.Middle, smallestDistance.Value.Data.Middle))
                    continue;

                // Node is closer than the current smallest - use it instead
                smallestDistance = node;
            }

            var treeNode = new TreeNode(inset)
            {
                // Set the parent pointer to the closest option
                Parent = smallestDistance.Value,
                Depth = depth
            };

            // Add it to the node collection for the depth indicated
            smallestDistance.Key.AddNodeToDepth(treeNode, depth);

            // Insert the current polygon into it's parent's child collection
            smallestDistance.Value.Children.Add(treeNode);
        }
    }

    /// <summary>
    /// A node in the TreeBuilder with Data at the Node
    /// </summary>
    public sealed class TreeNode : ITreeNode
    {
        public ITreeNode Parent { get; set; }
        public List<ITreeNode> Children { get; set; }
        public InsetFArea Data { get; set; }
        public PolygonPath Path { get; set; }
        public int Depth { get; set; }

        public TreeNode(InsetFArea data)
        {
            Data = data;
            Children = new List<ITreeNode>();
        }

        /// <summary>
        /// Depth-first search that matches by reference or element-wise. It returns null when
        /// nothing matches.
        /// </summary>
        public ITreeNode GetTreeNodeByData(List<Segment> data)
        {
            if (Data.Middle == data || Data.Middle.SequenceEqual(data))
                return this;

            ITreeNode found = null;
            foreach (var child in Children)
            {
                if (child.Data.Middle == data || child.Data.Middle.SequenceEqual(data))
                {
                    found = child;
                    break;
                }

                var childFound = child.GetTreeNodeByData(data);
                if (childFound != null)
                {
                    found = childFound;
                    break;
                }
            }

            return found;
        }
    }
}
