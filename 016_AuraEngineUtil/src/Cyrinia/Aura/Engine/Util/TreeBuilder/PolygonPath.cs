/*
 * Collects tree nodes in order, keeping a running total of their middle-line lengths, and joins
 * them into one fibre. JoinToPolygon clones each node's middle polyline, links it to the previous
 * piece with a straight segment, trims it through the optimizer and wraps the result in a
 * PolygonFiber, flipped on request. StraightCurvesAfterCut is a standalone helper that reworks
 * only the tail of a polygon. GetArea unions the areas of all nodes.
 */
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Engine.Util.PolygonOptimizer;
using MSClipperLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cyrinia.Aura.Engine.Util.TreeBuilder
{
  public class PolygonPath
  {
    private readonly List<ITreeNode> _nodes;

    /// <summary>
    /// Sum of the middle lengths of nodes passed to AddNode; adding to Nodes directly leaves it
    /// unchanged.
    /// </summary>
    private long _length;

    public List<ITreeNode> Nodes => _nodes;

    /// <summary>Set by <see cref="PolygonOptimizer.PolygonOptimizer.ProcessPaths"/>: the path is long enough to be laid as one fibre.</summary>
    public bool CanProcess { get; set; }

    /// <summary>Set by <see cref="PolygonOptimizer.PolygonOptimizer.ProcessPaths"/>: length (microns) of fibre the joined path lays.</summary>
    public long LaidFiberLength { get; set; }

    public virtual long Length
    {
      get => _length;
      protected set => _length = value;
    }

    public PolygonPath()
    {
      _nodes = new List<ITreeNode>();
      Length = 0;
    }

    public void AddNode(ITreeNode node)
    {
      // A null node is ignored, so neither the list nor the length changes.
      if (node == null)
        return;

      Nodes.Add(node);
      Length += node.Data.Middle.GetLength();
    }

    public PolygonFiber JoinToPolygon(int ewum, bool needReverse,
      PolygonOptimizer.PolygonOptimizer polygonOptimizer)
    {
      var result = new List<Segment>();
      for (var i = 0; i < Nodes.Count; i++)
      {
        var data = Nodes[i].Data;
        var poly = data.Middle.Clone();
        // The link is built before TrimPolygon runs, so it ends at this node's untrimmed first
        // point.
        if (i > 0)
        {
          var p = new Segment(result.Last().EndPoint, poly.First().StartPoint);
          result.Add(p);
        }

        polygonOptimizer.TrimPolygon(ref poly, ewum);
        result.AddRange(poly);
      }

      // When reversed, the fibre's second argument is the flipped middle of the first node, where
      // laying now ends; otherwise it is the last node's middle as stored.
      if (needReverse)
      {
        var data = Nodes.First().Data;
        var reversed = data.Middle.Clone().GetFlipped();

        var newResult = result.GetFlipped();
        return new PolygonFiber(newResult, reversed);
      }
      var last = Nodes.Last().Data;
      var newlast = last.Middle.Clone();
      return new PolygonFiber(result, newlast);
    }

    /// <summary>
    /// Only the tail is reworked. Segments are taken from the end until their total exceeds
    /// lengthOfCutUM, so the segment that crosses the limit is included. For example, with a cut of
    /// 1000 and tail lengths 400, 400, 300, the total reaches 1100 and the remaining head is kept
    /// as is. If the limit is never passed, the head stays empty and every segment is reworked.
    /// </summary>
    public static List<Segment> StraightCurvesAfterCut(List<Segment> polygon, int lengthOfCutUM, int minSegmentLengthUM = 50, int minCurveLengthUM = 300)
    {
      var lenAfterCut = 0;
      var afterCut = new List<Segment>();
      var beforeCut = new List<Segment>();
      for (var i = polygon.Count - 1; i >= 0; i--)
      {
        if (lenAfterCut > lengthOfCutUM)
        {
          beforeCut = polygon.GetRange(0, i + 1);
          break;
        }
        lenAfterCut += polygon[i].LengthUM;
        afterCut.Add(polygon[i].Clone() as Segment);
      }

      afterCut.Reverse();

      var curveLen = 0;
      Segment curveSegment = null;
      var res = new List<Segment>();
      for (var i = 0; i < afterCut.Count; i++)
      {
        if (afterCut[i].LengthUM <= minSegmentLengthUM)
        {
          curveLen += afterCut[i].LengthUM;
          res.Add(afterCut[i]);
        }
        else
        {
          // res holds a run of short segments and curveSegment the long segment before it; a run
          // under minCurveLengthUM is replaced once the next long segment is met.
          if (res.Any() && curveSegment != null && curveLen < minCurveLengthUM)
          {
            var curveStartIndex = afterCut.IndexOf(curveSegment);
            var intersectsAsLine = curveSegment.HasIntersectAsLine(afterCut[i], out var intersection);
            if (intersectsAsLine && intersection.HasValue)
            {
              var curveEndPointToIntersectionLen = (curveSegment.EndPoint - intersection.Value).Length();
              var curveStartPointToIntersectionLen = (curveSegment.StartPoint - intersection.Value).Length();
              var afterCutEndPointToIntersectionLen = (afterCut[i].EndPoint - intersection.Value).Length();
              var afterCutStartPointToIntersectionLen = (afterCut[i].StartPoint - intersection.Value).Length();
              // A crossing is dropped if it lies farther than the run's length from both long
              // segments, e.g. more than 120 away when curveLen is 120.
              if (Math.Min(curveEndPointToIntersectionLen, curveStartPointToIntersectionLen) > curveLen &&
                  Math.Min(afterCutEndPointToIntersectionLen, afterCutStartPointToIntersectionLen) > curveLen)
              {
                intersectsAsLine = false;
                intersection = null;
              }
            }
            // Without a usable crossing, the run becomes one bridging segment. Setting i to the
            // bridge makes the loop revisit the next long segment, which then becomes
            // curveSegment.
            if (!intersectsAsLine || !intersection.HasValue)
            {
              var newSegmentBefore = new Segment(curveSegment.EndPoint, afterCut[i].StartPoint);
              afterCut.RemoveRange(curveStartIndex + 1, i - curveStartIndex - 1);
              afterCut.Insert(curveStartIndex + 1, newSegmentBefore);
              i = curveStartIndex + 1;
            }
            else
            {
              // The crossing is nearer curveSegment's end, so both long segments are cut or
              // extended to meet there.
              if ((curveSegment.EndPoint - intersection.Value).Length() < (curveSegment.StartPoint - intersection.Value).Length())
              {
                var newSegment = new Segment(curveSegment.StartPoint, intersection.Value);
                var newSegmentAfter = new Segment(intersection.Value, afterCut[i].EndPoint);
                afterCut[curveStartIndex] = newSegment;
                afterCut[i] = newSegmentAfter;
                afterCut.RemoveRange(curveStartIndex + 1, i - curveStartIndex - 1);
                i = curveStartIndex;
              }
              else
              {
                // Otherwise the run is replaced by a chord from its first point to its last.
                var newSegment = new Segment(res.First().StartPoint, res.Last().EndPoint);
                afterCut.RemoveRange(curveStartIndex + 1, i - curveStartIndex - 1);
                afterCut.Insert(curveStartIndex + 1, newSegment);
                i = curveStartIndex + 1;
              }

            }

            curveSegment = null;
          }
          else
          {
            curveSegment = afterCut[i];
          }
          // Every long segment resets the run, so only short segments lying directly between two
          // long ones are merged.
          curveLen = 0;
          res.Clear();
        }
      }
      if (afterCut.Any())
        beforeCut.AddRange(afterCut);

      return beforeCut;
    }

    public virtual List<List<IntPoint>> GetArea()
    {
      var result = new List<List<IntPoint>>();
      // Each node's area is unioned into the running result and flattened; with no nodes the list
      // stays empty.
      foreach (var node in Nodes)
      {
        var area = node.Data.GetArea();
        result = result.UnionPoly(area, false).Flatten();
      }

      return result;
    }
  }
}
