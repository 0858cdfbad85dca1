/*
 * Summarizes a successful DrawCirclesResult by counting points and summing areas of the detailed
 * (Item1) and optimized (Item2) polygon sets in each SupportAreas layer, then totaling them across
 * layers.
 */
using System;
using System.Linq;

using static Cyrinia.EntityFiller.SupportHelper;
using static Cyrinia.EntityFiller.SlicedModel;

namespace Cyrinia.EntityFiller
{
	public static partial class SupportDiagnostics
	{
        public static void PrintDrawCirclesResult(DrawCirclesResult result, long elapsedMilliseconds)
        {
            // A failed result or an empty or null SupportAreas map yields no output.
            if (!result.Success) return;
            if (result.SupportAreas != null && result.SupportAreas.Count > 0)
            {
                // Each group's point count sums every ring, so a 4-point outer ring plus a 3-point
                // hole gives 7, but its area comes only from the first ring; null sets and empty
                // groups contribute 0.
                var debugData = result.SupportAreas.Select(kvp => new
                {
                    Layer = kvp.Key,
                    DetailedPoints = kvp.Value.Item1?.Sum(v => v.Sum(w => w.Count)) ?? 0,
                    OptimizedPoints = kvp.Value.Item2?.Sum(v => v.Sum(w => w.Count)) ?? 0,
                    DetailedArea = kvp.Value.Item1 != null ? kvp.Value.Item1.Sum(v => v.Any() ? Math.Abs(Area(v[0])) : 0) : 0,
                    OptimizedArea = kvp.Value.Item2 != null ? kvp.Value.Item2.Sum(v => v.Any() ? Math.Abs(Area(v[0])) : 0) : 0
                }).ToList();
                int totalDetailedPoints = debugData.Sum(d => d.DetailedPoints);
                int totalOptimizedPoints = debugData.Sum(d => d.OptimizedPoints);
                // Dropping zero areas excludes layers whose set is null or holds only empty
                // groups.
                var positiveDetailedAreas = debugData.Select(d => d.DetailedArea).Where(area => area > 0).ToList();
                var positiveOptimizedAreas = debugData.Select(d => d.OptimizedArea).Where(area => area > 0).ToList();
                bool hasDetailedArea = positiveDetailedAreas.Any();
                bool hasOptimizedArea = positiveOptimizedAreas.Any();
                // Visits at most the first ten layers, in SupportAreas enumeration order.
                foreach (var item in debugData.Take(10))
                {
                    double detailedArea = item.DetailedArea;
                    double optimizedArea = item.OptimizedArea;
                }
                int largestAreaDifference = debugData.Count;
            }
        }


    }

}
