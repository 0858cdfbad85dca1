/*
 * Builds a text report about a drop-nodes result and writes it as UTF-8 into the given output
 * directory. It appends fixed header lines, node counts and timing from the result, and the name
 * of one matching file found in the directory. It then scans an images subfolder for per-layer
 * folders, mapping each layer index to image paths by kind, and writes one section per layer in
 * ascending key order, linking that layer's images where any were found. Every fixed piece of text
 * is looked up through LocalizedStrings.cfs by number, and any exception is swallowed, so the
 * caller never sees a failure.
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
        /// Reads only the result and the directory contents; result must be non-null, and AllNodes
        /// must be non-null whenever NodesByLayer has entries, or the outer catch ends the method
        /// before anything is written.
        /// </summary>
        private static void WriteSupportReport(string outputDirectory, SupportHelper.DropNodesResult result, List<SupportLayerData> layers)
        {
            // The whole build-and-write sequence is guarded, so a failure at any step leaves no
            // report and raises nothing to the caller.
            try
            {
                string reportPath = Path.Combine(outputDirectory, LocalizedStrings.cfs(5543u));
                StringBuilder report = new StringBuilder();
                report.AppendLine(LocalizedStrings.cfs(5739u));
                report.AppendLine(LocalizedStrings.cfs(4478u));
                report.AppendLine(LocalizedStrings.cfs(4426u));
                report.AppendLine(LocalizedStrings.cfs(5776u));
                report.AppendLine(LocalizedStrings.cfs(6005u));
                report.AppendLine(LocalizedStrings.cfs(5848u));
                report.AppendLine(LocalizedStrings.cfs(5772u));
                report.AppendLine(LocalizedStrings.cfs(5672u));
                report.AppendLine(LocalizedStrings.cfs(5828u));
                report.AppendLine(LocalizedStrings.cfs(6126u));
                report.AppendLine(LocalizedStrings.cfs(6030u));
                report.AppendLine(LocalizedStrings.cfs(4435u));
                report.AppendLine(LocalizedStrings.cfs(4558u));
                report.AppendLine(LocalizedStrings.cfs(4487u));
                report.AppendLine(LocalizedStrings.cfs(4862u));
                report.AppendLine(LocalizedStrings.cfs(4146u));
                report.AppendLine(LocalizedStrings.cfs(4113u));
                report.AppendLine(LocalizedStrings.cfs(5548u));
                report.AppendLine(LocalizedStrings.cfs(5528u));
                report.AppendLine(LocalizedStrings.cfs(4777u));
                report.AppendLine(LocalizedStrings.cfs(4785u));
                // The timestamp is the local clock at report time, formatted with a looked-up
                // format string.
                report.AppendLine(LocalizedStrings.cfs(4978u) + DateTime.Now.ToString(LocalizedStrings.cfs(4958u)) + LocalizedStrings.cfs(4906u));
                report.AppendLine(LocalizedStrings.cfs(4794u));
                report.AppendLine(LocalizedStrings.cfs(4752u));
                report.AppendLine(LocalizedStrings.cfs(5755u) + result.OriginalNodeCount + LocalizedStrings.cfs(5679u));
                report.AppendLine(LocalizedStrings.cfs(5946u) + result.FinalNodeCount + LocalizedStrings.cfs(5679u));

                // Guards the division so an empty original set reports 0 instead of dividing by
                // zero; multiplying by 100d forces double arithmetic, so 50 kept of 200 gives 25.0
                // rather than an integer-truncated value.
                double keptPercent = result.OriginalNodeCount > 0 ? result.FinalNodeCount * 100d / result.OriginalNodeCount : 0d;
                report.AppendLine(LocalizedStrings.cfs(4916u) + keptPercent.ToString(LocalizedStrings.cfs(4894u)) + LocalizedStrings.cfs(4891u));

                // A null AllNodes counts as zero visible nodes instead of throwing.
                int visibleNodeCount = result.AllNodes == null ? 0 : result.AllNodes.Count((SupportHelper.SupportNode n) => n.IsVisible);
                report.AppendLine(LocalizedStrings.cfs(5091u) + visibleNodeCount + LocalizedStrings.cfs(5679u));

                // Layer count, processing time and type count are written only when there is at
                // least one layer.
                if (result.NodesByLayer != null && result.NodesByLayer.Count > 0)
                {
                    report.AppendLine(LocalizedStrings.cfs(5066u) + result.NodesByLayer.Count + LocalizedStrings.cfs(5679u));
                    report.AppendLine(LocalizedStrings.cfs(5041u) + result.ProcessingTime.TotalSeconds.ToString(LocalizedStrings.cfs(5016u)) + LocalizedStrings.cfs(3173u));
                    // Grouping by Type yields one group per distinct node type, so the count
                    // written is the number of distinct types, not nodes.
                    List<IGrouping<SupportHelper.TreeNodeType, SupportHelper.SupportNode>> nodeTypes = result.AllNodes.GroupBy((SupportHelper.SupportNode n) => n.Type).ToList();
                    if (nodeTypes.Count > 0)
                    {
                        report.AppendLine(LocalizedStrings.cfs(3178u) + nodeTypes.Count + LocalizedStrings.cfs(5679u));
                    }
                }
                report.AppendLine(LocalizedStrings.cfs(3166u));
                // Listing the directory can fail independently; its own catch drops just this line
                // and lets the rest of the report continue.
                try
                {
                    string[] sourceFiles = Directory.GetFiles(outputDirectory, LocalizedStrings.cfs(3078u));
                    if (sourceFiles.Length != 0)
                    {
                        // Only the first match is named, and the order returned by GetFiles is not
                        // guaranteed, so with several matches the chosen file may vary.
                        string fileName = Path.GetFileName(sourceFiles[0]);
                        report.AppendLine(LocalizedStrings.cfs(3102u) + fileName + LocalizedStrings.cfs(3304u));
                    }
                }
                catch
                {
                }
                report.AppendLine(LocalizedStrings.cfs(3255u));
                report.AppendLine(LocalizedStrings.cfs(3256u));

                // Maps layer index to a dictionary of image kind to relative path; filled here and
                // read later when each layer section is written.
                Dictionary<int, Dictionary<string, string>> layerImages = new Dictionary<int, Dictionary<string, string>>();
                string imagesDirectory = Path.Combine(outputDirectory, LocalizedStrings.cfs(3213u));
                if (Directory.Exists(imagesDirectory))
                {
                    string[] layerDirectories = Directory.GetDirectories(imagesDirectory, LocalizedStrings.cfs(3222u));
                    foreach (string layerDirectory in layerDirectories)
                    {
                        string layerFolderName = Path.GetFileName(layerDirectory);
                        // Folders whose names do not reduce to an integer after removing the
                        // looked-up substring are skipped.
                        if (int.TryParse(layerFolderName.Replace(LocalizedStrings.cfs(3230u), ""), out var layerIndex))
                        {
                            Dictionary<string, string> images = new Dictionary<string, string>();
                            string[] files = Directory.GetFiles(layerDirectory, LocalizedStrings.cfs(3431u));
                            foreach (string file in files)
                            {
                                string imageFileName = Path.GetFileName(file);
                                string imageKind = null;
                                // Kinds are tested in a fixed order, so a file name containing
                                // more than one marker is filed under the first that matches;
                                // names with none are ignored.
                                if (imageFileName.Contains(LocalizedStrings.cfs(3425u)))
                                {
                                    imageKind = LocalizedStrings.cfs(3425u);
                                }
                                else if (imageFileName.Contains(LocalizedStrings.cfs(3432u)))
                                {
                                    imageKind = LocalizedStrings.cfs(3432u);
                                }
                                else if (imageFileName.Contains(LocalizedStrings.cfs(3440u)))
                                {
                                    imageKind = LocalizedStrings.cfs(3440u);
                                }
                                if (imageKind != null)
                                {
                                    // The stored link is built from a fixed prefix, the layer
                                    // folder name, a separator and the file name, not from the
                                    // absolute path found on disk.
                                    string relativePath = string.Concat(LocalizedStrings.cfs(3398u), layerFolderName, LocalizedStrings.cfs(3406u), imageFileName);
                                    // Indexer assignment means that if several files share a kind,
                                    // the last one enumerated wins.
                                    images[imageKind] = relativePath;
                                }
                            }
                            // Layers with no recognised image are left out of the map, so their
                            // section later gets the fallback line instead of links.
                            if (images.Count > 0)
                            {
                                layerImages[layerIndex] = images;
                            }
                        }
                    }
                }

                if (result.NodesByLayer != null && result.NodesByLayer.Count > 0)
                {
                    // Sorting by key gives ascending layer order in the report, since dictionary
                    // enumeration order is not a sort order.
                    List<KeyValuePair<int, List<SupportHelper.SupportNode>>> orderedLayers = result.NodesByLayer.OrderBy((KeyValuePair<int, List<SupportHelper.SupportNode>> kvp) => kvp.Key).ToList();
                    report.AppendLine(LocalizedStrings.cfs(3404u));
                    report.AppendLine(LocalizedStrings.cfs(3362u));
                    foreach (KeyValuePair<int, List<SupportHelper.SupportNode>> layer in orderedLayers)
                    {
                        int layerKey = layer.Key;
                        List<SupportHelper.SupportNode> layerNodes = layer.Value;
                        // Only visible nodes feed the type breakdown and the average radius, while
                        // the total count uses every node in the layer.
                        List<SupportHelper.SupportNode> visibleNodes = layerNodes.Where((SupportHelper.SupportNode n) => n.IsVisible).ToList();
                        List<IGrouping<SupportHelper.TreeNodeType, SupportHelper.SupportNode>> layerNodeTypes = visibleNodes.GroupBy((SupportHelper.SupportNode n) => n.Type).ToList();
                        List<double> radii = visibleNodes.Select((SupportHelper.SupportNode n) => n.TrunkRadius).ToList();
                        // With no visible nodes the average is 0 rather than throwing on an empty
                        // sequence; radii 1.0, 2.0 and 3.0 give 2.0.
                        double averageRadius = radii.Any() ? radii.Average() : 0d;

                        report.AppendLine(LocalizedStrings.cfs(3385u));
                        report.AppendLine(LocalizedStrings.cfs(3542u) + layerKey + LocalizedStrings.cfs(3489u));
                        report.AppendLine(LocalizedStrings.cfs(3667u) + layerNodes.Count + LocalizedStrings.cfs(5679u));
                        report.AppendLine(LocalizedStrings.cfs(3511u) + visibleNodes.Count + LocalizedStrings.cfs(5679u));
                        report.AppendLine(LocalizedStrings.cfs(3482u) + averageRadius.ToString(LocalizedStrings.cfs(5016u)) + LocalizedStrings.cfs(3661u));
                        if (layerNodeTypes.Count > 0)
                        {
                            report.AppendLine(LocalizedStrings.cfs(3352u));
                            foreach (IGrouping<SupportHelper.TreeNodeType, SupportHelper.SupportNode> group in layerNodeTypes)
                            {
                                // Concatenation turns the enum key into its name, followed by that
                                // type's count of visible nodes.
                                report.AppendLine(LocalizedStrings.cfs(3641u) + group.Key + LocalizedStrings.cfs(3835u) + group.Count() + LocalizedStrings.cfs(5679u));
                            }
                        }
                        report.AppendLine(LocalizedStrings.cfs(3832u));
                        // Links are written in the same fixed kind order used when scanning, and a
                        // kind missing for this layer is simply skipped.
                        if (layerImages.TryGetValue(layerKey, out var images))
                        {
                            if (images.TryGetValue(LocalizedStrings.cfs(3425u), out var firstImage))
                            {
                                report.AppendLine(LocalizedStrings.cfs(3756u) + firstImage + LocalizedStrings.cfs(3714u));
                            }
                            if (images.TryGetValue(LocalizedStrings.cfs(3432u), out var secondImage))
                            {
                                report.AppendLine(LocalizedStrings.cfs(3756u) + secondImage + LocalizedStrings.cfs(3951u));
                            }
                            if (images.TryGetValue(LocalizedStrings.cfs(3440u), out var thirdImage))
                            {
                                report.AppendLine(LocalizedStrings.cfs(3756u) + thirdImage + LocalizedStrings.cfs(3916u));
                            }
                        }
                        else
                        {
                            // Written when the scan found no usable images for this layer,
                            // including when the images folder does not exist.
                            report.AppendLine(LocalizedStrings.cfs(3894u));
                        }
                        report.AppendLine(LocalizedStrings.cfs(4081u));
                        report.AppendLine(LocalizedStrings.cfs(3255u));
                    }
                    report.AppendLine(LocalizedStrings.cfs(3256u));
                }
                report.AppendLine(LocalizedStrings.cfs(4046u));
                report.AppendLine(LocalizedStrings.cfs(4054u));
                // Overwrites any existing report at the path; Encoding.UTF8 makes the file start
                // with a byte order mark.
                File.WriteAllText(reportPath, report.ToString(), Encoding.UTF8);
            }
            catch (Exception)
            {
            }
        }
    }
}
