using System;
using System.Collections.Generic;
using System.Linq;
using MSClipperLib;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper
{
    /// <summary>
    /// The infill patterns the cellular infill producers and the support call that the other fragments
    /// lack: line, triangles, gyroid, 3D honeycomb, and the path forms with a given bounding box.
    /// </summary>
    public partial class InfillHelperPlastic
    {
        /// <summary>Gyroid lines this dense (per unit of density) print about as much as line infill.</summary>
        private const double GyroidDensityAdjust = 2.44;

        #region Line and triangle infill

        public virtual List<List<Segment>> GetLineInfill(List<List<List<IntPoint>>> areaIslands, long ewum, int infillPercent,
            double angle, long infillExtendIntoPerimeters, int layerIndex, double infillLayerHeight, long absoluteZUM)
        {
            var result = new List<List<Segment>>();
            if (areaIslands == null)
                return result;

            foreach (var areaOutlines in areaIslands)
                result.AddRange(GetLineInfill(areaOutlines, ewum, infillPercent, angle, infillExtendIntoPerimeters, layerIndex, infillLayerHeight, absoluteZUM));
            return result;
        }

        /// <summary>Parallel lines at the angle (degrees), ewum * 100 / infillPercent apart, each line a path of its own.</summary>
        public List<List<Segment>> GetLineInfill(List<List<IntPoint>> areaOutlines, long ewum, int infillPercent,
            double angle, long infillExtendIntoPerimeters, int layerIndex, double infillLayerHeight, long absoluteZUM)
        {
            if (areaOutlines == null || areaOutlines.Count == 0 || infillPercent <= 0 || ewum <= 0)
                return new List<List<Segment>>();

            var lineSpacing = ewum * 100 / infillPercent;
            return GetLineInfillPaths(areaOutlines, lineSpacing, angle, infillExtendIntoPerimeters, ewum, 0, 0L)
                .Select(line => new List<Segment> { line })
                .ToList();
        }

        /// <summary>Same as <see cref="InfillHelperUtil.GetLineInfillPaths"/>.</summary>
        public List<Segment> GetLineInfillPaths(List<List<IntPoint>> areaOutlines, long lineSpacing, double angle,
            long infillExtendIntoPerimeters, long ewum, int defaultMove, long residanceHeight)
        {
            return infillUtil.GetLineInfillPaths(areaOutlines, lineSpacing, angle, infillExtendIntoPerimeters, ewum, defaultMove, residanceHeight);
        }

        public virtual List<List<Segment>> GetTriangleInfill(List<List<List<IntPoint>>> areaIslands, long ewum, int infillPercent,
            double angle, long infillExtendIntoPerimeters, int layerIndex, double infillLayerHeight, long absoluteZUM)
        {
            var result = new List<List<Segment>>();
            if (areaIslands == null)
                return result;

            foreach (var areaOutlines in areaIslands)
                result.AddRange(GetTriangleInfill(areaOutlines, ewum, infillPercent, angle, infillExtendIntoPerimeters, layerIndex, infillLayerHeight, absoluteZUM));
            return result;
        }

        /// <summary>
        /// Three families of lines 60 degrees apart that cross in common points (a triangle grid); each family
        /// three times as sparse as line infill of the density, so that the three together print as much.
        /// </summary>
        public List<List<Segment>> GetTriangleInfill(List<List<IntPoint>> areaOutlines, long ewum, int infillPercent,
            double angle, long infillExtendIntoPerimeters, int layerIndex, double infillLayerHeight, long absoluteZUM)
        {
            var result = new List<List<Segment>>();
            if (areaOutlines == null || areaOutlines.Count == 0 || infillPercent <= 0 || ewum <= 0)
                return result;

            var lineSpacing = ewum * 100 * 3 / infillPercent;
            for (var direction = 0; direction < 3; direction++)
            {
                var lines = GetLineInfillPaths(areaOutlines, lineSpacing, InfillHelperUtil.RecalculateAngle(angle + 60 * direction),
                    infillExtendIntoPerimeters, ewum, 0, 0L);
                result.AddRange(lines.Select(line => new List<Segment> { line }));
            }

            return result;
        }

        #endregion

        #region Gyroid

        public virtual List<List<Segment>> GetGyroidInfill(List<List<List<IntPoint>>> areaIslands, long ewum, int infillPercent,
            double angle, long infillExtendIntoPerimeters, int layerIndex, double infillLayerHeight, long absoluteZUM)
        {
            var result = new List<List<Segment>>();
            if (areaIslands == null)
                return result;

            foreach (var areaOutlines in areaIslands)
                result.AddRange(GetGyroidInfill(areaOutlines, ewum, infillPercent, angle, infillExtendIntoPerimeters, layerIndex, infillLayerHeight, absoluteZUM));
            return result;
        }

        /// <summary>
        /// The section at the height absoluteZUM of the gyroid sin x cos y + sin y cos z + sin z cos x = 0,
        /// scaled so that it prints about as much as line infill of the density, turned by the angle (degrees).
        /// </summary>
        public List<List<Segment>> GetGyroidInfill(List<List<IntPoint>> areaOutlines, long ewum, int infillPercent,
            double angle, long infillExtendIntoPerimeters, int layerIndex, double infillLayerHeight, long absoluteZUM)
        {
            if (areaOutlines == null || areaOutlines.Count == 0 || infillPercent <= 0 || ewum <= 0)
                return new List<List<Segment>>();

            var distance = ewum / (infillPercent / 100d * GyroidDensityAdjust);
            return FillTurned(areaOutlines, angle, infillExtendIntoPerimeters, 2 * Math.PI * distance, (min, width, height) =>
                MakeGyroidWaves(absoluteZUM / distance, Math.Ceiling(width / distance) + 1, Math.Ceiling(height / distance) + 1)
                    .Select(wave => wave.Select(p => new IntPoint(min.X + (long)Math.Round(p.x * distance), min.Y + (long)Math.Round(p.y * distance), 0)).ToList())
                    .ToList());
        }

        private static double GyroidWave(double x, double zSin, double zCos, bool vertical, bool flip)
        {
            if (vertical)
            {
                var phaseOffset = (zCos < 0 ? Math.PI : 0) + Math.PI;
                var a = Math.Sin(x + phaseOffset);
                var b = -zCos;
                var res = zSin * Math.Cos(x + phaseOffset + (flip ? Math.PI : 0));
                var r = Math.Sqrt(a * a + b * b);
                return Math.Asin(a / r) + Math.Asin(Math.Clamp(res / r, -1, 1)) + Math.PI;
            }
            else
            {
                var phaseOffset = zSin < 0 ? Math.PI : 0;
                var a = Math.Cos(x + phaseOffset);
                var b = -zSin;
                var res = zCos * Math.Sin(x + phaseOffset + (flip ? 0 : Math.PI));
                var r = Math.Sqrt(a * a + b * b);
                return Math.Asin(a / r) + Math.Asin(Math.Clamp(res / r, -1, 1)) + 0.5 * Math.PI;
            }
        }

        /// <summary>Gyroid waves in pattern units (one unit = one radian of the gyroid), over width x height.</summary>
        private static List<List<(double x, double y)>> MakeGyroidWaves(double z, double width, double height)
        {
            var zSin = Math.Sin(z);
            var zCos = Math.Cos(z);
            var vertical = Math.Abs(zSin) <= Math.Abs(zCos);
            var lowerBound = 0d;
            var upperBound = height;
            var flip = true;
            if (vertical)
            {
                flip = false;
                lowerBound = -Math.PI;
                upperBound = width - Math.PI / 2;
                (width, height) = (height, width);
            }

            var result = new List<List<(double x, double y)>>();
            for (var y0 = lowerBound; y0 < upperBound + 1e-9; y0 += 2 * Math.PI)
            {
                result.Add(MakeGyroidWave(width, height, y0, zSin, zCos, vertical, flip));
                if (y0 + Math.PI < upperBound + 1e-9)
                    result.Add(MakeGyroidWave(width, height, y0 + Math.PI, zSin, zCos, vertical, !flip));
            }

            return result;
        }

        private static List<(double x, double y)> MakeGyroidWave(double width, double height, double offset, double zSin, double zCos,
            bool vertical, bool flip)
        {
            const double step = Math.PI / 16;
            var wave = new List<(double x, double y)>();
            for (var x = 0d; ; x += step)
            {
                var atEnd = x >= width - 1e-9;
                var px = atEnd ? width : x;
                var py = Math.Clamp(GyroidWave(px, zSin, zCos, vertical, flip) + offset, 0, height);
                wave.Add(vertical ? (py, px) : (px, py));
                if (atEnd)
                    break;
            }

            return wave;
        }

        #endregion

        #region 3D honeycomb

        public virtual List<List<Segment>> Get3DHoneycombInfill(List<List<List<IntPoint>>> areaIslands, long ewum, int infillPercent,
            double angle, long infillExtendIntoPerimeters, int layerIndex, double infillLayerHeight)
        {
            var result = new List<List<Segment>>();
            if (areaIslands == null)
                return result;

            foreach (var areaOutlines in areaIslands)
                result.AddRange(Get3DHoneycombInfill(areaOutlines, ewum, infillPercent, angle, infillExtendIntoPerimeters, layerIndex, infillLayerHeight));
            return result;
        }

        /// <summary>
        /// The section of a stack of truncated octahedra (edge ewum * 100 / infillPercent) at the top of the
        /// layer (layerIndex + 1) * infillLayerHeight (mm); one layer prints the columns, the next the rows.
        /// </summary>
        public List<List<Segment>> Get3DHoneycombInfill(List<List<IntPoint>> areaOutlines, long ewum, int infillPercent,
            double angle, long infillExtendIntoPerimeters, int layerIndex, double infillLayerHeight)
        {
            if (areaOutlines == null || areaOutlines.Count == 0 || infillPercent <= 0 || ewum <= 0)
                return new List<List<Segment>>();

            var distance = ewum * 100d / infillPercent;
            var z = (layerIndex + 1) * infillLayerHeight * 1000;
            var curveType = (layerIndex % 2 + 2) % 2 + 1;
            return FillTurned(areaOutlines, angle, infillExtendIntoPerimeters, 2 * distance, (min, width, height) =>
                MakeNormalisedHoneycombGrid(z / distance, (int)Math.Ceiling(width / distance) + 1, (int)Math.Ceiling(height / distance) + 1, curveType)
                    .Select(line => line.Select(p => new IntPoint(min.X + (long)Math.Round(p.x * distance), min.Y + (long)Math.Round(p.y * distance), 0)).ToList())
                    .ToList());
        }

        private static List<double> HoneycombColinearPoints(double offset, int baseLocation, int gridLength)
        {
            var offset2 = Math.Abs(offset / 2);
            var points = new List<double> { baseLocation - offset2 };
            for (var i = 0; i < gridLength; i++)
            {
                points.Add(baseLocation + i + offset2);
                points.Add(baseLocation + i + 1 - offset2);
            }

            points.Add(baseLocation + gridLength + offset2);
            return points;
        }

        private static List<double> HoneycombPerpendicularPoints(double offset, int baseLocation, int gridLength)
        {
            var offset2 = offset / 2;
            var side = 2 * (baseLocation & 1) - 1;
            var points = new List<double> { baseLocation - offset2 * side };
            for (var i = 0; i < gridLength; i++)
            {
                side = 2 * ((i + baseLocation) & 1) - 1;
                points.Add(baseLocation + offset2 * side);
                points.Add(baseLocation + offset2 * side);
            }

            points.Add(baseLocation - offset2 * side);
            return points;
        }

        /// <summary>The honeycomb lines in grid units: curveType 1 the columns, 2 the rows, 3 both.</summary>
        private static List<List<(double x, double y)>> MakeNormalisedHoneycombGrid(double z, int gridWidth, int gridHeight, int curveType)
        {
            const double octagramGap = 0.5;
            var period = Math.Sqrt(2);
            var wave = Math.Abs(z % period - period / 2) / period * 4 - 1;
            var offset = wave * octagramGap;

            var result = new List<List<(double x, double y)>>();
            if ((curveType & 1) != 0)
            {
                for (var x = 0; x <= gridWidth; x++)
                {
                    var line = HoneycombPerpendicularPoints(offset, x, gridHeight)
                        .Zip(HoneycombColinearPoints(offset, 0, gridHeight), (px, py) => (x: Math.Clamp(px, 0, gridWidth), y: Math.Clamp(py, 0, gridHeight)))
                        .ToList();
                    if ((x & 1) != 0)
                        line.Reverse();
                    result.Add(line);
                }
            }

            if ((curveType & 2) != 0)
            {
                for (var y = 0; y <= gridHeight; y++)
                {
                    var line = HoneycombColinearPoints(offset, 0, gridWidth)
                        .Zip(HoneycombPerpendicularPoints(offset, y, gridWidth), (px, py) => (x: Math.Clamp(px, 0, gridWidth), y: Math.Clamp(py, 0, gridHeight)))
                        .ToList();
                    if ((y & 1) != 0)
                        line.Reverse();
                    result.Add(line);
                }
            }

            return result;
        }

        #endregion

        #region Path forms

        /// <summary>Concentric loops lineSpacing apart (the density ewum / lineSpacing).</summary>
        public List<List<Segment>> GetConcentricInfillPaths(List<List<IntPoint>> areaOutlines, long lineSpacing, double angle,
            long infillExtendIntoPerimeters, long ewum, int offset = 0)
        {
            if (lineSpacing <= 0)
                return new List<List<Segment>>();

            var infillPercent = (int)Math.Clamp(ewum * 100 / lineSpacing, 1, 100);
            return GetConcentricInfill(areaOutlines, ewum, infillPercent, angle, infillExtendIntoPerimeters, 0, 0, 0);
        }

        /// <summary>Solid Hilbert curve infill over the given bounds (shared by the islands of a layer).</summary>
        public List<List<Segment>> GetHilbertCurveInfillPaths(List<List<IntPoint>> areaOutlines, BoundingBox bounds, double angle,
            long infillExtendIntoPerimeters, long ewum)
        {
            return GenerateRotatedSegments(areaOutlines, bounds, ewum, 100, angle, infillExtendIntoPerimeters);
        }

        /// <summary>Solid Archimedean chords infill over the given bounds (shared by the islands of a layer).</summary>
        public List<List<Segment>> GetArchimedeanChordsInfillPaths(List<List<IntPoint>> areaOutlines, BoundingBox bounds, double angle,
            long infillExtendIntoPerimeters, long ewum)
        {
            return BuildArchimedeanChords(areaOutlines, bounds, ewum, 100, angle, infillExtendIntoPerimeters);
        }

        /// <summary>Solid octagram spiral infill over the given bounds (shared by the islands of a layer).</summary>
        public List<List<Segment>> GetOctagramSpiralInfillPaths(List<List<IntPoint>> areaOutlines, BoundingBox bounds, double angle,
            long infillExtendIntoPerimeters, long ewum)
        {
            return GenerateInfillForOctagramSpiral(areaOutlines, bounds, ewum, 100, angle, infillExtendIntoPerimeters);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Fills the area with a pattern made in a frame turned by -angle (degrees): the pattern gets the
        /// minimum of the turned area's bounding box put on a grid of gridStep (so that the pattern lines up
        /// between islands and layers) and its width and height; its lines are clipped to the area and turned back.
        /// </summary>
        private static List<List<Segment>> FillTurned(List<List<IntPoint>> areaOutlines, double angle, long infillExtendIntoPerimeters,
            double gridStep, Func<IntPoint, long, long, List<List<IntPoint>>> makePattern)
        {
            var result = new List<List<Segment>>();
            var area = infillExtendIntoPerimeters != 0
                ? PolygonHelper.OffsetRound(areaOutlines, infillExtendIntoPerimeters, 10, false)
                : areaOutlines;
            if (area == null || area.Count == 0)
                return result;

            var toPattern = new PointMatrix(-angle);
            var back = new PointMatrix(angle);
            var turned = area.Select(polygon => polygon.Select(point => toPattern.Apply(point)).ToList()).ToList();
            var points = turned.SelectMany(polygon => polygon).ToList();
            if (points.Count == 0)
                return result;

            var minX = points.Min(p => p.X);
            var minY = points.Min(p => p.Y);
            var maxX = points.Max(p => p.X);
            var maxY = points.Max(p => p.Y);
            var step = Math.Max(1d, gridStep);
            var min = new IntPoint((long)(Math.Floor(minX / step) * step), (long)(Math.Floor(minY / step) * step), 0);

            var lines = makePattern(min, maxX - min.X, maxY - min.Y);
            foreach (var line in ClipLinesToArea(lines, turned))
            {
                var path = new List<Segment>();
                for (var i = 0; i + 1 < line.Count; i++)
                {
                    if (line[i] != line[i + 1])
                        path.Add(new Segment(back.Apply(line[i]), back.Apply(line[i + 1])));
                }

                if (path.Count > 0)
                    result.Add(path);
            }

            return result;
        }

        /// <summary>The parts of the open lines inside the area (even-odd, so holes stay empty).</summary>
        private static List<List<IntPoint>> ClipLinesToArea(List<List<IntPoint>> lines, List<List<IntPoint>> area)
        {
            var clipper = new Clipper();
            clipper.AddPaths(lines.Where(line => line.Count >= 2).ToList(), PolyType.ptSubject, false);
            clipper.AddPaths(area, PolyType.ptClip, true);
            var tree = new PolyTree();
            clipper.Execute(ClipType.ctIntersection, tree, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);
            return Clipper.OpenPathsFromPolyTree(tree).Where(line => line.Count >= 2).ToList();
        }

        #endregion
    }
}
