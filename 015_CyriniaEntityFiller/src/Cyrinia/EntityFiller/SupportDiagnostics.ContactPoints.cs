using System.Text;
using static Cyrinia.EntityFiller.SupportHelper;
using MSClipperLib;

namespace Cyrinia.EntityFiller
{
    public static partial class SupportDiagnostics
    {
        /// <summary>
        /// Prints detailed results of support contact points computation
        /// </summary>
        /// <param name="result">Result from SupportHelper.ComputeAllSupportContactPoints</param>
        /// <param name="elapsedMilliseconds">Time elapsed during computation in milliseconds</param>
        public static void PrintContactPointsResult(SupportHelper.ContactPointsResult result, long elapsedMilliseconds)
        {
            if (!result.Success) return;

            if (result.AllNodes != null && result.AllNodes.Count > 0)
            {
                // Print points per layer (first 10 layers)
                var sortedLayers = result.NodesByLayer.OrderBy(kv => kv.Key).ToList();

                int maxPointsPerLayer = sortedLayers.Max(kv => kv.Value.Count);

                foreach (var layerKv in sortedLayers.Take(10))
                {
                    int cnt = layerKv.Value.Count;

                    // Visual distribution
                    int barLength = Math.Max(1, (int)((cnt / (double)maxPointsPerLayer) * 30));
                    string visualBar = new string('█', barLength);
                }

                // Print points by type
                var nodesByType = result.AllNodes.GroupBy(n => n.TreeNodeType)
                    .Select(g => new { Type = g.Key, Count = g.Count() })
                    .OrderByDescending(x => x.Count)
                    .ToList();

                if (nodesByType.Count > 0)
                {
                    foreach (var typeInfo in nodesByType)
                    {
                    }
                }

                // Group by category based on tag
                var categoryGroups = result.AllNodes
                    .Where(n => !string.IsNullOrEmpty(n.Tag))
                    .GroupBy(n => 
                        n.Tag!.Contains("Interface") ? "Interface (Contact/Break)" : 
                        n.Tag!.Contains("Support") ? "Support Vertices" : "Other")
                    .Select(g => new { Category = g.Key, Count = g.Count() })
                    .OrderByDescending(x => x.Count)
                    .ToList();

                if (categoryGroups.Count > 0)
                {
                    foreach (var category in categoryGroups)
                    {
                    }
                }

                int interfaceCount = result.AllNodes.Count(n => 
                    !string.IsNullOrEmpty(n.Tag) && 
                    (n.Tag.Contains("Interface") || n.Tag.Contains("Contact") || n.Tag.Contains("Break")));
                int supportCount = result.AllNodes.Count(n => 
                    !string.IsNullOrEmpty(n.Tag) && 
                    (n.Tag.Contains("Support") || n.Tag.Contains("Vertex") || n.Tag.Contains("Tip")));

                // Sample points (first 10)
                foreach (var node in result.AllNodes.Take(10))
                {
                    double posX = node.Position.X / 1000.0; // Convert to mm
                    double posY = node.Position.Y / 1000.0; // Convert to mm
                }

                if (result.AllNodes.Count > 10)
                {
                }
            }
        }

