/*
 * Groups tree nodes into layers by depth, with a root at depth 0 built from an InsetFArea, and
 * turns them into polygon paths. AddNodeToDepth fills the layers. GetBestPaths then walks the
 * layers from the bottom up: it starts a path at each leaf, carries the longest child path up
 * through each parent, and collects short nodes separately.
 */
using System.Collections.Generic;
using System.Linq;
using Cyrinia.Aura.Engine.Util.GeometryBasics;

namespace Cyrinia.Aura.Engine.Util.TreeBuilder
{
  public class Tree
  {
    /// <summary>
    /// Maps each depth to the nodes at that depth; GetBestPaths assumes the keys run without gaps
    /// from 0 to Count - 1.
    /// </summary>
    readonly Dictionary<int, List<ITreeNode>> _depthNodes;

    public Dictionary<int, List<ITreeNode>> DepthNodes => _depthNodes;

    public Tree(InsetFArea rootData)
    {
      var root = new TreeNode(rootData) { Depth = 0 };
      _depthNodes = new Dictionary<int, List<ITreeNode>>
      {
        [0] = new List<ITreeNode> { root }
      };
    }

    public void AddNodeToDepth(TreeNode node, int depth)
    {
      // Creates the layer list the first time a depth is used; adding the same node twice is not
      // checked.
      if (!DepthNodes.ContainsKey(depth))
      {
        DepthNodes.Add(depth, new List<ITreeNode>());
      }
      DepthNodes[depth].Add(node);
    }

    public (List<PolygonPath>, List<ITreeNode>) GetBestPaths(int lengthOfCut, int lengthOfCutExtended)
    {
      var paths = new List<PolygonPath>();
      var lastLayer = new List<ITreeNode>();
      // Deeper layers come first, so when a parent is reached, children held at greater depths
      // already carry their Path.
      for (var depth = DepthNodes.Count - 1; depth >= 0; depth--)
      {
        foreach (var node in DepthNodes[depth])
        {
          if (node.Children.Count == 0)
          {
            //add layer to path
            var path = new PolygonPath();
            paths.Add(path);
            node.Path = path;
            path.AddNode(node);
            continue;
          }
          var data = node.Data;
          //short path -> need create infill
          if (data.Middle.GetLength() <= lengthOfCut)
          {
            lastLayer.Add(node);
            continue;
          }

          if (node.Children.Count(n =>
          n.Path != null) == 0)
          {
            var path = new PolygonPath();
            paths.Add(path);
            node.Path = path;
            path.AddNode(node);
            continue;
          }
          // Joins the child path with the greatest Length; on ties, the stable OrderByDescending
          // keeps the first such child in Children order.
          var path_ = node.Children.Where(n => n.Path != null).OrderByDescending(n => n.Path.Length).FirstOrDefault()
                      ?? node.Children.Where(n => n.Path != null).OrderByDescending(n => n.Path.Length).First();
          path_.Path.AddNode(node);
          node.Path = path_.Path;
        }
      }

      return (paths, lastLayer);
    }
  }
}
