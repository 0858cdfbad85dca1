/*
 * Builds two infill patterns for layer areas given as islands of outlines: an eight-pointed star
 * spiral and a tri-hexagon pattern. It also holds helpers for a raster of zigzag columns and for a
 * rotated, grid-aligned bounding box. For the spiral, the public entry computes one bounding box
 * over all islands. The per-island worker then builds a single spiral polyline about the origin,
 * sized from that box and the infill density, rotates it, clips it to each region shifted to the
 * box center, and shifts the pieces back as segments. The tri-hexagon path pairs each valid
 * contour with the holes inside it and hands them to BuildInfillSegments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MSClipperLib;
using static Cyrinia.EntityFiller.SupportHelper;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Engine.Util.GeometryBasics.BoostVoronoiLib;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper
{
    public partial class InfillHelperPlastic
    {
        /// <summary>
        /// Returns the axis-aligned box that encloses the input box (Item1..Item4 read as minX,
        /// minY, maxX, maxY) after it is rotated by offset about rotationOrigin. The min corner is
        /// pulled out to a grid of pattern.Right by pattern.Top.
        /// </summary>
        private (long, long, long, long) GetOctagramSpiralBoundingBox(
            (long, long, long, long) prepocessedBb,
            InfillHelperPlastic.ConnectorPaths pattern,
            double offset,
            MSClipperLib.IntPoint rotationOrigin
        )
        {
            // The four corners are rotated rather than the box, so the enclosing box after
            // rotation is found from the rotated corners.
            List<MSClipperLib.IntPoint> bbCorners = new MSClipperLib.IntPoint[]
            {
                new MSClipperLib.IntPoint(prepocessedBb.Item1, prepocessedBb.Item2, 0),
                new MSClipperLib.IntPoint(prepocessedBb.Item3, prepocessedBb.Item2, 0),
                new MSClipperLib.IntPoint(prepocessedBb.Item3, prepocessedBb.Item4, 0),
                new MSClipperLib.IntPoint(prepocessedBb.Item1, prepocessedBb.Item4, 0)
            }.Select<MSClipperLib.IntPoint, MSClipperLib.IntPoint>((Func<MSClipperLib.IntPoint, MSClipperLib.IntPoint>)(p => GeometryUtils.RotatePoint(p, offset, rotationOrigin))).ToList<MSClipperLib.IntPoint>();
            (long minX, long minY, long maxX, long maxY) = GeometryUtils.GetBoundingBox(bbCorners);
            // Align bounding box to infill grid
            MSClipperLib.IntPoint alignedOrigin = GeometryUtils.AlignToGrid(new MSClipperLib.IntPoint(minX, minY, 0), new MSClipperLib.IntPoint(pattern.Right, pattern.Top, 0));
            // Math.Min lets alignment only grow the box: if the grid point for minX = 1050 comes
            // out as 1000 it is used, but a grid point of 1100 would be ignored and 1050 kept; the
            // max corner is never moved.
            long alignedMinX = Math.Min(minX, alignedOrigin.X);
            long alignedMinY = Math.Min(minY, alignedOrigin.Y);
            return (alignedMinX, alignedMinY, maxX, maxY);
        }

        /// <summary>
        /// Produces one zigzag polyline per vertical strip of the box, each made from two passes
        /// that walk the height between a pair of x columns. Points carry z = 0.
        /// </summary>
        private List<List<MSClipperLib.IntPoint>> GenerateRasterLines(
            (long minX, long minY, long maxX, long maxY) boundingBox,
            InfillHelperPlastic.ConnectorPaths pattern)
        {
            List<List<MSClipperLib.IntPoint>> spirals = new List<List<MSClipperLib.IntPoint>>();

            try
            {
                long[] startX = new long[2];

                // startY is seeded from minX and bounded by maxX, so it walks the horizontal
                // range; each of the two layers adds pattern.Left, so one outer pass advances it
                // by twice Left.
                long startY = boundingBox.minX;
                while (startY <= boundingBox.maxX)
                {
                    List<MSClipperLib.IntPoint> currentSpiral = new List<MSClipperLib.IntPoint>();

                    // The two columns sit StepY inside each edge of a strip of width Left; with
                    // Left = 10 and StepY = 2 they are at startY + 2 and startY + 8.
                    startX[0] = startY + pattern.StepY;
                    startX[1] = startY + pattern.Left - pattern.StepY;

                    int layer = 0;
                    while (layer < 2)
                    {
                        if (layer == 1)
                        {
                            // Before the second pass the first pass is reversed, so the new points
                            // are appended after what was the first point of the earlier pass.
                            currentSpiral.Reverse();
                        }

                        // One vertical period is two StepX plus two Bottom; each period adds five
                        // points alternating between the columns, offset up or down by
                        // pattern.Count.
                        long byOneLine = pattern.StepX + pattern.Bottom + pattern.StepX + pattern.Bottom;
                        for (long spiralY = boundingBox.minY; spiralY <= boundingBox.maxY; spiralY += byOneLine)
                        {
                            currentSpiral.Add(new MSClipperLib.IntPoint(startX[1], spiralY + pattern.Count, 0));
                            currentSpiral.Add(new MSClipperLib.IntPoint(startX[0], spiralY + pattern.StepX - pattern.Count, 0));
                            currentSpiral.Add(new MSClipperLib.IntPoint(startX[0], spiralY + pattern.StepX + pattern.Bottom + pattern.Count, 0));
                            currentSpiral.Add(new MSClipperLib.IntPoint(startX[1], spiralY + pattern.StepX + pattern.Bottom + pattern.StepX - pattern.Count, 0));
                            currentSpiral.Add(new MSClipperLib.IntPoint(startX[1], spiralY + pattern.StepX + pattern.Bottom + pattern.StepX + pattern.Bottom + pattern.Count, 0));
                        }
                        startX[0] += pattern.Left;
                        startX[1] += pattern.Left;
                        // After shifting both columns right by Left, they are swapped, so the
                        // second pass starts from the opposite side of its strip.
                        long previousStartX = startX[0];
                        startX[0] = startX[1];
                        startX[1] = previousStartX;
                        startY += pattern.Left;
                        layer++;
                    }
                    // A polyline needs at least two points; this only fails when minY exceeds maxY
                    // and no period ran.
                    if (currentSpiral.Count >= 2)
                    {
                        // Add spiral if it was successfully generated
                        spirals.Add(currentSpiral);
                    }
                }
            }
            catch (Exception)
            {
            }

            // Any exception ends generation silently; strips finished before it are still
            // returned.
            return spirals;
        }

        /// <summary>
        /// Returns empty for null or empty input, or when no island has any vertex. Otherwise it
        /// concatenates the spiral segments of every island, all built against one shared bounding
        /// box.
        /// </summary>
        public virtual List<List<Segment>> GetOctagramSpiralInfill(
          List<List<List<MSClipperLib.IntPoint>>> areaIslands,
          long ewum,
          int infillPercent,
          double angle,
          long infillExtendIntoPerimeters,
          int layerIndex,
          double infillLayerHeight,
          long absoluteZUM)
        {
            if (areaIslands == null || !areaIslands.Any<List<List<MSClipperLib.IntPoint>>>())
                return new List<List<Segment>>();
            List<MSClipperLib.IntPoint> areaOutlines = new List<MSClipperLib.IntPoint>();
            foreach (List<List<MSClipperLib.IntPoint>> areaIsland in areaIslands)
            {
                foreach (List<MSClipperLib.IntPoint> areaOutline in areaIsland)
                    areaOutlines.AddRange(areaOutline);
            }
            if (!areaOutlines.Any<MSClipperLib.IntPoint>())
                return new List<List<Segment>>();
            // The box covers every point of every island, so all islands share one spiral center
            // and the pattern stays continuous between them.
            BoundingBox boundingBox = GeometryUtils.GetBoundingBox2(areaOutlines);
            List<List<Segment>> outData = new List<List<Segment>>();
            foreach (List<List<MSClipperLib.IntPoint>> areaIsland in areaIslands)
            {
                List<List<Segment>> infillSegments = this.GenerateInfillForOctagramSpiral(areaIsland, boundingBox, ewum, infillPercent, angle, infillExtendIntoPerimeters);
                if (infillSegments.Any())
                    outData.AddRange(infillSegments);
            }
            return outData;
        }

        private List<List<Segment>> GenerateInfillForOctagramSpiral(List<List<MSClipperLib.IntPoint>> areaOutlines, BoundingBox boundingBox, long ewum, int infillPercent, double angle, long infillExtendIntoPerimeters)
        {
            // Besides empty input, a null box also yields no segments.
            if (areaOutlines == null || !areaOutlines.Any<List<MSClipperLib.IntPoint>>() || boundingBox == null)
                return new List<List<Segment>>();
            (List<List<MSClipperLib.IntPoint>> contours, List<List<MSClipperLib.IntPoint>> holes) tuple = GeometryUtils.SeparateContoursAndHoles(areaOutlines);
            List<List<MSClipperLib.IntPoint>> contour = tuple.contours;
            List<List<MSClipperLib.IntPoint>> holes1 = tuple.holes;
            List<List<MSClipperLib.IntPoint>> results = new List<List<MSClipperLib.IntPoint>>();
            // Each contour is run alone through a union with positive fill, which keeps only
            // regions of positive winding and may split one outline into several polygons.
            MSClipperLib.Clipper clipper = new MSClipperLib.Clipper();
            foreach (List<MSClipperLib.IntPoint> outline in contour)
            {
                clipper.Clear();
                clipper.AddPath(outline, PolyType.ptSubject, true);
                List<List<MSClipperLib.IntPoint>> result = new List<List<MSClipperLib.IntPoint>>();
                clipper.Execute(ClipType.ctUnion, result, PolyFillType.pftPositive, PolyFillType.pftPositive);
                results.AddRange(result);
            }
            List<List<Segment>> outSegmentList = new List<List<Segment>>();
            if (!results.Any<List<MSClipperLib.IntPoint>>())
                return outSegmentList;
            double infillAngleRadians = angle * Math.PI / 180.0;
            double infillFraction = (double)infillPercent / 100.0;
            // An infill percent of 0 gives a fraction below 0.01, which returns before the
            // division by the fraction below.
            if (infillFraction < 0.01)
                return new List<List<Segment>>();
            // Spacing between spiral turns widens as density drops: ewum 400 at 20 percent gives
            // 400 / 0.2 = 2000.
            double infillPositionIncrement = (double)ewum / infillFraction;
            var center = boundingBox.Center();
            BoundingBox centeredBox = new BoundingBox(
                new MSClipperLib.IntPoint(boundingBox.Min.X - center.X, boundingBox.Min.Y - center.Y, 0L),
                new MSClipperLib.IntPoint(boundingBox.Max.X - center.X, boundingBox.Max.Y - center.Y, 0L));
            // The centered box's max is its half extent, so these count spacings from the center
            // to each edge; a half width of 10000 at spacing 2000 gives 5.
            long lengthTotal = (long)Math.Ceiling((double)centeredBox.Max.X / infillPositionIncrement);
            long crossLine = (long)Math.Ceiling((double)centeredBox.Max.Y / infillPositionIncrement);
            // The spiral is built and rotated once, around the origin, and reused for every
            // region.
            List<MSClipperLib.IntPoint> generatedData = GeometryUtils.RotatePolyline(this.GenerateOctagramSpiralPoints(lengthTotal, crossLine, infillPositionIncrement), infillAngleRadians);

            foreach (List<MSClipperLib.IntPoint> result in results)
            {
                // A hole belongs to this region when its first vertex is inside or on the region's
                // boundary; the test uses the unshifted coordinates of both.
                List<List<MSClipperLib.IntPoint>> translatedHoles = holes1.Where<List<MSClipperLib.IntPoint>>((Func<List<MSClipperLib.IntPoint>, bool>)(x => MSClipperLib.Clipper.PointInPolygon(x[0], result) != 0)).ToList<List<MSClipperLib.IntPoint>>();
                // Region and holes are shifted by minus the box center so they share the spiral's
                // origin-centered frame.
                List<MSClipperLib.IntPoint> translatedContour = new List<MSClipperLib.IntPoint>(result.Select<MSClipperLib.IntPoint, MSClipperLib.IntPoint>((Func<MSClipperLib.IntPoint, MSClipperLib.IntPoint>)(p => new MSClipperLib.IntPoint(p.X - center.X, p.Y - center.Y, 0L))));
                translatedHoles = translatedHoles.Select<List<MSClipperLib.IntPoint>, List<MSClipperLib.IntPoint>>((Func<List<MSClipperLib.IntPoint>, List<MSClipperLib.IntPoint>>)(h => new List<MSClipperLib.IntPoint>(h.Select<MSClipperLib.IntPoint, MSClipperLib.IntPoint>((Func<MSClipperLib.IntPoint, MSClipperLib.IntPoint>)(p => new MSClipperLib.IntPoint(p.X - center.X, p.Y - center.Y, 0L)))))).ToList<List<MSClipperLib.IntPoint>>();

                // With fewer than two points there is no polyline to clip.
                if (generatedData.Count >= 2)
                {
                    IEnumerable<List<MSClipperLib.IntPoint>> list = GeometryUtils.ClipPolylinesToPolygon2(new List<List<MSClipperLib.IntPoint>>() { generatedData }, translatedContour, translatedHoles);
                    foreach (List<MSClipperLib.IntPoint> intPointList in list)
                    {
                        if (intPointList.Count > 1)
                        {
                            // Each clipped piece is shifted back by the center to return to layer
                            // coordinates, then split into consecutive segments; a piece of n
                            // points gives n - 1 segments.
                            GeometryUtils.TranslatePolyline(intPointList, center.X, center.Y);
                            var segmentList = new List<Segment>();
                            for (int j = 0; j < intPointList.Count - 1; j++)
                            {
                                segmentList.Add(new Segment(intPointList[j], intPointList[j + 1]));
                            }
                            if (segmentList.Any())
                                outSegmentList.Add(segmentList);
                        }

                    }
                }
            }
            return outSegmentList;
        }
        /// <summary>
        /// Returns an origin-started polyline of repeated 16-point turns, in units of
        /// positionIncrement, each turn forming an eight-pointed star that grows outward.
        /// Coordinates are truncated toward zero by the long casts.
        /// </summary>
        private List<MSClipperLib.IntPoint> GenerateOctagramSpiralPoints(
          long lengthTotal,
          long crossLine,
          double positionIncrement)
        {
            // The stop radius, in spacing units, is the half diagonal times the square root of 2
            // plus 1.5; with lengthTotal = crossLine = 5 it is about 7.07 * 1.414 + 1.5 = 11.5.
            double num1 = Math.Sqrt((double)(lengthTotal * lengthTotal + crossLine * crossLine)) * Math.Sqrt(2.0) + 1.5;
            double num2 = 0.0;
            List<MSClipperLib.IntPoint> generatedData = new List<MSClipperLib.IntPoint>();
            generatedData.Add(new MSClipperLib.IntPoint(0L, 0L, 0L));
            double num3 = Math.Sqrt(2.0);
            double num4;
            while (num2 < num1)
            {
                // Each turn grows the axis radius num2 by the square root of 2; num4 is num2
                // divided by that root and num5 = num2 + num4. The first turn gives num2 ≈ 1.414,
                // num4 ≈ 1, num5 ≈ 2.414.
                num2 += num3;
                num4 = num2 / Math.Sqrt(2.0);
                double num5 = num2 + num4;
                // Each turn visits the four axis points at radius num2 and, between them,
                // alternates outer spike tips such as (num5, num4) with inner points such as
                // (num4, num4).
                generatedData.Add(new MSClipperLib.IntPoint((long)(num2 * positionIncrement), (long)(0.0 * positionIncrement), 0L));
                generatedData.Add(new MSClipperLib.IntPoint((long)(num5 * positionIncrement), (long)(num4 * positionIncrement), 0L));
                generatedData.Add(new MSClipperLib.IntPoint((long)(num4 * positionIncrement), (long)(num4 * positionIncrement), 0L));
                generatedData.Add(new MSClipperLib.IntPoint((long)(num4 * positionIncrement), (long)(num5 * positionIncrement), 0L));
                generatedData.Add(new MSClipperLib.IntPoint((long)(0.0 * positionIncrement), (long)(num2 * positionIncrement), 0L));
                generatedData.Add(new MSClipperLib.IntPoint((long)(-num4 * positionIncrement), (long)(num5 * positionIncrement), 0L));
                generatedData.Add(new MSClipperLib.IntPoint((long)(-num4 * positionIncrement), (long)(num4 * positionIncrement), 0L));
                generatedData.Add(new MSClipperLib.IntPoint((long)(-num5 * positionIncrement), (long)(num4 * positionIncrement), 0L));
                generatedData.Add(new MSClipperLib.IntPoint((long)(-num2 * positionIncrement), (long)(0.0 * positionIncrement), 0L));
                generatedData.Add(new MSClipperLib.IntPoint((long)(-num5 * positionIncrement), (long)(-num4 * positionIncrement), 0L));
                generatedData.Add(new MSClipperLib.IntPoint((long)(-num4 * positionIncrement), (long)(-num4 * positionIncrement), 0L));
                generatedData.Add(new MSClipperLib.IntPoint((long)(-num4 * positionIncrement), (long)(-num5 * positionIncrement), 0L));
                generatedData.Add(new MSClipperLib.IntPoint((long)(0.0 * positionIncrement), (long)(-num2 * positionIncrement), 0L));
                generatedData.Add(new MSClipperLib.IntPoint((long)(num4 * positionIncrement), (long)(-num5 * positionIncrement), 0L));
                generatedData.Add(new MSClipperLib.IntPoint((long)(num4 * positionIncrement), (long)(-num4 * positionIncrement), 0L));
                // The last point pushes out one more root-2 step along x, leading into the next
                // larger turn. With the 11.5 limit, nine turns run, giving 1 + 16 * 9 = 145
                // points.
                generatedData.Add(new MSClipperLib.IntPoint((long)((num5 + num3) * positionIncrement), (long)(-num4 * positionIncrement), 0L));
            }
            return generatedData;
        }
        /// <summary>
        /// Runs the per-island overload on each island and concatenates the non-empty results in
        /// island order.
        /// </summary>
        public virtual List<List<Segment>> GetTriHexagonInfill(
          List<List<List<MSClipperLib.IntPoint>>> areaIslands,
          long ewum,
          int infillPercent,
          double angle,
          long infillExtendIntoPerimeters,
          int layerIndex,
          double infillLayerHeight)
        {
            List<List<Segment>> outData = new List<List<Segment>>();
            foreach (List<List<MSClipperLib.IntPoint>> areaOutlines in areaIslands)
            {
                List<List<Segment>> triHexagonInfill = this.GetTriHexagonInfill(areaOutlines, ewum, infillPercent, angle, infillExtendIntoPerimeters, layerIndex, infillLayerHeight);
                if (triHexagonInfill.Any<List<Segment>>())
                    outData.AddRange(triHexagonInfill);
            }
            return outData;
        }

        /// <summary>
        /// Splits one island into outer contours and holes. Each contour that passes IsValidPolygon
        /// is sent to BuildInfillSegments along with the holes whose first vertex lies inside or on
        /// it.
        /// </summary>
        public List<List<Segment>> GetTriHexagonInfill(
          List<List<MSClipperLib.IntPoint>> areaOutlines,
          long ewum,
          int infillPercent,
          double angle,
          long infillExtendIntoPerimeters,
          int layerIndex,
          double infillLayerHeight)
        {
            List<List<Segment>> outData = new List<List<Segment>>();
            // An island with no outlines yields no segments.
            if (!areaOutlines.Any<List<MSClipperLib.IntPoint>>())
                return outData;
            // Any exception ends the loop silently; segments already built for earlier contours
            // are kept and returned.
            try
            {
                (List<List<MSClipperLib.IntPoint>> contour, List<List<MSClipperLib.IntPoint>> holes) = GeometryUtils.SeparateContoursAndHoles(areaOutlines);
                foreach (List<MSClipperLib.IntPoint> source in contour)
                {
                    if (GeometryUtils.IsValidPolygon(source))
                    {
                        List<List<MSClipperLib.IntPoint>> sourceHoles = holes.Where<List<MSClipperLib.IntPoint>>((Func<List<MSClipperLib.IntPoint>, bool>)(x => MSClipperLib.Clipper.PointInPolygon(x[0], source) != 0)).ToList<List<MSClipperLib.IntPoint>>();
                        List<List<Segment>> item = this.BuildInfillSegments(source, new Polygons(sourceHoles), ewum, infillPercent, angle, infillExtendIntoPerimeters);
                        outData.AddRange(item);
                    }
                }
            }
            catch (Exception)
            {

            }
            return outData;
        }
    }
}
