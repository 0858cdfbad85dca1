/*
 * Builds a plain-text report from a support contact-points result and writes it as UTF-8 into the
 * given folder. It first writes totals taken from the ContactPointsResult, then the name of one
 * file found in the folder. Next it scans a per-layer subfolder to map each parsed layer index to
 * geometry file paths keyed by role, and finally writes one section per entry of NodesByLayer with
 * its node counts and those paths. All fixed text, file names and search patterns come from
 * ControlFlowHelper.GetString by numeric key. Any exception is swallowed, and because the file is
 * written in a single call at the end, a failure while building leaves no report.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Cyrinia.EntityFiller
{
    public static partial class SupportDiagnostics
    {
        /// <summary>
        /// The report is built entirely in memory and written only after every section is
        /// assembled. The method returns nothing and reports no failure to its caller.
        /// </summary>
        private static void WriteSupportReport(string folderPath, SupportHelper.ContactPointsResult supportResult, List<SupportLayerData> supportData)
        {
            // This catch-all makes the report best-effort, so a missing folder, an unreadable
            // directory or an unexpected null ends the method silently.
            try
            {
                // The report's file name is fixed, so each call targets the same path inside
                // folderPath.
                var diagnosticsPath = Path.Combine(folderPath, ControlFlowHelper.GetString(7266));

                var diagnostics = new StringBuilder();
                diagnostics.AppendLine(ControlFlowHelper.GetString(7287));
                diagnostics.AppendLine(ControlFlowHelper.GetString(7692));
                diagnostics.AppendLine(ControlFlowHelper.GetString(7704));
                diagnostics.AppendLine(ControlFlowHelper.GetString(7462));
                diagnostics.AppendLine(ControlFlowHelper.GetString(7483));
                diagnostics.AppendLine(ControlFlowHelper.GetString(8158));
                diagnostics.AppendLine(ControlFlowHelper.GetString(8069));
                diagnostics.AppendLine(ControlFlowHelper.GetString(7982));
                diagnostics.AppendLine(ControlFlowHelper.GetString(8186));
                diagnostics.AppendLine(ControlFlowHelper.GetString(6397));
                diagnostics.AppendLine(ControlFlowHelper.GetString(6301));
                diagnostics.AppendLine(ControlFlowHelper.GetString(8073));
                diagnostics.AppendLine(ControlFlowHelper.GetString(6148));
                diagnostics.AppendLine(ControlFlowHelper.GetString(7239));
                diagnostics.AppendLine(ControlFlowHelper.GetString(7358));
                diagnostics.AppendLine(ControlFlowHelper.GetString(7616));
                diagnostics.AppendLine(ControlFlowHelper.GetString(7599));
                diagnostics.AppendLine(ControlFlowHelper.GetString(7905));
                diagnostics.AppendLine(ControlFlowHelper.GetString(7901));
                diagnostics.AppendLine(ControlFlowHelper.GetString(7832));
                diagnostics.AppendLine(ControlFlowHelper.GetString(8032));
                // The timestamp uses local time from DateTime.Now, formatted with a format string
                // taken from the same lookup.
                diagnostics.AppendLine($"{ControlFlowHelper.GetString(8041)}{DateTime.Now.ToString(ControlFlowHelper.GetString(8008))}{ControlFlowHelper.GetString(7972)}");
                diagnostics.AppendLine(ControlFlowHelper.GetString(7840));
                diagnostics.AppendLine(ControlFlowHelper.GetString(7814));
                diagnostics.AppendLine($"{ControlFlowHelper.GetString(7529)}{supportResult.TotalNodes}{ControlFlowHelper.GetString(7517)}");
                // When AllNodes is null, the null-conditional call and the ?? fallback write 0
                // instead of throwing. Ground nodes are counted by comparing Layer with
                // Algorithm.GroundLayerIndex.
                diagnostics.AppendLine($"{ControlFlowHelper.GetString(6401)}{supportResult.AllNodes?.Count(n => n.Layer == Algorithm.GroundLayerIndex) ?? 0}{ControlFlowHelper.GetString(7517)}");
                // The layer count, the average and the type count are written only when
                // NodesByLayer is non-null and has at least one entry.
                if (supportResult.NodesByLayer != null && supportResult.NodesByLayer.Count > 0)
                {
                    diagnostics.AppendLine($"{ControlFlowHelper.GetString(6645)}{supportResult.NodesByLayer.Count}{ControlFlowHelper.GetString(7517)}");
                    diagnostics.AppendLine($"{ControlFlowHelper.GetString(6620)}{supportResult.AverageNodesPerLayer.ToString(ControlFlowHelper.GetString(6538))}{ControlFlowHelper.GetString(7517)}");
                    var nodeTypes = supportResult.AllNodes.GroupBy(n => n.Type).ToList();
                    // The distinct-type line appears only when grouping AllNodes by Type yields at
                    // least one group.
                    if (nodeTypes.Count > 0)
                    {
                        diagnostics.AppendLine($"{ControlFlowHelper.GetString(6551)}{nodeTypes.Count}{ControlFlowHelper.GetString(7517)}");
                    }
                }
                diagnostics.AppendLine(ControlFlowHelper.GetString(6779));
                // This inner try has its own empty catch, so a failed listing drops just this line
                // and the rest of the report is still built.
                try
                {
                    var outputFiles = Directory.GetFiles(folderPath, ControlFlowHelper.GetString(6691));
                    if (outputFiles.Length > 0)
                    {
                        // Only the first entry returned by the listing is named, even when several
                        // files match the pattern.
                        var fileName = Path.GetFileName(outputFiles[0]);
                        diagnostics.AppendLine($"{ControlFlowHelper.GetString(6663)}{fileName}{ControlFlowHelper.GetString(6673)}");
                    }
                }
                catch { }
                diagnostics.AppendLine(ControlFlowHelper.GetString(6864));
                diagnostics.AppendLine(ControlFlowHelper.GetString(6817));
                // geometryMap maps a layer index to a second map from role key to relative file
                // path. It is filled once here and read per layer in the section below.
                var geometryMap = new Dictionary<int, Dictionary<string, string>>();
                var layersDir = Path.Combine(folderPath, ControlFlowHelper.GetString(6838));
                if (Directory.Exists(layersDir))
                {
                    foreach (var layerDir in Directory.GetDirectories(layersDir, ControlFlowHelper.GetString(6847)))
                    {
                        var layerName = Path.GetFileName(layerDir);
                        // The layer index comes from the directory name with one fixed substring
                        // removed. A name whose remainder is "12" maps to index 12, while a
                        // remainder that does not parse as an int skips that directory.
                        if (int.TryParse(layerName.Replace(ControlFlowHelper.GetString(6791), ""), out int layerIdx))
                        {
                            var layerGeometry = new Dictionary<string, string>();
                            var geoFiles = Directory.GetFiles(layerDir, ControlFlowHelper.GetString(6784));
                            foreach (var geoFile in geoFiles)
                            {
                                var fileName = Path.GetFileName(geoFile);
                                string? role = null;
                                // Roles are tested in a fixed order and the first match wins, so a
                                // file name containing two role keys is filed under the earlier
                                // role.
                                if (fileName.Contains(ControlFlowHelper.GetString(6794))) role = ControlFlowHelper.GetString(6794);
                                else if (fileName.Contains(ControlFlowHelper.GetString(6801))) role = ControlFlowHelper.GetString(6801);
                                else if (fileName.Contains(ControlFlowHelper.GetString(6809))) role = ControlFlowHelper.GetString(6809);
                                if (role != null)
                                {
                                    // The path is concatenated from two fixed strings plus the
                                    // layer directory name and file name, not built with
                                    // Path.Combine. Its separators therefore come from those fixed
                                    // strings.
                                    var relativePath = string.Concat(ControlFlowHelper.GetString(7023), layerName, ControlFlowHelper.GetString(7031), fileName);
                                    // When several files share a role, each one overwrites the
                                    // previous entry, so the file listed last is kept.
                                    layerGeometry[role] = relativePath;
                                }
                            }
                            // A directory with no role-matching files adds no entry, and its layer
                            // later takes the branch that writes the no-geometry line.
                            if (layerGeometry.Count > 0)
                            {
                                geometryMap[layerIdx] = layerGeometry;
                            }
                        }
                    }
                }
                if (supportResult.NodesByLayer != null && supportResult.NodesByLayer.Count > 0)
                {
                    // Sorting by key makes the sections appear in ascending layer order, whatever
                    // order the dictionary enumerates in.
                    var sortedLayers = supportResult.NodesByLayer.OrderBy(kvp => kvp.Key).ToList();
                    diagnostics.AppendLine(ControlFlowHelper.GetString(7029));
                    diagnostics.AppendLine(ControlFlowHelper.GetString(6987));
                    foreach (var layerGroup in sortedLayers)
                    {
                        var layerIdx = layerGroup.Key;
                        var nodes = layerGroup.Value;
                        // GroundBase nodes are left out of the second count and the type breakdown
                        // but are still included in nodes.Count. For example, 10 nodes with 2
                        // GroundBase write 10 and then 8.
                        var layerNodes = nodes.Where(n => n.Type != SupportHelper.TreeNodeType.GroundBase).ToList();
                        var types = layerNodes.GroupBy(n => n.Type).ToList();
                        diagnostics.AppendLine(ControlFlowHelper.GetString(6946));
                        diagnostics.AppendLine($"{ControlFlowHelper.GetString(7061)}{layerIdx}{ControlFlowHelper.GetString(5216)}");
                        diagnostics.AppendLine($"{ControlFlowHelper.GetString(6913)}{nodes.Count}{ControlFlowHelper.GetString(7517)}");
                        diagnostics.AppendLine($"{ControlFlowHelper.GetString(7156)}{layerNodes.Count}{ControlFlowHelper.GetString(7517)}");
                        if (types.Count > 0)
                        {
                            diagnostics.AppendLine(ControlFlowHelper.GetString(7079));
                            foreach (var type in types)
                            {
                                // Each type group writes its key and its member count. A layer
                                // with only GroundBase nodes has no groups and skips this block.
                                diagnostics.AppendLine($"{ControlFlowHelper.GetString(5238)}{type.Key}{ControlFlowHelper.GetString(5160)}{type.Count()}{ControlFlowHelper.GetString(7517)}");
                            }
                        }
                        diagnostics.AppendLine(ControlFlowHelper.GetString(5173));
                        // The lookup uses the same integer key as NodesByLayer. The three role
                        // lines are written in fixed order, regardless of the order in which the
                        // files were found.
                        if (geometryMap.TryGetValue(layerIdx, out var geometry))
                        {
                            if (geometry.TryGetValue(ControlFlowHelper.GetString(6794), out var modelGeo))
                            {
                                diagnostics.AppendLine($"{ControlFlowHelper.GetString(5145)}{modelGeo}{ControlFlowHelper.GetString(5375)}");
                            }
                            if (geometry.TryGetValue(ControlFlowHelper.GetString(6801), out var supportGeo))
                            {
                                diagnostics.AppendLine($"{ControlFlowHelper.GetString(5145)}{supportGeo}{ControlFlowHelper.GetString(5340)}");
                            }
                            if (geometry.TryGetValue(ControlFlowHelper.GetString(6809), out var padGeo))
                            {
                                diagnostics.AppendLine($"{ControlFlowHelper.GetString(5145)}{padGeo}{ControlFlowHelper.GetString(5305)}");
                            }
                        }
                        else
                        {
                            // This line is written when the layers directory is absent or no
                            // directory parsed to this index with role files.
                            diagnostics.AppendLine(ControlFlowHelper.GetString(5478));
                        }
                        diagnostics.AppendLine(ControlFlowHelper.GetString(5409));
                        diagnostics.AppendLine(ControlFlowHelper.GetString(6864));
                    }
                    diagnostics.AppendLine(ControlFlowHelper.GetString(6817));
                }
                diagnostics.AppendLine(ControlFlowHelper.GetString(5438));
                diagnostics.AppendLine(ControlFlowHelper.GetString(5382));
                // File.WriteAllText overwrites any existing file at this path. With Encoding.UTF8
                // the output begins with a byte-order mark.
                File.WriteAllText(diagnosticsPath, diagnostics.ToString(), Encoding.UTF8);
            }
            catch (Exception)
            {
            }
        }
    }
}
