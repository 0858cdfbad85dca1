/*
 * Tree node contract: a parent link, child list, depth, InsetFArea data, a PolygonPath, and a
 * lookup of a node by segment data.
 */
using System.Collections.Generic;
using Cyrinia.Aura.Engine.Util.GeometryBasics;

namespace Cyrinia.Aura.Engine.Util.TreeBuilder;

public interface ITreeNode
{
    ITreeNode Parent { get; set; }
    List<ITreeNode> Children { get; set; }
    InsetFArea Data { get; set; }
    PolygonPath Path { get; set; }
    int Depth { get; set; }
    ITreeNode GetTreeNodeByData(List<Segment> data);
}
