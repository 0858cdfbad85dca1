/*
 * Totals polygon areas held in support-area dictionaries and writes them as text lines into a
 * StringBuilder report. The two Append methods first call CalculateTotalArea2 or
 * CalculateTotalArea3 and a statistics helper. They then emit a header line, labelled lines that
 * each repeat reportKey, and a closing line, with every fixed piece of text and number format
 * fetched through LocalizedStrings.cfs. The total methods walk the entry, island and polygon
 * nesting, skip null lists, and divide raw integer-coordinate sums by one million. No state is
 * kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MSClipperLib;

namespace Cyrinia.EntityFiller
{
    public static partial class SupportHelper
    {
        /// <summary>
        /// Builds a two-category report: normal and interface totals, their sum, a layer count and
        /// an average taken from CalculateSupportStatistics.
        /// </summary>
        private static void AppendSupportReport(StringBuilder report, Dictionary<SupportLayerData,
                (List<List<List<IntPoint>>> NormalAreas, List<List<List<IntPoint>>> InterfaceAreas)> supportAreas, double reportKey, double reportDetail)
        {
            double normalArea = CalculateTotalArea2(supportAreas, false);
            double interfaceArea = CalculateTotalArea2(supportAreas, true);
            // The total is only the sum of the two category totals, for example 1.5 + 0.25 = 2.75,
            // so it cannot disagree with the two lines above it.
            double totalArea = normalArea + interfaceArea;
            SupportAreaStatistics statistics = CalculateSupportStatistics(supportAreas);

            report.AppendLine($"{LocalizedStrings.cfs(30622)}{reportKey}{LocalizedStrings.cfs(28790)}{reportDetail}{LocalizedStrings.cfs(28747)}");
            report.AppendLine($"{LocalizedStrings.cfs(30380)}{reportKey}{LocalizedStrings.cfs(30479)}");
            report.AppendLine($"{LocalizedStrings.cfs(30380)}{reportKey}{LocalizedStrings.cfs(30393)}{statistics.TotalLayers}{LocalizedStrings.cfs(30355)}");
            // All four numeric lines use the same format string from the lookup, so changing it
            // changes every area line together.
            report.AppendLine($"{LocalizedStrings.cfs(30380)}{reportKey}{LocalizedStrings.cfs(30538)}{normalArea.ToString(LocalizedStrings.cfs(30587))}{LocalizedStrings.cfs(30584)}");
            report.AppendLine($"{LocalizedStrings.cfs(30380)}{reportKey}{LocalizedStrings.cfs(30668)}{interfaceArea.ToString(LocalizedStrings.cfs(30587))}{LocalizedStrings.cfs(30584)}");
            report.AppendLine($"{LocalizedStrings.cfs(30380)}{reportKey}{LocalizedStrings.cfs(30507)}{totalArea.ToString(LocalizedStrings.cfs(30587))}{LocalizedStrings.cfs(30584)}");
            report.AppendLine($"{LocalizedStrings.cfs(30380)}{reportKey}{LocalizedStrings.cfs(30362)}{statistics.AverageTotalAreaPerLayerMM2.ToString(LocalizedStrings.cfs(30587))}{LocalizedStrings.cfs(30584)}");
            // Closing line written after the statistics, so the header and closing line bracket
            // each report block.
            report.AppendLine(LocalizedStrings.cfs(30596));
        }

        /// <summary>
        /// The tuple here lists InterfaceAreas first, unlike the two-element tuple above, so
        /// callers building entries must follow this order.
        /// </summary>
        private static void AppendSupportStatisticsReport(StringBuilder report, Dictionary<SupportLayerData,
                (List<List<List<IntPoint>>> InterfaceAreas, List<List<List<IntPoint>>> NormalAreas, List<List<List<IntPoint>>> TrueTailAreas)> supportAreas,
            double reportKey, double reportDetail)
        {
            // Codes 1, 2 and 3 select the interface, normal and tail lists in CalculateTotalArea3;
            // any other code would give 0.
            double interfaceArea = CalculateTotalArea3(supportAreas, 1);
            double normalArea = CalculateTotalArea3(supportAreas, 2);
            double tailArea = CalculateTotalArea3(supportAreas, 3);
            // Only TotalLayers is read from these statistics; this report has no combined total or
            // average line.
            SupportAreaStatistics statistics = CalculateSupportStatistics2(supportAreas);

            report.AppendLine($"{LocalizedStrings.cfs(29001)}{reportKey}{LocalizedStrings.cfs(29019)}{reportDetail}{LocalizedStrings.cfs(28965)}");
            report.AppendLine($"{LocalizedStrings.cfs(28901)}{reportKey}{LocalizedStrings.cfs(28914)}");
            report.AppendLine($"{LocalizedStrings.cfs(28901)}{reportKey}{LocalizedStrings.cfs(29032)}{statistics.TotalLayers}{LocalizedStrings.cfs(28994)}");
            report.AppendLine($"{LocalizedStrings.cfs(28901)}{reportKey}{LocalizedStrings.cfs(28833)}{interfaceArea.ToString(LocalizedStrings.cfs(28802))}{LocalizedStrings.cfs(28815)}");
            report.AppendLine($"{LocalizedStrings.cfs(28901)}{reportKey}{LocalizedStrings.cfs(28817)}{normalArea.ToString(LocalizedStrings.cfs(28802))}{LocalizedStrings.cfs(28815)}");
            report.AppendLine($"{LocalizedStrings.cfs(28901)}{reportKey}{LocalizedStrings.cfs(28946)}{tailArea.ToString(LocalizedStrings.cfs(28802))}{LocalizedStrings.cfs(28815)}");
            report.AppendLine(LocalizedStrings.cfs(28893));
        }

        /// <summary>
        /// Sums every polygon across all islands, adding each signed area as returned with no
        /// absolute value, so a negative result lowers the total.
        /// </summary>
        private static double SumLayerPolygonAreas(List<List<List<IntPoint>>> islands, string label)
        {
            // A null or empty island list returns 0 without entering the try block.
            if (islands == null || islands.Count == 0)
            {
                return 0;
            }

            double totalArea = 0;

            // If anything inside throws, the exception is swallowed and the sum gathered up to
            // that point is returned.
            try
            {
                foreach (List<List<IntPoint>> island in islands)
                {
                    if (island == null)
                    {
                        continue;
                    }
                    foreach (List<IntPoint> polygon in island)
                    {
                        // A polygon with fewer than three points encloses no area and is skipped,
                        // so a two-point polygon contributes nothing.
                        if (polygon != null && polygon.Count >= 3)
                        {
                            double area = GeometryUtils.CalculateSignedPolygonArea(polygon);
                            // Multiplying by 1e-3 twice equals dividing by 1e6, the same scaling
                            // the total methods use; a signed area of 4,000,000 adds 4.0.
                            totalArea += area * 1e-3 * 1e-3;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return totalArea;
        }

        /// <summary>
        /// For each dictionary entry the flag picks either the interface or the normal island list,
        /// and each non-null island adds its net area from GeometryUtils.CalculateIslandNetArea.
        /// </summary>
        public static double CalculateTotalArea(
            Dictionary<SupportLayerData, (List<List<List<IntPoint>>> NormalAreas, List<List<List<IntPoint>>> InterfaceAreas)> supportAreas,
            bool isInterfaceArea)
        {
            // A null or empty dictionary returns 0 before any entry is read.
            if (supportAreas == null || !supportAreas.Any())
            {
                return 0;
            }

            double totalArea = 0;
            foreach (KeyValuePair<SupportLayerData,
                (List<List<List<IntPoint>>> NormalAreas, List<List<List<IntPoint>>> InterfaceAreas)> entry in supportAreas)
            {
                List<List<List<IntPoint>>> islands = isInterfaceArea ? entry.Value.InterfaceAreas : entry.Value.NormalAreas;
                if (islands == null)
                {
                    continue;
                }
                foreach (List<List<IntPoint>> island in islands)
                {
                    if (island != null)
                    {
                        totalArea += GeometryUtils.CalculateIslandNetArea(island);
                    }
                }
            }
            // Scaling happens once at the end: islands totalling 2,500,000 raw square units return
            // 2.5.
            return totalArea / 1e6;
        }

        /// <summary>
        /// Follows the same steps and scaling as CalculateTotalArea; AppendSupportReport uses this
        /// version for both of its category totals.
        /// </summary>
        public static double CalculateTotalArea2(
            Dictionary<SupportLayerData, (List<List<List<IntPoint>>> NormalAreas, List<List<List<IntPoint>>> InterfaceAreas)> supportAreas,
            bool isInterfaceArea)
        {
            if (supportAreas == null || !supportAreas.Any())
            {
                return 0;
            }

            double totalArea = 0;
            foreach (KeyValuePair<SupportLayerData,
                (List<List<List<IntPoint>>> NormalAreas, List<List<List<IntPoint>>> InterfaceAreas)> entry in supportAreas)
            {
                List<List<List<IntPoint>>> islands = isInterfaceArea
                    ? entry.Value.InterfaceAreas
                    : entry.Value.NormalAreas;
                if (islands == null)
                {
                    continue;
                }
                foreach (List<List<IntPoint>> island in islands)
                {
                    if (island != null)
                    {
                        double islandArea = GeometryUtils.CalculateIslandNetArea(island);
                        totalArea += islandArea;
                    }
                }
            }
            return totalArea / 1e6;
        }

        /// <summary>
        /// Selects one of three island lists per entry by an integer code and returns the summed
        /// net area divided by one million.
        /// </summary>
        public static double CalculateTotalArea3(Dictionary<SupportLayerData,
                (List<List<List<IntPoint>>> InterfaceAreas, List<List<List<IntPoint>>> NormalAreas, List<List<List<IntPoint>>> TrueTailAreas)> supportAreas,
            int areaType)
        {
            if (supportAreas == null || !supportAreas.Any())
            {
                return 0;
            }

            double totalArea = 0;
            foreach (KeyValuePair<SupportLayerData,
                (List<List<List<IntPoint>>> InterfaceAreas, List<List<List<IntPoint>>> NormalAreas, List<List<List<IntPoint>>> TrueTailAreas)> entry in supportAreas)
            {
                List<List<List<IntPoint>>> islands;
                switch (areaType)
                {
                    case 1:
                        islands = entry.Value.InterfaceAreas;
                        break;
                    case 2:
                        islands = entry.Value.NormalAreas;
                        break;
                    case 3:
                        islands = entry.Value.TrueTailAreas;
                        break;
                    // An unknown code skips every entry, so the method returns 0 rather than
                    // throwing.
                    default:
                        continue;
                }
                if (islands == null)
                {
                    continue;
                }
                foreach (List<List<IntPoint>> island in islands)
                {
                    if (island != null)
                    {
                        double islandArea = GeometryUtils.CalculateIslandNetArea(island);
                        totalArea += islandArea;
                    }
                }
            }
            return totalArea / 1e6;
        }
    }
}
