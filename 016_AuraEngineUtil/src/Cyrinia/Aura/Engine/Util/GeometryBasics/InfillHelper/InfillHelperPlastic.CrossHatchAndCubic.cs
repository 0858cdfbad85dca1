/*
 * Builds infill paths, as lists of segment chains, for a region given as outer contours plus
 * holes. The cross-hatch path rotates the region by minus the fill angle and picks a line pattern
 * from the layer's height through SelectLinePattern, which calls BuildVerticalLines or
 * BuildStaggeredLines (tiled from BuildZigzagPattern). It then tiles that pattern over the rotated
 * bounding box, clips it per contour against the holes inside that contour, drops short pieces and
 * rotates the rest back. The cubic path asks GetCubicInfillLines for three line families 60
 * degrees apart, each shifted with absolute Z, and turns the pooled polylines into segments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MSClipperLib;
using static Cyrinia.EntityFiller.SupportHelper;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper;

public partial class InfillHelperPlastic
{
    /// <summary>
    /// Returns one segment chain per clipped line piece, in the unrotated frame; an empty outline
    /// list gives an empty result.
    /// </summary>
    public List<List<Segment>> GetCrossHatchInfill(List<List<IntPoint>> areaOutlines, long ewum, int infillPercent, double angle, long infillExtendIntoPerimeters, int layerIndex, double infillLayerHeight, long absoluteZUM)
    {
        var result = new List<List<Segment>>();
        if (!areaOutlines.Any()) return result;

        var angleRad = angle * Math.PI / 180.0;
        
        var paths = new List<List<IntPoint>>();
        foreach (var path in areaOutlines)
        {
            paths.Add(new List<IntPoint>(path));
        }
        
        // Rotating by minus the angle makes the pattern axis-aligned here; each kept piece is
        // rotated back by plus the angle below.
        var rotated = GeometryUtils.RotatePaths(paths, -angleRad);
        var (contours, holes) = GeometryUtils.SeparateContoursAndHoles(rotated);
        
        // Spacing is extrusion width over fill fraction, floored at 0.0001 against division by
        // zero. Example: ewum 400 at 20 % gives 0.4 / 0.2 = 2.0, so 2000.
        var percent = Math.Max(0.0001, infillPercent / 100.0);
        var lineSpacingMM = ewum / 1000.0 / percent;
        var lineSpacingUM = (long)Math.Round(lineSpacingMM * 1000.0);
        
        // Below full density spacing widens by 8 %: the example becomes 2.16, so 2160.
        if (percent < 0.999)
        {
            lineSpacingMM *= 1.08;
            lineSpacingUM = (long)Math.Round(lineSpacingMM * 1000.0);
        }
        
        var bbox = GeometryUtils.GetPathsBBox2(rotated);
        var gridStep = lineSpacingUM * 4;
        var alignedMinX = GeometryUtils.AlignToGrid(bbox.Min.X, gridStep);
        var alignedMinY = GeometryUtils.AlignToGrid(bbox.Min.Y, gridStep);
        // Math.Min keeps the corner at or below the true minimum while tying the pattern origin to
        // a 4 × spacing grid.
        bbox.Min = new IntPoint(Math.Min(alignedMinX, bbox.Min.X), Math.Min(alignedMinY, bbox.Min.Y), 0);
        var bboxMinX = bbox.Min.X;
        var bboxMinY = bbox.Min.Y;
        var bboxWidth = bbox.Max.X - bbox.Min.X;
        var bboxHeight = bbox.Max.Y - bbox.Min.Y;

        double density;
        if (percent >= 0.3)
        {
            density = 1.0;
        }
        else
        {
            // Density sets the straight-line share of the period in SelectLinePattern: 20 % gives
            // 1 − e^−1 ≈ 0.632, and fills under about 4.5 % clamp to 0.2.
            density = Math.Clamp(1.0 - Math.Exp(-5.0 * percent), 0.2, 1.0);
        }

        // Mid-layer height drives the pattern phase; layer 5 at height 0.2 gives 5.5 × 0.2 × 1000
        // = 1100.
        var offsetKoef = (layerIndex + 0.5) * infillLayerHeight * 1000;
        var offset = (long)Math.Round(offsetKoef);

        var horizLines = SelectLinePattern(offset, density, lineSpacingUM, bboxWidth, bboxHeight);
        // Pieces whose endpoints are closer than 20 % of the extrusion width (80 for ewum 400) are
        // dropped; the check uses first-to-last distance, not polyline length.
        var linesInfillExtendIntoPerimeters = (long)Math.Round(0.2 * ewum);
        
        foreach (var contourPath in contours)
        {
            // Holes are matched by containment so each contour is clipped only against holes lying
            // inside it.
            var relatedHoles = holes.Where(h => GeometryUtils.IsFirstPathInsideSecondPath(h, contourPath)).ToList();
            // The pattern starts at 0, so each contour gets a fresh copy moved to the aligned
            // bounding-box corner before clipping.
            var translatedHorizLines = horizLines.Select(x => x.ToList()).ToList();
            GeometryUtils.TranslatePolylineList(translatedHorizLines, bboxMinX, bboxMinY);
            var clippedLines = GeometryUtils.ClipPolylinesToPolygon2(translatedHorizLines, contourPath, relatedHoles);
            foreach (var horizLine in clippedLines)
            {
                if (horizLine.Count >= 2)
                {
                    var dist = GeometryUtils.InternalGetDistance(horizLine.First(), horizLine.Last());
                    if (dist >= linesInfillExtendIntoPerimeters)
                    {
                        var rotatedLine = GeometryUtils.RotatePolyline(horizLine, angleRad);
                        if (rotatedLine.Count >= 2)
                        {
                            var segments = new List<Segment>();
                            for (var i = 0; i + 1 < rotatedLine.Count; i += 1)
                            {
                                segments.Add(new Segment(rotatedLine[i], rotatedLine[i + 1]));
                            }
                            result.Add(segments);
                        }
                    }
                }
            }
        }
        
        return result;
    }

    private List<List<IntPoint>> SelectLinePattern(long offset, double density, long spacing, long width, long height)
    {
        // A period is 0.4 × spacing of staggered lines plus density × spacing of straight lines;
        // spacing 2160, density 0.632 give 864 + 1365 = 2229.
        var baseStep = (long)Math.Round(spacing * 0.4);
        var densityStep = (long)Math.Round(spacing * density);
        var period = baseStep + densityStep;
        
        if (period == 0) return BuildVerticalLines(1, spacing, width, height);
        
        // Layer 5: 1100 + 682 = 1782, phase 1782 % 2229 − 1365 = 417. Layer 0: 100 + 682 = 782,
        // phase −583.
        offset += densityStep / 2;
        var phase = offset % period - densityStep;
        // Direction flips each period; both examples give 1782 or 782 minus 2228 ≤ 0, so −1.
        var direction = offset % (period * 2) - (period - 1) <= 0 ? -1 : 1;
        // Negative phase means straight lines; when baseStep is 0 the phase is always negative, so
        // the division below never divides by zero.
        if (phase < 0)
        {
            return BuildVerticalLines(direction, spacing, width, height);
        }
        // Amplitude climbs from 0.2 to 1.2 over the first half of baseStep, then falls back with
        // direction reversed; 417 / 864 ≈ 0.483 gives 1.165.
        var ratio = (double)phase / baseStep;
        if (ratio < 0.5)
        {
            var amplitude = (ratio + 0.1) * 2.0;
            return BuildStaggeredLines(amplitude, direction, spacing, width, height);
        }
        else
        {
            var amplitude = (1.1 - ratio) * 2.0;
            return BuildStaggeredLines(amplitude, -direction, spacing, width, height);
        }
    }

    private List<List<IntPoint>> BuildVerticalLines(int repeatDir, long spacing, long spaceMinX, long spaceMinY)
    {
        var lineLength = spaceMinX;
        var extent = spaceMinY;
        // With repeatDir ≥ 0 lines run along X across the width; otherwise the sizes swap here and
        // the points' X and Y swap below, so lines run along Y.
        if (repeatDir < 0)
        {
            var swap = extent;
            extent = lineLength;
            lineLength = swap;
        }

        // Height 10000 with spacing 2160 gives 4 + 1 = 5 lines, at 0 up to 8640.
        var count = (int)(extent / spacing) + 1;
        var result = new List<List<IntPoint>>(count);

        // straight lines
        for (var i = 0; i < count; i++)
        {
            var y = spacing * i;
            var straight = new List<IntPoint>
            {
                new IntPoint(0, y, 0),
                new IntPoint(lineLength, y, 0)
            };
            result.Add(straight);
        }

        if (repeatDir < 0)
        {
            foreach (var pl in result)
            {
                for (var j = 0; j < pl.Count; j++)
                {
                    var p = pl[j];
                    pl[j] = new IntPoint(p.Y, p.X, 0);
                }
            }
        }
        
        return result;
    }

    private List<List<IntPoint>> BuildStaggeredLines(double offsetValue, int repeatDir, long spacing, long spaceMinX, long spaceMinY)
    {
        var lineLength = spaceMinX;
        var extent = spaceMinY;
        if (repeatDir < 0)
        {
            var swap = extent;
            extent = lineLength;
            lineLength = swap;
        }

        var result = new List<List<IntPoint>>();
        var total = spacing * 2;
        // The zigzag period is two spacings; the template row repeats the four-point tile
        // lineLength / total + 2 times, overrunning the length by at least one period.
        var pattern = BuildZigzagPattern(offsetValue, total);
        var straight = new List<IntPoint>();
        var count2 = (int)(lineLength / total) + 2;
        
        for (var i = 0; i < count2; i++)
        {
            foreach (var pt in pattern)
            {
                straight.Add(new IntPoint(pt.X + i * total, pt.Y, 0));
            }
        }

        // First row set sits at i × total; the second, at (i + 0.5) × total and shifted half a
        // period left, interleaves so rows are one spacing apart.
        var count = (int)(extent / total) + 2;
        for (var i = 0; i < count; i++)
        {
            var newStraight = new List<IntPoint>(straight);
            GeometryUtils.TranslatePolyline(newStraight, 0L, total * i);
            result.Add(newStraight);
        }

        // Thanks to the half-period shift, where a row is at +shift the row above is at −shift,
        // pinching the gap to spacing − 2 × shift; shift is amplitude × spacing / 4, so amplitude
        // ≤ 1.2 keeps at least 0.4 × spacing.
        for (var i = 0; i < count; i++)
        {
            var newStraight = new List<IntPoint>(straight);
            var dy = (long)Math.Round((i + 0.5) * total);
            var dx = -(total / 2);
            GeometryUtils.TranslatePolyline(newStraight, dx, dy);
            result.Add(newStraight);
        }

        if (repeatDir < 0)
        {
            foreach (var pl in result)
            {
                for (var j = 0; j < pl.Count; j++)
                {
                    var p = pl[j];
                    pl[j] = new IntPoint(p.Y, p.X, 0);
                }
            }
        }
        
        return result;
    }

    /// <summary>
    /// One period of a stepped wave: a flat run at +shift around the quarter point and one at
    /// −shift around three quarters; amplitude below 2 keeps x increasing, also across tiles.
    /// Period 4320, amplitude 1.165: shift ≈ 629, x 451, 1709, 2611, 3869.
    /// </summary>
    private List<IntPoint> BuildZigzagPattern(double amplitude, long period)
    {
        var result = new List<IntPoint>(4);
        var shift = amplitude * (period / 8.0);
        long x1 = (long)Math.Round(0.25 * period - shift);
        long x2 = (long)Math.Round(0.25 * period + shift);
        long x3 = (long)Math.Round(0.75 * period - shift);
        long x4 = (long)Math.Round(0.75 * period + shift);
        long height = (long)Math.Round(shift);
        
        result.Add(new IntPoint(x1, height, 0));
        result.Add(new IntPoint(x2, height, 0));
        result.Add(new IntPoint(x3, -height, 0));
        result.Add(new IntPoint(x4, -height, 0));
        
        return result;
    }

    /// <summary>
    /// Runs the single-region overload per island and concatenates results in island order.
    /// </summary>
    public virtual List<List<Segment>> GetCubicInfill(List<List<List<IntPoint>>> areaIslands, long ewum, int infillPercent, double angle, long infillExtendIntoPerimeters, int layerIndex, double infillLayerHeight, long absoluteZUM)
    {
        var result = new List<List<Segment>>();
        foreach (var island in areaIslands)
        {
            var list = GetCubicInfill(island, ewum, infillPercent, angle, infillExtendIntoPerimeters, layerIndex, infillLayerHeight, absoluteZUM);
            if (list.Any())
            {
                result.AddRange(list);
            }
        }
        return result;
    }

    public List<List<Segment>> GetCubicInfill(List<List<IntPoint>> areaOutlines, long ewum, int infillPercent, double angle, long infillExtendIntoPerimeters, int layerIndex, double infillLayerHeight, long absoluteZUM)
    {
        var result = new List<List<Segment>>();
        if (!areaOutlines.Any()) return result;
        
        try
        {
            // Fill is shared by three line families: 20 % gives 0.0667 each, so ewum 400 yields
            // spacing 6000.
            var percent = infillPercent / 100.0 / 3.0;
            if (percent <= 1E-06) percent = 1E-06;
            var lineSpacing = (long)Math.Round((ewum / percent));
            double z = absoluteZUM;
            // Shift is √0.5 × absolute Z (Z 1000 gives 707), moving the families as layers rise;
            // the middle family takes the opposite sign.
            var offset = (long)Math.Round(Math.Sqrt(0.5) * z);

            var horizLinesList = new List<List<IntPoint>>();
            
            var (contours, holes) = GeometryUtils.SeparateContoursAndHoles(areaOutlines);
            
            var angleOffsets = new List<(double AngleOffset, long Offset)>
            {
                (0, offset),
                (Math.PI / 3, -offset),
                (2 * Math.PI / 3, offset)
            };
            
            foreach (var contourPath in contours)
            {
                // Contours failing IsValidPolygon contribute no lines.
                if (GeometryUtils.IsValidPolygon(contourPath))
                {
                    var relatedHoles = holes.Where(h => GeometryUtils.IsFirstPathInsideSecondPath(h, contourPath)).ToList();
                    foreach (var angleOffset in angleOffsets)
                    {
                        var rotAngle = angle * Math.PI / 180.0 + angleOffset.AngleOffset;
                        var (AngleOffset, Offset) = angleOffset;
                        var horizLines = GetCubicInfillLines(contourPath, relatedHoles, rotAngle, lineSpacing, Offset, infillExtendIntoPerimeters);
                        // Lines from every contour and all three directions are pooled before
                        // conversion.
                        horizLinesList.AddRange(horizLines);
                    }
                }
            }
        
            foreach (var horizLine in horizLinesList)
            {
                if (horizLine.Any())
                {
                    // Polylines converting to null or to no segments are skipped.
                    var segments = GeometryUtils.ConvertPolylineToSegmentPolygon(horizLine);
                    if (segments != null)
                    {
                        if (segments.Any())
                        {
                            result.Add(segments);
                        }
                    }
                }
            }
        }
        catch (Exception exc)
        {
            
        }
        // An exception inside the try ends the work and returns what was added so far, empty if it
        // arose before the conversion loop.
        return result;
    }
}
