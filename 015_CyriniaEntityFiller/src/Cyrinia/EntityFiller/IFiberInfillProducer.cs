/*
 * Declares a producer that computes fiber polygons and plastic segments for an area and places
 * results into a print island.
 */
using System.Collections.Generic;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland;
using Cyrinia.SettingsDB.Models;
using MSClipperLib;

namespace Cyrinia.EntityFiller;

public interface IFiberInfillProducer {
  /// <summary>
  /// The plastic argument is a list of segment lists, while GetInfills returns the plastic segments
  /// as a single flat list.
  /// </summary>
  void FillIntoPrintIsland(IPrintIsland printIsland, List<PolygonFiber> polygonsAndTails,
    List<List<Segment>> plastic);
  (List<PolygonFiber>, List<Segment>) GetInfills(List<List<List<IntPoint>>> area, SessionSet sessionSet, int macroLayerIndex);
}
