/*
 * Computes area, centroid and centroidal second moments of polygon sets, and draws polygon sets as
 * SVG files. IsStable and IsStableWithDebug pass an overhang to ComputeSecondMoment, scale the
 * smaller of Ixx and Iyy by ToMeters to the fourth power, divide it by the height and call the
 * overhang stable when the ratio exceeds 3. The debug variant also adds a bounding-box aspect
 * ratio of the first polygon to its report. SvgExporter is independent: it turns each polygon into
 * one SVG subpath and writes one path element per polygon set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MSClipperLib;

public class StabilityChecker
{
    /// <summary>
    /// Factor applied once per coordinate, so fourth-power quantities such as Ixx are multiplied by
    /// its fourth power.
    /// </summary>
    private const double ToMeters = 0.001;

    public class SecondMomentProperties
    {
        public IntPoint Centroid { get; set; }
        public double Area { get; set; }
    }

    /// <summary>
    /// Tính momen thứ hai (Ixx, Iyy) của các đa giác, cùng trọng tâm và tổng diện tích.
    /// </summary>
    /// <param name="polygons">Danh sách đa giác, mỗi đa giác gồm các điểm IntPoint.</param>
    /// <returns>Trọng tâm và tổng diện tích của các đa giác.</returns>
    public static SecondMomentProperties ComputeSecondMoment(List<List<IntPoint>> polygons, out double Ixx, out double Iyy)
    {
        // Ixx and Iyy first collect moments about the origin and are shifted to the centroid after
        // the loop.
        Ixx = Iyy = 0;
        double totalPosArea = 0.0;
        double signedArea = 0.0;
        double weightedCx = 0.0;
        double weightedCy = 0.0;
        foreach (var poly in polygons)
        {
            if (poly.Count < 3) continue;  // Bỏ qua nếu không đủ điểm để tạo thành một đa giác hợp lệ

            // Calculate area, first-moment and second-moment sums of current polygon
            double areaPoly = 0;
            double sumX = 0, sumY = 0;
            double sumIx = 0, sumIy = 0;
            int polyLenght = poly.Count;
            int i = 0;

            while (i < polyLenght)
            {
                // The modulo wraps the last vertex back to the first, so every edge of the closed
                // ring is visited.
                int j = (i + 1) % polyLenght;
                double xi = poly[i].X;
                double yi = poly[i].Y;
                double xj = poly[j].X;
                double yj = poly[j].Y;
                // Twice the signed area of the triangle formed by the origin and this edge;
                // positive for counter-clockwise rings.
                double a1 = xi * yj - xj * yi;
                areaPoly += a1;
                sumX += (xi + xj) * a1;
                sumY += (yi + yj) * a1;
                sumIx += (yi * yi + yi * yj + yj * yj) * a1;
                sumIy += (xi * xi + xi * xj + xj * xj) * a1;
                i++;
            }
            // Trace for square (0,0),(10,0),(10,10),(0,10): areaPoly 100, Cx 3000/600 = 5, and
            // sumIx 40000/12 ≈ 3333 about the origin.
            areaPoly *= 0.5;
            double Cx_let = sumX / (6 * areaPoly);
            double Cy_let = sumY / (6 * areaPoly);
            sumIx /= 12;
            sumIy /= 12;
            totalPosArea += Math.Abs(areaPoly);
            signedArea += areaPoly;
            // Weighting by signed area lets clockwise rings subtract from the first moments.
            weightedCx += Cx_let * areaPoly;
            weightedCy += Cy_let * areaPoly;
            Ixx = Ixx + sumIx;
            Iyy = Iyy + sumIy;
        }
        if (Math.Abs(signedArea) > 1e-10)
        {
            // Parallel-axis shift: weightedCy squared over the area equals area times Cy squared,
            // so the square traces to 3333 − 2500 ≈ 833, which is 10⁴/12.
            Ixx = Math.Abs(Ixx - weightedCy * weightedCy / signedArea);
            Iyy = Math.Abs(Iyy - weightedCx * weightedCx / signedArea);
        }
        if (Math.Abs(totalPosArea) > 1e-10) // avoid division by zero if area is zero
        {
            // Divides by the summed absolute area, so for a single counter-clockwise ring the
            // result is that ring's own centroid.
            weightedCx /= totalPosArea;
            weightedCy /= totalPosArea;
        }

        // Create centroid IntPoint from computed (weighted) centroid
        IntPoint centroid = new IntPoint((long)weightedCx, (long)weightedCy, 0);

        return new SecondMomentProperties
        {
            Centroid = centroid,
            Area = Math.Abs(totalPosArea)
        };
    }


    /// <summary>
    /// Kiểm tra tính 'stable' dựa trên công thức:
    /// min(Ixx, Iyy) / mz > 3
    /// </summary>
    public static bool IsStable(double height, List<List<IntPoint>> overhang, double strengthZ = 0)
    {
        // An empty or null overhang counts as unstable rather than as trivially supported.
        if (overhang == null || !overhang.Any())
            return false;
        double mz = height * 1;
        double Ixx, Iyy;
        // Only the out moments are used; the returned centroid and area are discarded.
        ComputeSecondMoment(overhang, out Ixx, out Iyy);
        double min = Math.Min(Ixx * Math.Pow(ToMeters, 4), Iyy * Math.Pow(ToMeters, 4));
        double S = min / mz;
        // The ratio must exceed 3 strictly; a ratio of exactly 3 counts as unstable.
        bool stable = S > 3;

        return stable;
    }

    /// <summary>
    /// Kiểm tra tính ổn định và trả về thông tin debug
    /// </summary>
    public static bool IsStableWithDebug(double height, List<List<IntPoint>> overhang, double strengthZ, int layerIndex, out string debugInfo)
    {
        debugInfo = "";

        if (overhang == null || !overhang.Any())
        {
            debugInfo = "No overhang - considered unstable";
            return false;
        }

        double mz = 1 * height;
        double Ixx, Iyy;
        ComputeSecondMoment(overhang, out Ixx, out Iyy);
        // Only the first polygon's bounding box feeds the shape ratio, which appears in the report
        // but does not affect the result.
        var Shape = GetBoundingSize(overhang[0]);
        var x = Shape.Item1 * ToMeters;
        var y = Shape.Item2 * ToMeters;
        // Aspect ratio of longer to shorter side, so it is at least 1 for a box with nonzero
        // sides.
        var shape = Math.Max(x, y) / Math.Min(x, y);

        double min = Math.Min(Ixx * Math.Pow(ToMeters, 4), Iyy * Math.Pow(ToMeters, 4));
        double S = min / mz;
        bool stable = S > 3;

        debugInfo = $"Layer {layerIndex}: Ixx={Ixx:F3}, Iyy={Iyy:F3}\n" +
                    $"min={min:F3} / mz={mz:F6}\n" +
                    $"S={S:F6}, shape={shape:F6}\n" +
                    $"Stable={stable}";

        return stable;
    }
    /// <summary>
    /// Linq Min and Max throw on an empty list, so callers must pass at least one point.
    /// </summary>
    private static (double width, double height) GetBoundingSize(List<IntPoint> a)
    {
        // Compute the minimum X-coordinate
        long minX = a.Min(p => p.X);
        // Compute the maximum X-coordinate
        long maxX = a.Max(p => p.X);
        // Compute the minimum Y-coordinate
        long minY = a.Min(p => p.Y);
        // Compute the maximum Y-coordinate
        long maxY = a.Max(p => p.Y);

        // Width is the difference between max and min X-coordinates.
        double width = maxX - minX;
        // Height is the difference between max and min Y-coordinates.
        double height = maxY - minY;

        return (width, height);
    }
}

public class SvgExporter
{
    public void ExportToSvg1(List<List<List<IntPoint>>> islands, string filename)
    {
        List<string> colours;
        using (var sw = new StreamWriter(filename))
        {
            sw.WriteLine($@"<svg class=""last-previe w-100"" xmlns=""http://www.w3.org/2000/svg"">");
            for (var island = 0; island < islands.Count; island++)
            {
                // Five colours cycle by island index, so island 6 is drawn red.
                colours = new List<string>{ "orange", "red", "green", "blue", "beige" };
                var ISL = islands[island];
                // All rings of one island go into a single path element, each ring as its own
                // subpath.
                var pathStr = BuildScaledPath(ISL);
                var colour = colours[island % colours.Count];
                sw.WriteLine($@"    <path d=""{pathStr.Trim()}"" stroke=""{colour}""  fill=""gray"" stroke-width=""0.5"" opacity=""0.5""/>");
            }
            sw.WriteLine(@"</svg>");
        }
    }
    public void ExportToSvg2(List<List<IntPoint>> island, string filename)
    {
        using (var sw = new StreamWriter(filename))
        {
            sw.WriteLine($@"<svg class=""last-previe w-100"" xmlns=""http://www.w3.org/2000/svg"">");

            var pathStr = BuildMillimeterPath(island);
            var colour = "black";
            // Unlike ExportToSvg1, this draws one set with coordinates divided by 1000 and a
            // thinner stroke.
            sw.WriteLine($@"    <path d=""{pathStr.Trim()}"" stroke=""{colour}""  fill=""red"" stroke-width=""0.1"" opacity=""0.5""/>");

            sw.WriteLine(@"</svg>");
        }

    }

    private string BuildScaledPath(List<List<IntPoint>> a)
    {
        var svgInnerContent = "";

        foreach (var points in a)
        {
            var moveTo = true;

            for (int i = 0; i < points.Count; i++)
            {
                if (moveTo)
                {
                    // Only the first iteration enters this branch, so points[0] here is also the
                    // current point.
                    svgInnerContent += $"M {points[0].X / 250.0} {points[0].Y / 250.0},";
                }
                else
                {
                    svgInnerContent += $"{points[i].X / 250.0} {points[i].Y / 250.0}, ";
                }
                moveTo = false;
            }

            // Z closes each ring back to its first point, so the first point is never repeated
            // explicitly.
            svgInnerContent += "Z";
        }

        return svgInnerContent.Trim();
    }
    private string BuildMillimeterPath(List<List<IntPoint>> a)
    {
        var svgInnerContent = "";

        foreach (var points in a)
        {
            var moveTo = true;

            for (int i = 0; i < points.Count; i++)
            {
                if (moveTo)
                {
                    // Separates values with spaces only, where BuildScaledPath also adds commas;
                    // SVG path syntax accepts either.
                    svgInnerContent += $"M {points[0].X / 1000.0} {points[0].Y / 1000.0} ";
                }
                else
                {
                    svgInnerContent += $"{points[i].X / 1000.0} {points[i].Y / 1000.0} ";
                }
                moveTo = false;
            }

            svgInnerContent += "Z";
        }

        return svgInnerContent.Trim();
    }


}
