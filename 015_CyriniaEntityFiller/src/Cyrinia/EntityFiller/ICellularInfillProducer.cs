/*
 * Declares a producer that turns a polygon area into grouped infill segments for one layer.
 */
using System.Collections.Generic;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper;
using MSClipperLib;

namespace Cyrinia.EntityFiller;

public interface ICellularInfillProducer {
  /// <summary>
  /// The area nests three levels of lists down to IntPoint vertices, and the result groups segments
  /// into separate lists.
  /// </summary>
  List<List<Segment>> GetInfills(List<List<List<IntPoint>>> area, int ewUM, int infillPercent,
    double startingAngle, int extendIntoPerimeter, int layerIndex, double infillLayerHeight, long absoluteZUM);
}
