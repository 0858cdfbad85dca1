/*
 * Produces the diagnostic outputs for a circle-drawing support result. Console printing is
 * mirrored into a UTF-8 text file, and the per-layer support areas are exported to one SVG under
 * an svg_visualizations subfolder. An HTML report is built from the result's totals, per-layer
 * area sums, and whatever SVG files it finds in that subfolder. The report looks for the exact
 * path the SVG export writes, so the export has to run first for the main image to appear. Errors
 * are caught: the export and file writers report them only through a false return, and the report
 * swallows them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Linq;
using MSClipperLib;

namespace Cyrinia.EntityFiller
{
    public static partial class SupportDiagnostics
    {
        // Calculate total area in square millimeters from a collection of support areas
        private static double CalculateTotalAreaInMM2(List<List<List<IntPoint>>> supportAreas)
        {
            // A null or empty collection counts as zero area rather than throwing, so layers
            // without support or interface regions still get a row in the report.
            if (supportAreas == null || supportAreas.Count == 0) return 0;

            // Island areas are summed in square microns and converted once at the end. For
            // example, two islands of 500,000 and 1,500,000 µ² give 2,000,000 µ², which converts
            // to 2 mm².
            double totalArea = 0;
            foreach (var island in supportAreas)
            {
                // Each island is a list of polygons, and GeometryUtils decides how they combine
                // into one net area.
                totalArea += SupportHelper.GeometryUtils.CalculateIslandNetArea(island);
            }

            // Convert from square microns to square millimeters
            return SupportHelper.GeometryUtils.SquareMicronsToSquareMM(totalArea);
        }

        // Write to both file and console simultaneously
        public static bool WriteToFileAndConsole(SupportHelper.DrawCirclesResult result, long elapsedMilliseconds, string filePath)
        {
            // When any step fails, including creating the directory or opening the file, the catch
            // prints to the console only and the method returns false.
            try
            {
                // Create directory if it doesn't exist
                var directory = Path.GetDirectoryName(filePath);
                // GetDirectoryName yields an empty string for a bare file name, so nothing is
                // created and the file lands in the current working directory.
                if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // Passing false for append means an existing file at this path is overwritten, not
                // extended.
                using (var fileStream = new StreamWriter(filePath, false, Encoding.UTF8))
                {
                    // The original writer is kept so the process-wide Console.Out can be put back
                    // afterwards.
                    var originalConsole = Console.Out;
                    // Every write goes first to the real console and then to the file, in the
                    // order the writers are passed.
                    var multiWriter = new TeeTextWriter(originalConsole, fileStream);

                    // Redirect console to both file and console
                    Console.SetOut(multiWriter);

                    // The finally block restores Console.Out before the using block disposes the
                    // StreamWriter. Otherwise later console output anywhere in the process would
                    // hit a closed writer.
                    try
                    {
                        // Print diagnostics
                        PrintDrawCirclesResult(result, elapsedMilliseconds);
                    }
                    finally
                    {
                        // Restore original console output
                        Console.SetOut(originalConsole);
                    }
                }

                // True means the diagnostics reached both the console and the file.
                return true;
            }
            catch (Exception ex)
            {
                // If there's an error, at least try to print to console
                PrintDrawCirclesResult(result, elapsedMilliseconds);
                // False tells the caller the file is missing or incomplete, even though the
                // console output was attempted.
                return false;
            }
        }



        // Export drawCircles results to SVG
        public static bool ExportDrawCirclesToSvg(
            SupportHelper.DrawCirclesResult result,
            List<SupportLayerData> layers,
            string outputDirectory,
            string exportMode = "merged")
        {
            // With no successful result or no support areas, nothing is drawn and no directories
            // are created.
            if (!result.Success || result.SupportAreas == null || result.SupportAreas.Count == 0)
            {
                return false;
            }

            try
            {
                // Ensure output directory exists
                if (!Directory.Exists(outputDirectory))
                {
                    // CreateDirectory also builds any missing parent folders.
                    Directory.CreateDirectory(outputDirectory);
                }

                // Create SVG output subdirectory
                string svgDir = Path.Combine(outputDirectory, "svg_visualizations");
                if (!Directory.Exists(svgDir))
                {
                    Directory.CreateDirectory(svgDir);
                }

                // This fixed name is overwritten on each call, and GenerateHtmlReport looks for
                // this exact relative path. The exportMode value is lower-cased, so "Layers" also
                // selects separate layers with no layer cap. Any other value gives the
                // non-separated view with a 20-layer cap, and a null value throws inside the try
                // and returns false.
                string svgFilePath = Path.Combine(svgDir, "support_visualization.svg");

                // Set up SVG export options
                var options = new SupportHelper.SvgExportOptions
                {
                    ScaleFactor = 0.01,
                    MinSvgWidth = 1000,
                    MinSvgHeight = 800,
                    ShowLayerSeparately = exportMode.ToLower() == "layers", // Show separate layers
                    MaxLayersToShow = exportMode.ToLower() == "layers" ? int.MaxValue : 20, // Limit number of separate layers
                    ShowBoundingBox = true,
                    // Colors for different elements
                    SupportAreaColor = "#4CAF50", // Green
                    InterfaceAreaColor = "#2196F3", // Blue
                    ModelOutlineColor = "#F44336", // Red
                    BackgroundColor = "#FFF9C4", // Light yellow (like a legal pad)
                                                 // Styling
                    SupportAreaOpacity = 0.65,
                    InterfaceAreaOpacity = 0.80,
                    StrokeWidth = 0.8
                };

                // Export the SVG
                SupportHelper.ExportToSvg(
                    result.SupportAreas,
                    layers,
                    svgFilePath,
                    options
                );

                // True only means ExportToSvg returned without throwing.
                return true;
            }
            catch (Exception)
            {
                // Any exception from directory creation or the SVG export becomes false, with no
                // message.
                return false;
            }
        }

        // Generate a styled HTML report of the results
        private static void GenerateHtmlReport(string outputDirectory, SupportHelper.DrawCirclesResult result, List<SupportLayerData> layers)
        {
            // Every failure in the report is swallowed, so callers get no signal that report.html
            // was not written.
            try
            {
                // The report goes in the top of outputDirectory, which is not created here. If the
                // folder is missing, the final write fails silently.
                string reportPath = Path.Combine(outputDirectory, "report.html");

                var html = new StringBuilder();

                html.AppendLine("<!DOCTYPE html>");
                html.AppendLine("<html lang='en'>");
                html.AppendLine("<head>");
                html.AppendLine("  <meta charset='UTF-8'>");
                html.AppendLine("  <meta name='viewport' content='width=device-width, initial-scale=1.0'>");
                html.AppendLine("  <title>Support Structure Analysis Report</title>");
                html.AppendLine("  <style>");
                html.AppendLine("    body { font-family: Arial, sans-serif; margin: 0; padding: 20px; color: #333; }");
                html.AppendLine("    .container { max-width: 1200px; margin: 0 auto; }");
                html.AppendLine("    h1 { color: #2c3e50; border-bottom: 2px solid #3498db; padding-bottom: 10px; }");
                html.AppendLine("    h2 { color: #2980b9; margin-top: 30px; }");
                html.AppendLine("    h3 { color: #16a085; }");
                html.AppendLine("    .section { background-color: #f9f9f9; padding: 15px; border-radius: 5px; margin-bottom: 20px; box-shadow: 0 1px 3px rgba(0,0,0,0.1); }");
                html.AppendLine("    .metric { margin: 10px 0; }");
                html.AppendLine("    .metric .value { font-size: 1.5em; font-weight: bold; color: #2980b9; }");
                html.AppendLine("    .metric .label { color: #7f8c8d; }");
                html.AppendLine("    .visualization { text-align: center; margin: 30px 0; }");
                html.AppendLine("    .visualization img, .layer-images img { max-width: 100%; height: auto; border: 1px solid #ddd; border-radius: 5px; }");
                html.AppendLine("  </style>");
                html.AppendLine("</head>");
                html.AppendLine("<body>");
                html.AppendLine("  <div class='container'>");
                html.AppendLine("    <h1>Support Structure Analysis Report</h1>");
                // The timestamp uses the local clock.
                html.AppendLine($"    <p>Generated on {DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}</p>");

                // Summary metrics
                html.AppendLine("    <div class='section'>");
                html.AppendLine("      <h2>Summary</h2>");
                html.AppendLine($"      <div class='metric'><span class='label'>Total layers processed:</span> <span class='value'>{result.TotalLayers}</span></div>");
                html.AppendLine($"      <div class='metric'><span class='label'>Total support area:</span> <span class='value'>{result.TotalSupportArea:F2} mm²</span></div>");
                html.AppendLine($"      <div class='metric'><span class='label'>Total interface area:</span> <span class='value'>{result.TotalInterfaceArea:F2} mm²</span></div>");
                // This total adds the result's two totals; it is not recomputed from the per-layer
                // figures below.
                html.AppendLine($"      <div class='metric'><span class='label'>Total area:</span> <span class='value'>{result.TotalSupportArea + result.TotalInterfaceArea:F2} mm²</span></div>");
                html.AppendLine($"      <div class='metric'><span class='label'>Processing time:</span> <span class='value'>{result.ProcessingTime.TotalSeconds:F2} sec</span></div>");
                html.AppendLine("      <div class='visualization'>");

                // Find and display the full SVG
                try
                {
                    // Any failure of this lookup is caught by the inner handler, so the report is
                    // still written, just without the main image.
                    string[] mergedSvgFiles = Directory.GetFiles(outputDirectory, "svg_visualizations/support_visualization.svg");
                    if (mergedSvgFiles.Length != 0)
                    {
                        // The src is rebuilt as a path relative to report.html, so the page works
                        // when the folder is moved as a whole.
                        string relPath = Path.GetFileName(mergedSvgFiles[0]);
                        html.AppendLine($"        <img src='svg_visualizations/{relPath}' alt='Full support structure' />");
                    }
                }
                catch
                {
                }

                html.AppendLine("      </div>");
                html.AppendLine("    </div>");

                // Find individual layer visualizations
                var layerImages = new Dictionary<int, Dictionary<string, string>>();
                // This is the same subfolder the SVG export writes into.
                string layersDir = Path.Combine(outputDirectory, "svg_visualizations");
                if (Directory.Exists(layersDir))
                {
                    foreach (var layerDir in Directory.GetDirectories(layersDir, "layer_*"))
                    {
                        string dirName = Path.GetFileName(layerDir);
                        // A folder named layer_12 maps to layer index 12. Folders whose suffix is
                        // not an integer are skipped.
                        if (int.TryParse(dirName.Replace("layer_", ""), out int layerIndex))
                        {
                            var images = new Dictionary<string, string>();
                            foreach (var svgFile in Directory.GetFiles(layerDir, "*.svg"))
                            {
                                var filename = Path.GetFileName(svgFile);
                                string kind = null;
                                // The checks run in order, so a file name containing both
                                // "support" and "interface" is filed as support. When several
                                // files match one kind, the one enumerated last wins.
                                if (filename.Contains("support"))
                                {
                                    kind = "support";
                                }
                                else if (filename.Contains("interface"))
                                {
                                    kind = "interface";
                                }
                                else if (filename.Contains("outline"))
                                {
                                    kind = "outline";
                                }

                                // Files matching none of the three words are ignored.
                                if (kind != null)
                                {
                                    // Forward slashes are used because this string is a URL in the
                                    // HTML, not a file-system path.
                                    images[kind] = "svg_visualizations/" + dirName + "/" + filename;
                                }
                            }

                            // Layers with no recognised files are left out, which later produces
                            // the "No visualization" text for them.
                            if (images.Count > 0)
                            {
                                layerImages[layerIndex] = images;
                            }
                        }
                    }
                }

                // Layer stats
                if (result.SupportAreas != null && result.SupportAreas.Count > 0)
                {
                    // Each entry's key carries the layer index, and its value holds separate
                    // support and interface island lists. Region counts are island counts, areas
                    // are in mm², and rows are sorted by ascending layer index whatever order the
                    // dictionary yields.
                    var orderedLayers = result.SupportAreas
                        .Select(kvp => new
                        {
                            LayerIndex = kvp.Key.LayerIndex,
                            SupportRegions = kvp.Value.supportAreas.Count,
                            InterfaceRegions = kvp.Value.interfaceAreas.Count,
                            SupportArea = CalculateTotalAreaInMM2(kvp.Value.supportAreas),
                            InterfaceArea = CalculateTotalAreaInMM2(kvp.Value.interfaceAreas)
                        })
                        .OrderBy(x => x.LayerIndex)
                        .ToList();

                    html.AppendLine("    <div class='section'>");
                    html.AppendLine("      <h2>Layer Statistics</h2>");

                    foreach (var layer in orderedLayers)
                    {
                        // For example, 3.25 mm² of support plus 1.10 mm² of interface shows as
                        // 4.35 mm².
                        double totalArea = layer.SupportArea + layer.InterfaceArea;

                        html.AppendLine("      <div class='layer'>");
                        html.AppendLine($"        <h3>Layer {layer.LayerIndex}</h3>");
                        html.AppendLine($"        <p>Support regions: {layer.SupportRegions}</p>");
                        html.AppendLine($"        <p>Interface regions: {layer.InterfaceRegions}</p>");
                        html.AppendLine($"        <p>Support area: {layer.SupportArea:F2} mm²</p>");
                        html.AppendLine($"        <p>Interface area: {layer.InterfaceArea:F2} mm²</p>");
                        html.AppendLine($"        <p>Total area: {totalArea:F2} mm²</p>");
                        html.AppendLine("        <div class='layer-images'>");

                        // Images exist only for layers whose layer_N folder held at least one
                        // recognised SVG.
                        if (layerImages.TryGetValue(layer.LayerIndex, out var images))
                        {
                            if (images.TryGetValue("support", out var supportImage))
                            {
                                html.AppendLine($"          <img src='{supportImage}' alt='Support areas' />");
                            }
                            if (images.TryGetValue("interface", out var interfaceImage))
                            {
                                html.AppendLine($"          <img src='{interfaceImage}' alt='Interface areas' />");
                            }
                            if (images.TryGetValue("outline", out var outlineImage))
                            {
                                html.AppendLine($"          <img src='{outlineImage}' alt='Model outline' />");
                            }
                        }
                        else
                        {
                            html.AppendLine("          <p>No visualization available for this layer.</p>");
                        }

                        html.AppendLine("        </div>");
                        html.AppendLine("      </div>");
                    }

                    html.AppendLine("    </div>");
                }

                html.AppendLine("  </div>");
                html.AppendLine("</body>");
                html.AppendLine("</html>");

                // Any existing report.html is replaced.
                File.WriteAllText(reportPath, html.ToString(), Encoding.UTF8);
            }
            catch (Exception)
            {
            }
        }

        internal partial class TeeTextWriter : TextWriter
        {
            /// <summary>
            /// The targets are kept in the order the constructor receives them, and each write
            /// visits them in that order.
            /// </summary>
            private readonly TextWriter[] writers;

            public TeeTextWriter(params TextWriter[] writers)
            {
                this.writers = writers;
            }

            /// <summary>
            /// UTF-8 is reported whatever encoding the wrapped writers actually use.
            /// </summary>
            public override Encoding Encoding => Encoding.UTF8;

            /// <summary>
            /// TextWriter overloads not overridden here end up in Write(char) or Write(string), so
            /// their output still reaches every target.
            /// </summary>
            public override void Write(char value)
            {
                foreach (var writer in writers)
                    writer.Write(value);
            }

            /// <summary>
            /// A whole string is forwarded in one call to each target rather than character by
            /// character.
            /// </summary>
            public override void Write(string value)
            {
                foreach (var writer in writers)
                    writer.Write(value);
            }

            /// <summary>
            /// Forwarding WriteLine lets each target append its own newline sequence.
            /// </summary>
            public override void WriteLine(string value)
            {
                foreach (var writer in writers)
                    writer.WriteLine(value);
            }
        }
    }
}
