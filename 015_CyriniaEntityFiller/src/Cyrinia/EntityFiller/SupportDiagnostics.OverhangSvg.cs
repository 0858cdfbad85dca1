/*
 * Writes overhang and support diagnostics to a text summary and to SVG files.
 * PrintSupportAreaSummary adds up area and path counts from per-layer support data and writes
 * totals to any TextWriter. Both export methods make the output folders, build fixed drawing
 * options and group the detection result by layer. They then hand it to SupportHelper's SVG
 * writers and, in "separate" mode, write a report afterwards. The export methods catch every
 * exception and return false, so callers only get a success flag.
 */
namespace Cyrinia.EntityFiller
{
  using MSClipperLib;
  using static Cyrinia.EntityFiller.SupportHelper;
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using System.Threading;
  public static partial class SupportDiagnostics
  {
    public static void PrintSupportAreaSummary(Dictionary<SupportLayerData, (List<List<List<IntPoint>>> ESI, List<List<List<IntPoint>>> SII)> supportAreas, long elapsedMs, TextWriter writer)
    {
      writer.WriteLine("\n" + new string('=', 80));
      writer.WriteLine("SUPPORT AREA GENERATION SUMMARY");
      writer.WriteLine(new string('=', 80));
      // A null or empty map still prints the header and a closing rule, so the output always has
      // the same frame.
      if (supportAreas == null || supportAreas.Count == 0)
      {
        writer.WriteLine("No support areas generated.");
        writer.WriteLine(new string('=', 80) + "\n");
        return;
      }
      // Dividing by a double keeps the fraction: 2500 ms prints as "2500ms (2.50s)".
      writer.WriteLine($"Total processing time: {elapsedMs}ms ({elapsedMs / (double)1000:F2}s)");
      writer.WriteLine($"Layers with support: {supportAreas.Count}");
      double supportIslandArea = 0.0;
      double interfaceArea = 0.0;
      int supportIslandCount = 0;
      int interfaceRegionCount = 0;
      foreach ((List<List<List<IntPoint>>> ESI, List<List<List<IntPoint>>> SII) value in supportAreas.Values)
      {
        if (value.ESI != null)
        {
          foreach (List<List<IntPoint>> island in value.ESI)
          {
            supportIslandArea += GeometryUtils.CalculateIslandNetArea(island);
            // The count adds the number of paths in each island, not the number of islands, so an
            // island holding three paths adds three.
            supportIslandCount += island.Count;
          }
        }
        // A null SII skips only this entry's interface totals; its ESI values were already added
        // above.
        if (value.SII == null)
        {
          continue;
        }
        foreach (List<List<IntPoint>> interfaceIsland in value.SII)
        {
          interfaceArea += GeometryUtils.CalculateIslandNetArea(interfaceIsland);
          interfaceRegionCount += interfaceIsland.Count;
        }
      }
      // Areas are summed in the raw units first and converted once, so the per-island results are
      // not each converted and rounded.
      double supportIslandAreaMm2 = GeometryUtils.SquareMicronsToSquareMM(supportIslandArea);
      double interfaceAreaMm2 = GeometryUtils.SquareMicronsToSquareMM(interfaceArea);
      writer.WriteLine("\n" + new string('-', 80));
      writer.WriteLine("TOTAL ACROSS ALL LAYERS:");
      writer.WriteLine(new string('-', 80));
      writer.WriteLine($"  Support islands (ESI): {supportIslandAreaMm2:F2} mм² in {supportIslandCount} regions");
      writer.WriteLine($"  Interface regions (SII): {interfaceAreaMm2:F2} mм² in {interfaceRegionCount} regions");
      writer.WriteLine($"  Total support area: {supportIslandAreaMm2 + interfaceAreaMm2:F2} mм²");
      writer.WriteLine("\n" + new string('=', 80) + "\n");
    }
    public static bool ExportOverhangToSvg(OverhangDetectionResult result, List<SupportLayerData> layers, string outputDirectory, string exportMode = "merged")
    {
      // Returns false before touching the file system when detection failed or found nothing, so
      // no empty folders are made.
      if (!result.Success || result.OverhangRegions == null || result.OverhangRegions.Count == 0)
      {
        return false;
      }
      try
      {
        if (!Directory.Exists(outputDirectory))
        {
          Directory.CreateDirectory(outputDirectory);
        }
        string svgDirectory = Path.Combine(outputDirectory, "OverhangDetectionSVG");
        if (!Directory.Exists(svgDirectory))
        {
          Directory.CreateDirectory(svgDirectory);
        }
        // The mode check is case-insensitive, and any value other than "separate" is treated as
        // merged. Merged output is capped at 20 layers; separate output has no cap.
        SvgExportOptions svgOptions = new SvgExportOptions
        {
          ScaleFactor = 0.01,
          MinSvgWidth = 1000.0,
          MinSvgHeight = 800.0,
          ShowLayerSeparately = (exportMode.ToLower() == "separate"),
          MaxLayersToShow = ((exportMode.ToLower() == "separate") ? int.MaxValue : 20),
          ShowBoundingBox = true,
          SupportAreaColor = "#ff0000",
          InterfaceAreaColor = "#0000ff",
          ModelOutlineColor = "#00ff00",
          BackgroundColor = "#ffffff",
          SupportAreaOpacity = 0.6,
          InterfaceAreaOpacity = 0.8,
          StrokeWidth = 1.0
        };
        // If every region was skipped because its layer index is out of range or its shape is
        // empty, nothing is written and the call reports failure.
        Dictionary<SupportLayerData, (List<List<List<IntPoint>>>, List<List<List<IntPoint>>>)> supportAreas = GroupOverhangShapesByLayer(result, layers);
        if (supportAreas.Count == 0)
        {
          return false;
        }
        string timestamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
        // Merged output goes to a new timestamped file each run, so earlier runs are kept.
        // Separate mode passes a path named OverhangSeparate with no extension.
        string outputPath = ((exportMode.ToLower() == "separate") ? Path.Combine(svgDirectory, "OverhangSeparate") : Path.Combine(svgDirectory, $"OverhangMerged_{timestamp}.svg"));
        SupportHelper.ExportToSvg(supportAreas, layers, outputPath, svgOptions);
        if (exportMode.ToLower() == "separate")
        {
          // Waits 100 ms after the SVG export returns, then writes the report into the same SVG
          // folder.
          Thread.Sleep(100);
          WriteReport(svgDirectory, result, layers);
        }
        return true;
      }
      catch (Exception)
      {
        return false;
      }
    }
    public static bool ExportOverhangToSvg2(OverhangDetectionResult result, List<SupportLayerData> layers, string outputDirectory, string exportMode = "merged")
    {
      // Unlike ExportOverhangToSvg, only Success is checked here. An empty result reaches
      // GroupRegionsByLayer and fails later through the Count check.
      if (!result.Success)
      {
        return false;
      }
      try
      {
        if (!Directory.Exists(outputDirectory))
        {
          Directory.CreateDirectory(outputDirectory);
        }
        string svgDirectory = Path.Combine(outputDirectory, "OverhangDetectionSVG2");
        if (!Directory.Exists(svgDirectory))
        {
          Directory.CreateDirectory(svgDirectory);
        }
        SvgExportOptions svgOptions = new SvgExportOptions
        {
          ScaleFactor = 0.01,
          MinSvgWidth = 1000.0,
          MinSvgHeight = 800.0,
          ShowLayerSeparately = (exportMode.ToLower() == "separate"),
          MaxLayersToShow = ((exportMode.ToLower() == "separate") ? int.MaxValue : 20),
          ShowBoundingBox = true,
          SupportAreaColor = "#ff0000",
          InterfaceAreaColor = "#0000ff",
          ModelOutlineColor = "#00ff00",
          BackgroundColor = "#ffffff",
          SupportAreaOpacity = 0.6,
          InterfaceAreaOpacity = 0.8,
          StrokeWidth = 1.0
        };
        // Each layer gets three region lists here, against two in the other export method, and is
        // drawn by ExportToSvg2.
        Dictionary<SupportLayerData, (List<List<List<IntPoint>>>, List<List<List<IntPoint>>>, List<List<List<IntPoint>>>)> supportAreas = GroupRegionsByLayer(result, layers);
        if (supportAreas.Count == 0)
        {
          return false;
        }
        // The file name is fixed, so each run overwrites the previous DetectionMerged.svg.
        // Separate mode writes this same merged file and adds only the report.
        string outputPath = Path.Combine(svgDirectory, "DetectionMerged.svg");
        SupportHelper.ExportToSvg2(supportAreas, layers, outputPath, svgOptions);
        if (exportMode.ToLower() == "separate")
        {
          Thread.Sleep(100);
          WriteReport(svgDirectory, result, layers);
        }
        return true;
      }
      catch (Exception)
      {
        return false;
      }
    }
    private static Dictionary<SupportLayerData, (List<List<List<IntPoint>>>, List<List<List<IntPoint>>>)> GroupOverhangShapesByLayer(OverhangDetectionResult result, List<SupportLayerData> layers)
    {
      Dictionary<SupportLayerData, (List<List<List<IntPoint>>>, List<List<List<IntPoint>>>)> supportAreas = new Dictionary<SupportLayerData, (List<List<List<IntPoint>>>, List<List<List<IntPoint>>>)>();
      try
      {
        // Regions are grouped by LayerIndex and visited in ascending layer order, so each
        // SupportLayerData key is assigned once per index.
        foreach (IGrouping<int, OverhangRegion> layerGroup in from t in result.OverhangRegions
          group t by t.LayerIndex into g
          orderby g.Key
          select g)
        {
          // Indices outside the layers list are skipped quietly rather than throwing.
          if (layerGroup.Key < 0 || layerGroup.Key >= layers.Count)
          {
            continue;
          }
          SupportLayerData layer = layers[layerGroup.Key];
          List<List<List<IntPoint>>> normalShapes = new List<List<List<IntPoint>>>();
          List<List<List<IntPoint>>> criticalShapes = new List<List<List<IntPoint>>>();
          foreach (OverhangRegion region in layerGroup)
          {
            if (region.Shape == null || region.Shape.Count == 0)
            {
              continue;
            }
            if (region.IsCritical)
            {
              criticalShapes.Add(region.Shape);
            }
            else
            {
              normalShapes.Add(region.Shape);
            }
            // Holes are appended to the same list as their region's shape, so a region with two
            // holes adds three entries. Normal and critical regions stay apart.
            if (region.Holes == null || region.Holes.Count <= 0)
            {
              continue;
            }
            foreach (List<List<IntPoint>> hole in region.Holes)
            {
              if (hole != null && hole.Count > 0)
              {
                if (region.IsCritical)
                {
                  criticalShapes.Add(hole);
                }
                else
                {
                  normalShapes.Add(hole);
                }
              }
            }
          }
          // Layers whose regions were all empty get no entry, so the map holds only layers that
          // have something to draw.
          if (normalShapes.Count > 0 || criticalShapes.Count > 0)
          {
            supportAreas[layer] = (normalShapes, criticalShapes);
          }
        }
      }
      catch (Exception)
      {
      }
      return supportAreas;
    }
  }
}
