/*
 * Writes intermediate geometry to numbered text files under a relative development folder, one
 * file per number. Each file is named from the prefix in path plus that number. InitPrintFile or
 * InitPrintFileMinus picks a new number from a shared counter and creates or empties the file. The
 * Print methods then append rings, polylines, segments or Voronoi edges to that file. Coordinates
 * are integer units scaled by 1/1000 and rounded to three decimals. Setting PrintCimco to false
 * turns every method into a no-op that returns 0 or writes nothing.
 */
using Cyrinia.Aura.Engine.Util.TreeBuilder;
using Cyrinia.Aura.Engine.Util;
using MSClipperLib;
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrinia.Aura.Engine.Util.GeometryBasics.BoostVoronoiLib;
using Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper;
using Cyrinia.Aura.Engine.Util.GeometryBasics.BoostVoronoiLib.Outputs;
using System.IO;
using System.Threading;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics;

/// <summary>
/// Class for developers
/// writes intermediate geometry to Cimco text files
/// </summary>
public static class PrintThinLines
{
    /// <summary>
    /// Relative prefix, so files land under the process working directory; the file number and
    /// extension are appended directly.
    /// </summary>
    private static readonly string path = "b" + "/" + "_DEVELOP" + "/" + "xPrint";
    /// <summary>
    /// Shared counter for positive file numbers; it is only changed through Interlocked, so
    /// concurrent callers get distinct numbers.
    /// </summary>
    private static long startChars = 0;
    /// <summary>
    /// Counter for negative file numbers; it moves downward by one per InitPrintFileMinus call.
    /// </summary>
    private static long startCharsMINUS = 0;
    public static bool PrintCimco { get; set; } = true;
    public static long InitPrintFile(long layer)
    {
        long fileNumber = 0;
        if (PrintCimco)
        {
            // The layer is offset by 100000, so the third call overall for layer 3 gives 3 +
            // 300000 = 300003. Numbers stay unique per layer only while the counter stays below
            // 100000.
            fileNumber = Interlocked.Increment(ref startChars) + (layer * 100000);
            // Opening with append=false creates or truncates the file, so the Print calls that
            // follow start from an empty file.
            using (StreamWriter sw = new StreamWriter(path + fileNumber + ".cimco", false, System.Text.Encoding.Default))
            {
            }
            // CurrentCulture is per thread. Print calls on this same thread format decimals with
            // '.', whatever the machine culture.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
        }
        return fileNumber;
    }
    public static long InitPrintFileMinus(int layer)
    {
        long fileNumber = 0;
        if (PrintCimco)
        {
            // The first call for layer 2 gives -1 - 2000000 = -2000001, keeping these numbers
            // apart from InitPrintFile's positive range.
            fileNumber = Interlocked.Decrement(ref startCharsMINUS) - (layer * 1000000);
            // Creates or truncates a file with the ".cim" extension rather than ".cimco".
            using (StreamWriter sw = new StreamWriter(path + fileNumber + ".cim", false, System.Text.Encoding.Default))
            {
            }
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
        }
        return fileNumber;
    }
    public static void DeletePrintFile(long n)
    {
        if (!PrintCimco) return;
        // Removes only the ".cimco" file for number n.
        File.Delete(path + n + ".cimco");
    }

    /// <summary>
    /// Writes raw integer coordinates without scaling. Each ring gets its own block of point
    /// numbers, followed by a line naming the points in order. A final line lists all ring labels
    /// and the three distance values.
    /// </summary>
    public static void PrintCode(List<List<IntPoint>>? islandArea, long n, long maxProximityDistance, long minProximityDistance, long tryingEWUM)
    {
        if (!PrintCimco) return;
        using (StreamWriter sw = new StreamWriter(path + n + ".cimco", true, System.Text.Encoding.Default))
        {
            int pointN = default;
            var i = 0;
            var order = new List<string>();
            foreach (var procedureList in islandArea)
            {
                // A null ring ends the whole method, not just this ring. Later rings are skipped,
                // and so are the trailing summary lines.
                if (procedureList == null) return;
                i++;
                // Ring i numbers its points from 1000*i. Ring 2 with three points writes 2000,
                // 2001 and 2002 and builds "32;L_9000-00-@2;X2000;X2001;X2002;*".
                pointN = 1000 * i;
                order.Add("@" + i);
                var str = "32;" + "L_9000-00-@" + i + ";";
                foreach (var item in procedureList)
                {
                    str += "X" + pointN + ";";
                    sw.WriteLine("22;" + pointN + ";X" + item.X + "Y" + item.Y + "*");
                    pointN++;

                }
                str += "*";
                sw.WriteLine(str);

            }
            sw.WriteLine("32;L_TEST-00-" + string.Join(";", order) + "*");
            sw.WriteLine(":" + maxProximityDistance + ";" + minProximityDistance + ";" + tryingEWUM);
        }
    }

