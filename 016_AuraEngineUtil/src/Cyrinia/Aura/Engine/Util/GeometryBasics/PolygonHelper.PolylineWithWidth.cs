/*
 * Builds polylines out of integer-point segments that each carry a width, and stitches them
 * together end to end. PolylineWithWidth keeps an ordered list of segment and width pairs plus a
 * block flag for each end. It can grow at either end, be reversed, and hand back its segments with
 * a width correction scaled by its unit factor. JoinPolylines merges polylines whose endpoints
 * coincide, and JoinPolylinePairs merges two polylines through a blocker polyline that touches
 * both. In both cases the later polyline is absorbed into the earlier one and removed from its
 * list.
 */
using MSClipperLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics
{
  public static partial class PolygonHelper
  {
    public enum ClockWise
    {
      CCW = 0,
      /// <summary>
      /// Alias of CCW, so both names compare equal.
      /// </summary>
      DirectionCCW = CCW,
      CW = 1
    }

    private enum EndpointMatch
    {
      None = 0,
      AStart = 1,
      AEnd = 2,
      BStart = 4,
      BEnd = 8
    }

    private enum Ownership
    {
      Primary,
      Secondary,
      First = Primary,
      Second = Secondary,
      PolygonOne = Primary,
      PolygonsTwo = Secondary
    }

    public class PolylineWithWidth
    {
      private readonly List<(Segment Segment, double Width)> segments;
      private readonly long unitScale;
      /// <summary>
      /// Raised only by AddStartSegment, AddToBegin and AddToEnd; segments merged in through
      /// AddRange do not change it.
      /// </summary>
      private double maxWidth;
      /// <summary>
      /// Block flags belong to the polyline's ends, so Reverse swaps them and merges take the
      /// absorbed polyline's EndBlock.
      /// </summary>
      private bool startBlock;
      private bool endBlock;

      public IReadOnlyList<(Segment Segment, double Width)> Segments => segments;

      public bool StartBlock { get => startBlock; set => startBlock = value; }
      public bool EndBlock { get => endBlock; set => endBlock = value; }

      public PolylineWithWidth(long ewum)
      {
        segments = new List<(Segment Segment, double Width)>();
        unitScale = ewum;
      }

      /// <summary>
      /// Reverses the list order, swaps each segment's start and end, then swaps the block flags,
      /// so the polyline runs the other way.
      /// </summary>
      public void Reverse()
      {
        segments.Reverse();

        foreach (var pair in segments)
        {
          var (Segment, _) = pair;
          (Segment.StartPoint, Segment.EndPoint) = (Segment.EndPoint, Segment.StartPoint);
        }

        (EndBlock, StartBlock) = (StartBlock, EndBlock);
      }

      public double GetMaxWidth()
      {
        return maxWidth;
      }

      public double GetLength()
      {
        return segments.Sum(t => t.Segment.LengthUM);
      }

      /// <summary>
      /// Callers treat a null result as a polyline with no points and skip it.
      /// </summary>
      public IntPoint? GetFirstPoint()
      {
        // ReSharper disable once ConvertTypeCheckPatternToNullCheck
        if (segments.FirstOrDefault().Segment is Segment segment)
        {
          return segment.StartPoint;
        }

        return null;
      }

      public IntPoint? GetLastPoint()
      {
        // ReSharper disable once ConvertTypeCheckPatternToNullCheck
        if (segments.LastOrDefault().Segment is Segment segment)
        {
          return segment.EndPoint;
        }

        return null;
      }

      /// <summary>
      /// Appends without checking that the segment connects to the current last point. The stored
      /// width is the mean of the two ends; for example, widths 400 and 600 with unitScale 1000
      /// give width 500 and a correction of 0.5.
      /// </summary>
      public void AddStartSegment(IntPoint start, IntPoint end, double width1, double width2)
      {
        maxWidth = Math.Max(Math.Max(width1, width2), maxWidth);
        var width = 0.5 * (width1 + width2);
        var current = new Segment(start, end)
        {
          ExtrusionWidthCorrection = width / unitScale
        };
        segments.Add((current, width));
      }

      /// <summary>
      /// The pairs are appended as given, without a connectivity check and without updating
      /// maxWidth.
      /// </summary>
      public void AddRange(List<(Segment Current, double Width)> newList)
      {
        segments.AddRange(newList);
      }

      /// <summary>
      /// maxWidth is raised even when the polyline is empty and nothing is inserted.
      /// </summary>
      public void AddToBegin(IntPoint point, double width1, double width2)
      {
        maxWidth = Math.Max(Math.Max(width1, width2), maxWidth);

        var width = 0.5 * (width1 + width2);
        var startOld = GetFirstPoint();
        if (startOld == null)
          return;

        // The new segment ends at the old first point, so the chain stays connected.
        var current = new Segment(point, startOld.Value)
        {
          ExtrusionWidthCorrection = width / unitScale
        };
        segments.Insert(0, (current, width));
      }

      public void AddToEnd(IntPoint point, double width1, double width2)
      {
        maxWidth = Math.Max(Math.Max(width1, width2), maxWidth);

        var width = 0.5 * (width1 + width2);
        var end = GetLastPoint();
        if (end == null)
          return;

        var current = new Segment(end.Value, point)
        {
          ExtrusionWidthCorrection = width / unitScale
        };
        segments.Add((current, width));
      }

      /// <summary>
      /// Adds additionalExtrusion on top of each segment's stored correction.
      /// </summary>
      public List<Segment> GetSegmentPolygon(double additionalExtrusion = 0)
      {
        var result = new List<Segment>();
        foreach (var polygon in segments)
        {
          var segment = polygon.Segment;
          segment.ExtrusionWidthCorrection += additionalExtrusion;
          result.Add(segment);
        }

        // Polylines shorter than twice unitScale yield an empty list; for example, with unitScale
        // 1000, a total length of 1500 is dropped.
        if (PolygonHelper.GetLength(result) < unitScale * 2)
        {
          result.Clear();
        }

        return result;
      }
    }

    /// <summary>
    /// Scans every later polyline for each earlier one, restarting the scan after each merge so the
    /// grown polyline is matched again.
    /// </summary>
    private static void JoinPolylines(List<PolylineWithWidth> polylines)
    {
      for (var current = 0; current < polylines.Count; current++)
      {
        var currentPolygon = polylines[current];

        // A polyline blocked at both ends is never extended, although later polylines may still
        // join onto it.
        if (currentPolygon.StartBlock && currentPolygon.EndBlock)
          continue;
        for (var next = current + 1; next < polylines.Count; next++)
        {
          var nextPolygon = polylines[next];

          var s1 = currentPolygon.GetFirstPoint();
          var e1 = currentPolygon.GetLastPoint();
          var s2 = nextPolygon.GetFirstPoint();
          var e2 = nextPolygon.GetLastPoint();
          if (s1 == null || e1 == null || s2 == null || e2 == null)
            continue;

          // Each branch orients the pair so that current's end meets next's start. If both starts
          // are shared, current alone is reversed; if current's start meets next's end, both are
          // reversed.
          if (e1 == e2)
          {
            nextPolygon.Reverse();
          }
          else if (s1 == e2)
          {
            currentPolygon.Reverse();
            nextPolygon.Reverse();
          }
          else if (s1 == s2)
          {
            currentPolygon.Reverse();
          }
          else if (e1 != s2)
          {
            continue;
          }

          // Segments exposes the backing list, so the cast yields the same list; tuple element
          // names do not change the type.
          currentPolygon.AddRange(nextPolygon.Segments as List<(Segment, double)>);
          currentPolygon.EndBlock = nextPolygon.EndBlock;
          polylines.Remove(nextPolygon);
          // The loop increment then resumes the scan at current + 1.
          next = current;
        }
      }
    }

    /// <summary>
    /// Looks for a blocker that touches the current polyline at one of its ends and the next
    /// polyline at its other end, then chains current, blocker and next into one polyline. The
    /// first such blocker wins.
    /// </summary>
    private static void JoinPolylinePairs(
      List<PolylineWithWidth> polylines,
      List<PolylineWithWidth> blockers)
    {
      for (var current = 0; current < polylines.Count; current++)
      {
        var currentPolygon = polylines[current];

        for (var next = current + 1; next < polylines.Count; next++)
        {
          var nextPolygon = polylines[next];

          var s1 = currentPolygon.GetFirstPoint();
          var e1 = currentPolygon.GetLastPoint();
          var s2 = nextPolygon.GetFirstPoint();
          var e2 = nextPolygon.GetLastPoint();
          if (s1 == null || e1 == null || s2 == null || e2 == null)
            continue;

          PolylineWithWidth? blocker = null;
          foreach (var b in blockers)
          {
            var s3 = b.GetFirstPoint();
            var e3 = b.GetLastPoint();
            if (s3 == null || e3 == null)
              continue;

            // Both classifications use the original endpoints, before any reversal below.
            var cr1 = ClassifyEndpoints(s1.Value, e1.Value, s3.Value, e3.Value);
            if (cr1 == EndpointMatch.None)
              continue;

            var cr2 = ClassifyEndpoints(s2.Value, e2.Value, s3.Value, e3.Value);
            if (cr2 == EndpointMatch.None)
              continue;

            // Both polylines touching the blocker's start, or both touching its end, cannot form a
            // chain through it.
            if ((cr1 == EndpointMatch.AStart || cr1 == EndpointMatch.AEnd) == (cr2 == EndpointMatch.AStart || cr2 == EndpointMatch.AEnd))
              continue;

            blocker = b;
            // After these reversals, current ends at the blocker's start and the blocker ends at
            // next's start. For example, current's start may meet the blocker's end (BStart):
            // current is reversed and the blocker is reversed, so current's end now meets the
            // blocker's start.
            if (cr1 == EndpointMatch.AStart || cr1 == EndpointMatch.BStart)
            {
              currentPolygon.Reverse();
            }

            if (cr2 == EndpointMatch.AEnd || cr2 == EndpointMatch.BEnd)
            {
              nextPolygon.Reverse();
            }

            if (cr1 == EndpointMatch.BStart || cr1 == EndpointMatch.BEnd)
            {
              blocker.Reverse();
            }

            break;
          }

          if (blocker == null)
            continue;

          // The blocker is consumed and removed from the blockers list, so it is not reused.
          currentPolygon.AddRange(blocker.Segments as List<(Segment, double)>);
          blockers.Remove(blocker);
          currentPolygon.AddRange(nextPolygon.Segments as List<(Segment, double)>);
          currentPolygon.EndBlock = nextPolygon.EndBlock;
          polylines.Remove(nextPolygon);
          next = current;
        }
      }
    }
    
    /// <summary>
    /// Checks in a fixed order and returns the first match. AStart and AEnd mean the second
    /// polyline's start is shared; BStart and BEnd mean its end is shared.
    /// </summary>
    private static EndpointMatch ClassifyEndpoints(IntPoint s1, IntPoint e1, IntPoint s2, IntPoint e2)
    {
      if (s1 == s2)
        return EndpointMatch.AStart;
      if (e1 == s2)
        return EndpointMatch.AEnd;
      if (s1 == e2)
        return EndpointMatch.BStart;
      if (e1 == e2)
        return EndpointMatch.BEnd;
      return EndpointMatch.None;
    }
  }
}