        /// <summary>
        /// Writes results to both console and file
        /// </summary>
        /// <param name="result">Result from SupportHelper.ComputeAllSupportContactPoints</param>
        /// <param name="elapsedMilliseconds">Time elapsed during computation in milliseconds</param>
        /// <param name="filePath">File path to write results to</param>
        /// <returns>True if successful, False otherwise</returns>
        public static bool WriteToFileAndConsole(SupportHelper.ContactPointsResult result, long elapsedMilliseconds, string filePath)
        {
            try
            {
                // Ensure directory exists
                string? directory = Path.GetDirectoryName(filePath);
                if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // Write to file
                using (StreamWriter writer = new StreamWriter(filePath, false, Encoding.UTF8))
                {
                    // Create a dual writer that writes to both console and file
                    var consoleOut = Console.Out;
                    var outputWriter = new TeeTextWriter(new TextWriter[] { consoleOut, writer });
                    var originalOut = Console.Out;
                    Console.SetOut(outputWriter);
                    
                    try
                    {
                        PrintContactPointsResult(result, elapsedMilliseconds);
                    }
                    finally
                    {
                        // Restore console output
                        Console.SetOut(originalOut);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // If file writing fails, at least print to console
                PrintContactPointsResult(result, elapsedMilliseconds);
                return false;
            }
        }

        /// <summary>
        /// Exports contact points and layer areas to SVG file
        /// </summary>
        /// <param name="result">Result from SupportHelper.ComputeAllSupportContactPoints</param>
        /// <param name="layers">List of support layer data</param>
        /// <param name="outputDirectory">Output directory for SVG file</param>
        /// <param name="exportMode">Export mode: "merged" (all layers) or "layers" (separate files)</param>
        /// <returns>True if successful, False otherwise</returns>
        public static bool ExportContactPointsToSvg(SupportHelper.ContactPointsResult result, List<SupportLayerData> layers, 
            string outputDirectory, string exportMode = "merged")
        {
            if (!result.Success || result.AllNodes == null || result.AllNodes.Count == 0)
                return false;

            try
            {
                // Ensure output directory exists
                if (!Directory.Exists(outputDirectory))
                {
                    Directory.CreateDirectory(outputDirectory);
                }

                // Create SVG export subdirectory
                string svgOutputDir = Path.Combine(outputDirectory, "SVG_Export");
                if (!Directory.Exists(svgOutputDir))
                {
                    Directory.CreateDirectory(svgOutputDir);
                }

                // Prepare SVG export options
                var exportOptions = new SvgExportOptions
                {
                    ScaleFactor = 0.01, // Scale down for better visibility
                    MinSvgWidth = 1000,
                    MinSvgHeight = 800,
                    ShowLayerSeparately = exportMode.ToLower() == "layers", // Show layers separately if "layers" mode
                    MaxLayersToShow = exportMode.ToLower() == "layers" ? int.MaxValue : 20, // Show up to 20 layers in merged mode
                    ShowBoundingBox = true,
                    SupportAreaColor = "#8B4513", // Saddle brown
                    InterfaceAreaColor = "#FF0000", // Red for contact points
                    ModelOutlineColor = "#008000", // Green for model outline
                    BackgroundColor = "#FFFFFF", // White background
                    SupportAreaOpacity = 0.8,
                    InterfaceAreaOpacity = 0.9,
                    StrokeWidth = 1.5
                };

                // Convert SupportLayerData to the format needed for SVG export
                var layerAreas = BuildLayerPolygons(result, layers);
                
                if (layerAreas.Count == 0)
                {
                    return false;
                }

                // Generate timestamp for unique filename
                string timestamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
                string svgFilePath = Path.Combine(svgOutputDir, $"contact_points_visualization_{timestamp}.svg");

                // Export to SVG
                SupportHelper.ExportToSvg(layerAreas, layers, svgFilePath, exportOptions);

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Helper method to extract layer areas for SVG export
        /// </summary>
        private static Dictionary<SupportLayerData, (List<List<List<MSClipperLib.IntPoint>>> supportAreas, List<List<List<MSClipperLib.IntPoint>>> bedSupportAreas)> BuildLayerPolygons(
            ContactPointsResult result, List<SupportLayerData> layers)
        {
            var layerAreas = new Dictionary<SupportLayerData, (List<List<List<MSClipperLib.IntPoint>>> supportAreas, List<List<List<MSClipperLib.IntPoint>>> bedSupportAreas)>();
            
            try
            {
                // Group nodes by layer and create visualization areas from contact points
                var nodesByLayer = result.NodesByLayer.OrderBy(kv => kv.Key);
                
                foreach (var layerNodePair in nodesByLayer)
                {
                    int layerIndex = layerNodePair.Key;
                    var nodesInLayer = layerNodePair.Value;
                    
                    if (layerIndex < 0 || layerIndex >= layers.Count) continue;
                    
                    var layerData = layers[layerIndex];
                    var supportAreas = new List<List<List<MSClipperLib.IntPoint>>>();
                    var bedSupportAreas = new List<List<List<MSClipperLib.IntPoint>>>();

                    // Convert contact points to area representations
                    foreach (var node in nodesInLayer)
                    {
                        if (!node.Valid) continue;
                        
                        // Create a small circle around each contact point for visualization
                        var circleArea = MakeCirclePolygon(
                            new MSClipperLib.IntPoint(node.Position.X, node.Position.Y, 0), 
                            0.1); // 0.1mm radius
                        
                        if (circleArea != null)
                        {
                            // Categorize as support or bed support based on node type
                            if (!string.IsNullOrEmpty(node.Tag))
                            {
                                if (node.Tag.Contains("Support") || node.Tag.Contains("Vertex"))
                                {
                                    bedSupportAreas.Add(circleArea);
                                }
                                else
                                {
                                    supportAreas.Add(circleArea);
                                }
                            }
                            else
                            {
                                // Default to support areas if no tag
                                supportAreas.Add(circleArea);
                            }
                        }
                    }

                    // Only add layers that have actual support areas
                    if (supportAreas.Count > 0 || bedSupportAreas.Count > 0)
                    {
                        layerAreas[layerData] = (supportAreas, bedSupportAreas);
                    }
                }
            }
            catch (Exception ex)
            {
                // Fallback: empty list if conversion fails
            }
            
            return layerAreas;
        }

        /// <summary>
        /// Creates a simple circle area around a point
        /// </summary>
        private static List<List<MSClipperLib.IntPoint>>? MakeCirclePolygon(MSClipperLib.IntPoint center, double radius)
        {
            try
            {
                var circle = new List<MSClipperLib.IntPoint>();
                int segments = 16; // Number of segments for circle approximation
                
                for (int i = 0; i < segments; i++)
                {
                    double angle = 2.0 * Math.PI * i / segments;
                    long radiusScaled = (long)(radius * 1000); // Scale to micrometers
                    long x = center.X + (long)(radiusScaled * Math.Cos(angle));
                    long y = center.Y + (long)(radiusScaled * Math.Sin(angle));
                    circle.Add(new MSClipperLib.IntPoint(x, y, 0));
                }
                
                return new List<List<MSClipperLib.IntPoint>> { circle };
            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }
}