    /// <summary>
    /// Writes each ring as a closed polyline with X, Y and Z. The first point is repeated at the
    /// end with only X and Y.
    /// </summary>
    public static void PrintIsland(List<List<List<IntPoint>>>? islands, int tool, string comment, long n)
    {
        if (!PrintCimco) return;
        using (StreamWriter sw = new StreamWriter(path + n + ".cimco", true, System.Text.Encoding.Default))
        {
            sw.WriteLine($";warn|T{tool};");
            sw.WriteLine(comment);
            // The tool header and comment are written even when islands is null; only the geometry
            // is skipped.
            if (islands == null) return;
            foreach (var island in islands)
            {
                foreach (var procedureList in island)
                {
                    if (procedureList == null) continue;
                    bool addPolylineFirstPoint = false;
                    IntPoint firstPoint = default;
                    foreach (var item in procedureList)
                    {
                        if (!addPolylineFirstPoint)
                        {
                            // Scaling example: X = 12345 becomes 12.345. The first point opens the
                            // polyline and is stored so it can be repeated after the ring.
                            sw.WriteLine("PLINE" + ";" + "X" + (Math.Round(item.X / 1000.0, 3)) + ";" + "Y" + (Math.Round(item.Y / 1000.0, 3)) + ";" + "Z" + (Math.Round(item.Z / 1000.0, 3)));
                            firstPoint = item;
                            addPolylineFirstPoint = true;
                            continue;
                        }
                        sw.WriteLine("P" + ";" + "X" + (Math.Round(item.X / 1000.0, 3)) + ";" + "Y" + (Math.Round(item.Y / 1000.0, 3)) + ";" + "Z" + (Math.Round(item.Z / 1000.0, 3)) + "*");
                    }
                    // This line closes the ring. For an empty ring, firstPoint keeps its default
                    // value, so only this closing line is written, with X0 and Y0.
                    sw.WriteLine("P" + ";" + "X" + (Math.Round(firstPoint.X / 1000.0, 3)) + ";" + "Y" + (Math.Round(firstPoint.Y / 1000.0, 3)) + "*");
                }
            }
        }
    }

