using MSClipperLib;
using static Cyrinia.EntityFiller.SupportHelper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper
{
    public partial class InfillHelperPlastic
    {
        #region Archimedean Chords Infill

        /// <summary>
        /// Generate Archimedean chords (spiral) infill for the given islands
        /// </summary>
        public virtual List<List<Segment>> GetArchimedeanChordsInfill(List<List<List<IntPoint>>> areaIslands, long ewum, int infillPercent, double angle, long infillExtendIntoPerimeters, int layerIndex, double infillLayerHeight, long absoluteZUM)
        {
            if (areaIslands is null || !areaIslands.Any())
                return new List<List<Segment>>();

            // collect points needed to measure polygon bounding box
            List<IntPoint> concatenated_points_lst = new();
            foreach (var areaIsland in areaIslands)
            {
                foreach (var area in areaIsland)
                {
                    concatenated_points_lst.AddRange(area);
                }
            }

            if (!concatenated_points_lst.Any())
                return new List<List<Segment>>();

            // bounding box of all islands
            BoundingBox islandBoundingBox = GeometryUtils.GetBoundingBox2(concatenated_points_lst);
            List<List<Segment>> areaInfillPath = new List<List<Segment>>();

            // process each island
            foreach (var areaIsland in areaIslands)
            {
                List<List<Segment>> areaIslandInfill = BuildArchimedeanChords(areaIsland, islandBoundingBox, ewum, infillPercent, angle, infillExtendIntoPerimeters);
                if (areaIslandInfill.Any())
                {
                    areaInfillPath.AddRange(areaIslandInfill);
                }
            }

            return areaInfillPath;
        }

        /// <summary>
        /// Generate Archimedean chords for a single island
        /// </summary>
        private List<List<Segment>> BuildArchimedeanChords(List<List<IntPoint>> areaOutlines, BoundingBox areaBoundingBox, long ewum, int infillPercent, double angle, long infillExtendIntoPerimeters)
        {
            List<List<IntPoint>> separateOutlines;
            List<List<IntPoint>> separateHoles;

            if (areaOutlines == null || !areaOutlines.Any() || areaBoundingBox == null)
                return new List<List<Segment>>();

            var (polygonContours, polygonHoles) = GeometryUtils.SeparateContoursAndHoles(areaOutlines);
            separateOutlines = polygonContours;
            separateHoles = polygonHoles;

            Clipper clipper = new Clipper();
            List<List<IntPoint>> solution = new();

            // clean up each outline on its own
            foreach (var path in separateOutlines)
            {
                clipper.Clear();
                clipper.AddPath(path, PolyType.ptSubject, true);
                List<List<IntPoint>> polygonResult = new List<List<IntPoint>>();
                clipper.Execute(ClipType.ctUnion, polygonResult, PolyFillType.pftPositive, PolyFillType.pftPositive);
                solution.AddRange(polygonResult);
            }

            List<List<Segment>> areaInfillPath = new List<List<Segment>>();

            if (solution.Count == 0)
                return areaInfillPath;

            double density = infillPercent / 100.0d;
            if (density < 0.01)
                return areaInfillPath; // infill too sparse

            // distance between spiral turns
            double period = ewum / density;
            double infillSpacingRadians = angle * Math.PI / 180;

            double step = 0.1;
            BoundingBox bounds = areaBoundingBox;
            var bbOriginTran = bounds.Center();

            // bounding box moved so that its center lies at the origin
            BoundingBox centeredBounds = new BoundingBox(
                new IntPoint(bounds.Min.X - bbOriginTran.X, bounds.Min.Y - bbOriginTran.Y, 0),
                new IntPoint(bounds.Max.X - bbOriginTran.X, bounds.Max.Y - bbOriginTran.Y, 0));
            long turnsX = (long)Math.Ceiling(centeredBounds.Max.X / period);
            long turnsY = (long)Math.Ceiling(centeredBounds.Max.Y / period);

            var rotatedPath = GeometryUtils.RotatePolyline(GenerateSpiralPoints(turnsX, turnsY, step, period), infillSpacingRadians);

            Func<IntPoint, IntPoint> shiftPoint = point => new IntPoint(point.X - bbOriginTran.X, point.Y - bbOriginTran.Y, 0);

            foreach (var outline in solution)
            {
                // holes lying inside this outline
                List<List<IntPoint>> outlineHoles = separateHoles.Where(hole => hole.Count > 0 && Clipper.PointInPolygon(hole[0], outline) != 0).ToList();

                List<IntPoint> shiftedOutline = new List<IntPoint>(outline.Select(shiftPoint));
                List<List<IntPoint>> shiftedHoles = outlineHoles.Select(hole => hole.Select(shiftPoint).ToList()).ToList();

                if (rotatedPath.Count < 2)
                    continue;

                foreach (var clippedPath in GeometryUtils.ClipPolylinesToPolygon2(new List<List<IntPoint>>() { rotatedPath }, shiftedOutline, shiftedHoles))
                {
                    if (clippedPath.Count <= 1)
                        continue;

                    GeometryUtils.TranslatePolyline(clippedPath, bbOriginTran.X, bbOriginTran.Y);

                    var path = new List<Segment>();
                    for (int i = 0; i < clippedPath.Count - 1; i++)
                    {
                        path.Add(new Segment(clippedPath[i], clippedPath[i + 1]));
                    }

                    if (path.Any())
                    {
                        areaInfillPath.Add(path);
                    }
                }
            }

            return areaInfillPath;
        }

        // Generate archimedean spiral points around the origin
        private List<IntPoint> GenerateSpiralPoints(long turnsX, long turnsY, double step, double period)
        {

            List<IntPoint> returnPolyline = new();

            // limit on maximum radius
            double radius_limit = Math.Sqrt((double)(turnsX * turnsX + turnsY * turnsY)) * Math.Sqrt(2) + 1.5;
            double arch_x = 1;
            double arch_step = 1 / (2 * Math.PI);
            double arch_angle = 0;

            // center point of archimedean curve
            returnPolyline.Add(new IntPoint(0, 0, 0));

            // start the archimedean curve
            returnPolyline.Add(new IntPoint((long)(1 * period), 0, 0));
            double arch_radius = 1;

            while (arch_radius < radius_limit)
            {
                // below are tricks to make a curve that is more evenly spaced than regular archimedean curve
                if (arch_radius > step)
                {
                    try
                    {
                        // increment the angle in order to keep the linear distance between consecutive points constant
                        // where linear distance is approximately the arch radius delta * angle delta
                        double temp_hillbert = 1 - step / arch_radius;
                        // warn: protect against rounding errors pushing us beyond range of -1 to 1
                        if (temp_hillbert > 1) temp_hillbert = 1;
                        if (temp_hillbert < -1) temp_hillbert = -1;
                        arch_angle += 2 * Math.Acos(temp_hillbert);
                    }
                    catch (Exception)
                    {
                        arch_angle += 0.1;
                    }
                }
                else
                {
                    arch_angle += 0.1;
                }
                // increase arch radius
                arch_radius = arch_x + arch_step * arch_angle;
                returnPolyline.Add(new IntPoint((long)(arch_radius * Math.Cos(arch_angle) * period), (long)(arch_radius * Math.Sin(arch_angle) * period), 0));
            }
            return returnPolyline;
        }
        #endregion

        #region Concentric Infill

        /// <summary>
        /// Generate concentric infill for the given islands
        /// </summary>
        public virtual List<List<Segment>> GetConcentricInfill(List<List<List<IntPoint>>> areaIslands, long ewum, int infillPercent, double angle, long infillExtendIntoPerimeters, int layerIndex, double infillLayerHeight, long absoluteZUM)
        {
            List<List<Segment>> pathSegments = new();

            // Process each island separately for concentric infill
            foreach (var areaIsland in areaIslands)
            {
                List<List<Segment>> islandInfill = GetConcentricInfill(areaIsland, ewum, infillPercent, angle, infillExtendIntoPerimeters, layerIndex, infillLayerHeight, absoluteZUM);
                if (islandInfill.Any())
                    pathSegments.AddRange(islandInfill);
            }

            return pathSegments;
        }

        /// <summary>
        /// Generate concentric infill for a single area outline
        /// </summary>
        public List<List<Segment>> GetConcentricInfill(List<List<IntPoint>> areaOutlines, long ewum, int infillPercent, double angle, long infillExtendIntoPerimeters, int layerIndex, double infillLayerHeight, long absoluteZUM)
        {
            List<List<Segment>> pathSegments = new();

            if (!areaOutlines.Any() || infillPercent <= 0) return pathSegments;

            JoinType join_type = JoinType.jtSquare;

            // convert to expolygon for proper area calculation
            ExPolygon areaExPolygon = GeometryUtils.IslandToExPolygon(areaOutlines);

            if (areaExPolygon is null || areaExPolygon.IsEmpty())
                return pathSegments;

            double lineRatio = 0.0; // default line ratio
            long lineSpacing_um = ewum, actualInfillSpacing_um = lineSpacing_um, innerSpacingUM = ComputeLineSpacing(ewum, infillPercent);

            // shrink into desired offset by half line spacing
            ExPolygon shrunkIsland = GeometryUtils.SingleOffset(areaExPolygon, (float)(lineRatio * ewum - 0.5 * lineSpacing_um), join_type, 0d);
            if (shrunkIsland is null || shrunkIsland.IsEmpty())
                return pathSegments;

            // bounding box of shrunk area
            (long min_x, long min_y, long max_x, long max_y) bounds = GeometryUtils.GetBoundingBox(shrunkIsland.contour);
            if (bounds == (0, 0, 0, 0))
                return pathSegments;

            long width = bounds.max_x - bounds.min_x;
            long height = bounds.max_y - bounds.min_y;

            if (height <= 0 || width <= 0)
                return pathSegments;

            // adjust spacing for solid infill
            if (infillPercent > 99)
            {
                innerSpacingUM = AdjustSolidSpacing(width, innerSpacingUM);
                lineSpacing_um = innerSpacingUM;
                actualInfillSpacing_um = 10;
            }

            // get polygons from the shrunk island - convert to Polygons
            var fPolygons = GeometryUtils.ExPolygonToPolygons(shrunkIsland);
            if (fPolygons is null || fPolygons.IsEmpty())
                return pathSegments;

            // Collect concentric offsets
            ExPolygons copyDuplicate = new();
            copyDuplicate.Add(shrunkIsland);

            while (!copyDuplicate.IsEmpty())
            {
                copyDuplicate = GeometryUtils.DoubleOffset(copyDuplicate, -(innerSpacingUM + actualInfillSpacing_um / 2), actualInfillSpacing_um / 2, join_type, 0d);
                if (copyDuplicate is null || copyDuplicate.IsEmpty()) break;

                if (copyDuplicate.Count != 0)
                {
                    var offsetPolygons = GeometryUtils.ExPolygonsToPolygons(copyDuplicate);
                    if (offsetPolygons is not null && !offsetPolygons.IsEmpty())
                    {
                        fPolygons.AddRange(offsetPolygons);
                    }
                }
            }

            // Convert final polygons to segments
            if (!fPolygons.IsEmpty())
            {
                pathSegments = GeometryUtils.PolygonsToSegmentPolygons(fPolygons);
            }

            return pathSegments;
        }

        /// <summary>
        /// Compute the spacing between concentric lines from the infill density
        /// </summary>
        private long ComputeLineSpacing(long lineWidth, int infillPercent)
        {
            if (infillPercent <= 0)
                return long.MaxValue;

            infillPercent = Math.Max(1, Math.Min(100, infillPercent));

            double nominalSpacing = lineWidth * 100d / infillPercent;
            long spacing;

            // sparser infill gets its spacing tightened
            if (infillPercent >= 90)
                spacing = (long)nominalSpacing;
            else if (infillPercent >= 50)
                spacing = (long)(nominalSpacing * 0.9);
            else if (infillPercent >= 20)
                spacing = (long)(nominalSpacing * 0.8);
            else
                spacing = (long)Math.Min(nominalSpacing * 0.7, (double)(lineWidth * 15));

            spacing = Math.Max(spacing, lineWidth);
            spacing = Math.Min(spacing, lineWidth * 25);

            return spacing;
        }

        /// <summary>
        /// Adjust solid spacing based on area width
        /// </summary>
        public static long AdjustSolidSpacing(long width, long distance)
        {
            if (width < 0)
                throw new ArgumentException("width can not be negative", nameof(width));
            if (distance <= 0)
                throw new ArgumentException("distance can not be zero or negative", nameof(distance));

            long number_of_intervals = (width - 1) / distance, distanceAdjusted;

            // If width is smaller than distance, it means one line will span between the two borders at its center.
            // 1 unit is substracted, because we want the last line before
            // the border on the high side in case of e.g. width == 2*distance.
            distanceAdjusted = number_of_intervals == 0 ? distance : ((width - 1) / number_of_intervals);

            if (distanceAdjusted / (double)distance > 1.2)
            {
                distanceAdjusted = (long)Math.Floor(distance * 1.2);
            }

            return distanceAdjusted;
        }

        #endregion

        #region Cross Hatch Infill

        /// <summary>
        /// Generate cross-hatch infill for the given islands
        /// </summary>
        public virtual List<List<Segment>> GetCrossHatchInfill(List<List<List<IntPoint>>> areaIslands, long ewum, int infillPercent, double angle, long infillExtendIntoPerimeters, int layerIndex, double infillLayerHeight, long absoluteZUM)
        {
            List<List<Segment>> areaInfillPath = new List<List<Segment>>();
            foreach (var areaIsland in areaIslands)
            {
                List<List<Segment>> areaIslandInfill = GetCrossHatchInfill(areaIsland, ewum, infillPercent, angle, infillExtendIntoPerimeters, layerIndex, infillLayerHeight, absoluteZUM);
                if (areaIslandInfill.Any())
                {
                    areaInfillPath.AddRange(areaIslandInfill);
                }
            }
            return areaInfillPath;
        }
        #endregion
    }
}
