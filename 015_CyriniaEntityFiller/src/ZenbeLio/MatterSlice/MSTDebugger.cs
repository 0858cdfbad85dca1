/*
 * Writes one layer's minimum spanning trees and outlines to an SVG file for visual inspection.
 * DrawLayerMST flattens the trees' edges, grows an OutlineBounds over every edge endpoint and
 * outline point, and then calls the writers in a fixed order: header, outline polygons, edge
 * lines, vertex circles, footer. The header takes its view box from those bounds, so the bounds
 * must be complete before any drawing is written. Coordinates are divided by 1000, or read from
 * XMM/YMM, when they are emitted.
 */
using Cyrinia.EntityFiller;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ZenbeLio.MatterSlice
{
    public static partial class MSTDebugger
    {
        /// <summary>
        /// layerOutlines may be null, in which case only the trees are drawn; spanningTrees is
        /// enumerated without a null check.
        /// </summary>
        public static void DrawLayerMST(string filename, List<MinimumSpanningTree> spanningTrees, List<List<MSClipperLib.IntPoint>> layerOutlines)
        {
            // Any failure, including an unwritable path, is printed to the console and not
            // rethrown, so a debug dump never stops the caller.
            try
            {
                // Copies each edge's endpoints into EdgeRecord values so that bounds and drawing
                // share one flat list across all trees.
                var lines = spanningTrees.SelectMany(m => m.GetAllEdges())
                    .Select(m => new EdgeRecord { Start = m.Start, End = m.End })
                    .ToList();

                var bounds = new OutlineBounds();

                foreach (var line in lines)
                {
                    bounds.Add(line.Start.X, line.Start.Y);
                    bounds.Add(line.End.X, line.End.Y);
                }

                if (layerOutlines != null)
                {
                    foreach (var outline in layerOutlines)
                    {
                        foreach (var point in outline)
                        {
                            bounds.Add(point.X, point.Y);
                        }
                    }
                }

                // Widens the bounds after every point is added and before the header reads them,
                // so the view box is derived from the widened box.
                bounds.Inflate(0.1);

                // The using block closes the writer even when a later write throws, but a partly
                // written file can then remain on disk.
                using (StreamWriter svgFile = new StreamWriter(filename))
                {
                    WriteSVGHeader(svgFile, bounds);
                    WriteSVGPolygons(svgFile, layerOutlines, "red", 0.1, bounds);
                    WriteSVGLines(svgFile, lines, "green", 0.1, bounds);
                    WriteSVGCircles(svgFile, spanningTrees, "blue", 0.1, bounds);
                    WriteSVGFooter(svgFile);
                }

                Console.WriteLine("\nSVG:" + filename);
            }
            catch (Exception e)
            {
                // Only the exception message is printed; the stack trace is discarded.
                Console.WriteLine("MSTDebugStuff: " + e.Message);
            }
        }

        // Write SVG Header Information
        private static void WriteSVGHeader(StreamWriter sw, OutlineBounds bounds)
        {
            // Converts the integer span to view box units by dividing by 1000; for example, a span
            // of 5000 gives 5, which is then raised to the minimum of 10.
            double width = (bounds.MaxX - bounds.MinX) / 1000d;
            double height = (bounds.MaxY - bounds.MinY) / 1000d;

            if (width < 10d)
            {
                width = 10d;
            }

            if (height < 10d)
            {
                height = 10d;
            }

            sw.WriteLine("<?xml version=\"1.0\"?>");

            // The width and height attributes are ten times the view box size, so each view box
            // unit renders as 10 output units; for example, a 10 by 10 view box becomes 100 by
            // 100.
            sw.WriteLine("<svg width = \"" +
                        (width * 10d) +
                        "\" height = \"" + (height * 10d) +
                        "\" viewBox=\"" +
                        (bounds.MinX / 1000d) + " " +
                        (bounds.MinY / 1000d) + " " +
                        width + " " +
                        height + "\"" +
                        " preserveAspectRatio=\"xMinYMin\" xmlns=\"http://www.w3.org/2000/svg\"" +
                      ">");
        }

        // Close the Data
        private static void WriteSVGFooter(StreamWriter sw)
        {
            sw.WriteLine("</svg>");
        }

        private static void WriteSVGPolygons(StreamWriter svgFile, List<List<MSClipperLib.IntPoint>> polygons, string fill, double strokeWidth, OutlineBounds bounds)
        {
            if (polygons == null)
            {
                return;
            }

            foreach (var polygon in polygons)
            {
                // Fewer than three points cannot enclose an area, so such outlines are skipped.
                if (polygon.Count < 3)
                {
                    continue;
                }

                // Builds a move to the first point, line segments to each following point, and a z
                // command that closes the shape back to the start.
                string path = "M";
                path += $"{polygon[0].X / 1000d} {polygon[0].Y / 1000d} ";
                for (int i = 1; i < polygon.Count; i++)
                {
                    path += $"L {polygon[i].X / 1000d} {polygon[i].Y / 1000d} ";
                }

                path += "z";

                svgFile.WriteLine($"<path d=\"{path}\" style=\"fill: {fill}; stroke-width: {strokeWidth}\"/>");
            }
        }

        private static void WriteSVGLines(StreamWriter svgFile, List<EdgeRecord> lines, string stroke, double strokeWidth, OutlineBounds bounds)
        {
            foreach (var line in lines)
            {
                // Uses the points' XMM/YMM values, while outlines use X/1000, so edges align with
                // outlines only when these two scales agree.
                svgFile.WriteLine($"<line x1=\"{line.Start.XMM}\" y1=\"{line.Start.YMM}\" x2=\"{line.End.XMM}\" y2=\"{line.End.YMM}\" stroke=\"{stroke}\" stroke-width=\"{strokeWidth}\"/>");
            }
        }

        private static void WriteSVGCircles(StreamWriter svgFile, List<MinimumSpanningTree> spanningTrees, string fill, double radius, OutlineBounds bounds)
        {
            foreach (var tree in spanningTrees)
            {
                foreach (var v in tree.GetVertices())
                {
                    // Each tree vertex becomes a small dot whose radius is given in view box
                    // units.
                    svgFile.WriteLine($"<circle cx=\"{v.XMM}\" cy=\"{v.YMM}\" r=\"{radius}\" fill=\"{fill}\"/>");
                }
            }
        }

        private partial class OutlineBounds
        {
            /// <summary>
            /// Seeded with the opposite extremes of long, the usual starting values for a running
            /// minimum and maximum.
            /// </summary>
            public long MinX = long.MaxValue;
            public long MinY = long.MaxValue;
            public long MaxX = long.MinValue;
            public long MaxY = long.MinValue;
        }

        private struct EdgeRecord
        {
            public SupportHelper.Point2D Start;
            public SupportHelper.Point2D End;
        }
    }
}