    /// <summary>
    /// Unlike PrintIsland, rings are not closed: no closing point is written.
    /// </summary>
    public static void PrintIslandNotCircle(List<List<List<IntPoint>>>? islands, int tool, string comment, long n) 
    {
        if (!PrintCimco) return;
        using (StreamWriter sw = new StreamWriter(path + n + ".cimco", true, System.Text.Encoding.Default))
        {
            sw.WriteLine(";warnp|T" + tool + "|P1<y0|");
            sw.WriteLine(comment);
            if (islands == null) return;
            foreach (var island in islands)
            {
                foreach (var procedureList in island)
                {
                    if (procedureList == null) continue;
                    bool addPolylineFirstPoint = false;
                    foreach (var item in procedureList)
                    {
                        if (!addPolylineFirstPoint) 
                        {
                            // There is no continue after this line, so the first point also gets a
                            // ":Q" line below. It therefore appears twice in the output.
                            sw.WriteLine(";QCIRCLE" + ";" + Math.Round((item.X / 1000.0), 3) + ";" + Math.Round((item.Y / 1000.0), 3) + ";" + Math.Round((item.Z / 1000.0), 3));
                            addPolylineFirstPoint = true;
                        }
                        sw.WriteLine(":Q" + ";" + Math.Round((item.X / 1000.0), 3) + ";" + Math.Round((item.Y / 1000.0), 3) + ";" + Math.Round((item.Z / 1000.0), 3) + "|R1|");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each polyline is written from the first segment's start point, then every segment's end
    /// point. This assumes each segment starts where the previous one ended. Z is not written.
    /// </summary>
    public static void PrintPolylines(List<PolygonHelper.PolylineWithWidth> islands, int tool, string comment, long n)
    {
        if (!PrintCimco) return;
        using (StreamWriter sw = new StreamWriter(path + n + ".cimco", true, System.Text.Encoding.Default))
        {
            sw.WriteLine($":lmp|T{tool}|C{comment}|PPF>00<");

            int counter = 1;
            foreach (var island in islands)
            {
                // Polylines are numbered from 1 in list order.
                sw.WriteLine($"PL={counter}<");
                bool addedFirstPoint = true;
                foreach (var item in island.Segments)
                {
                    if (addedFirstPoint)
                    {
                        sw.WriteLine($"PLINE;{Math.Round(item.Item1.StartPoint.X / 1000.0, 3)};{Math.Round(item.Item1.StartPoint.Y / 1000.0, 3)}");
                        addedFirstPoint = false;
                    }
                    sw.WriteLine($"P;{Math.Round(item.Item1.EndPoint.X / 1000.0, 3)};{Math.Round(item.Item1.EndPoint.Y / 1000.0, 3)};*");
                }
                counter++;
            }
        }
    }
    /// <summary>
    /// Uses the same chained layout as PrintPolylines but for plain Segment lists. Nothing after
    /// the header is written unless islands.TrueAny() holds.
    /// </summary>
    public static void PrintSegments(List<List<Segment>> islands, int tool, string comment, long n)
    {
        if (!PrintCimco) return;
        using (StreamWriter sw = new StreamWriter(path + n + ".cimco", true, System.Text.Encoding.Default))
        {
            sw.WriteLine($":lmt|T{tool}|C{comment}|<");
            int counter;
            if (islands.TrueAny())
            {
                counter = 1;
                foreach (var island in islands)
                {
                    sw.WriteLine($"#{counter}<");
                    bool addedFirstPoint = true;
                    foreach (var item in island)
                    {
                        if (addedFirstPoint)
                        {
                            sw.WriteLine($"LINEAR;{Math.Round(item.StartPoint.X / 1000.0, 3)};{Math.Round(item.StartPoint.Y / 1000.0, 3)}");
                            addedFirstPoint = false;
                        }
                        sw.WriteLine($"L;{Math.Round(item.EndPoint.X / 1000.0, 3)};{Math.Round(item.EndPoint.Y / 1000.0, 3)};*");

                    }
                    counter++;
                }
            }
        }
    }
    /// <summary>
    /// Writes both endpoints of every segment, so segments that do not touch still keep their exact
    /// positions. Compare PrintSegments, which writes only end points after the first.
    /// </summary>
    public static void PrintFullSegments(List<List<Segment>> islands, int tool, string comment, long n)
    {
        if (!PrintCimco) return;
        using (StreamWriter sw = new StreamWriter(path + n + ".cimco", true, System.Text.Encoding.Default))
        {
            sw.WriteLine($":lpt|T{tool}|C{comment}|<");
            int counter;
            if (islands.TrueAny())
            {
                counter = 1;
                foreach (var island in islands)
                {
                    sw.WriteLine($"_{counter}<");
                    foreach (var item in island)
                    {
                        sw.WriteLine($"@>{Math.Round(item.StartPoint.X / 1000.0, 3)}x{Math.Round(item.StartPoint.Y / 1000.0, 3)}");
                        sw.WriteLine($"{Math.Round(item.EndPoint.X / 1000.0, 3)}x{Math.Round(item.EndPoint.Y / 1000.0, 3)}:");
                    }
                    counter++;
                }
            }
        }
    }
    /// <summary>
    /// Each finite edge becomes a start line and an end line. The end line carries the start and
    /// end vertex indexes for matching against the Voronoi output.
    /// </summary>
    public static void PrintEdges(List<Edge> edges, BoostVoronoi voronoi, int tool, long n)
    {
        if (!PrintCimco) return;
        using (StreamWriter sw = new StreamWriter(path + n + ".cimco", true, System.Text.Encoding.Default))
        {
            sw.WriteLine($";sq|T{tool}|@");
            IntPoint a;
            foreach (var edge in edges)
            {
                // Edges whose IsFinite is false are skipped, so StartVertex and EndVertex are only
                // read for finite edges.
                if (!edge.IsFinite) continue;
                a = edge.StartVertex.Point;
                sw.WriteLine($">{Math.Round(a.X / 1000.0, 3)}y{Math.Round(a.Y / 1000.0, 3)}");
                a = edge.EndVertex.Point;
                sw.WriteLine($"{Math.Round(a.X / 1000.0, 3)}y{Math.Round(a.Y / 1000.0, 3)}G#{edge.StartVertexIndex}${edge.EndVertexIndex}I");
            }
        }
    }
}
