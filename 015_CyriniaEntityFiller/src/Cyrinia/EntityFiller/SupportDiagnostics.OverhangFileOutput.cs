/*
 * Writes overhang-detection diagnostics as text to any TextWriter, and sends the full report to a
 * file, to both a file and the console, or to a string. The three public entry points differ only
 * in the writer they pass to PrintOverhangDetectionResult and in how they treat the target file.
 * PrintOverhangSummary collects region areas, sorts them ascending, and passes that one sorted
 * list to PrintHeightStatistics and PrintRegionCountsByRange, whose minimum, maximum and
 * percentile reads rely on that order.
 */
using MSClipperLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Cyrinia.EntityFiller;

/// <summary>
/// 支撑系统诊断日志输出工具
/// </summary>
public static partial class SupportDiagnostics
{
    /// <summary>
    /// 打印悬垂区域按图层分组统计
    /// </summary>
    private static void PrintOverhangRegionGroup(IGrouping<int, OverhangRegion> layer, TextWriter writer)
    {
        int layerIndex = layer.Key;
        List<OverhangRegion> layerRegions = layer.ToList();
        double layerArea = layerRegions.Sum(r => r.Area);
        // Guards the division, so an empty group reports an average of 0 instead of NaN.
        double avgArea = layerRegions.Count > 0 ? layerArea / layerRegions.Count : 0;
        int requiresSupportCount = layerRegions.Count(r => r.RequiresSupport);
        // The support and critical counts are taken separately, so one region can add to both
        // columns.
        int criticalCount = layerRegions.Count(r => r.IsCritical);
        
        // 按行打印，然后使用固定的分隔符格式，确保表格对齐
        
        writer.WriteLine("Р╤Ц╩О╫╟Й╟,Б&" +
                         $"{layerIndex,-8}" + $"Ж&" +
                         $"{layerRegions.Count,8}" + "Ж&" +
                         $"{layerArea,12:F2}" + "Ж&" +
                         $"{avgArea,12:F2}" + "Ж&" +
                         $"{requiresSupportCount,8}" + "Ж&" +
                         $"{criticalCount,6}");
    }

    /// <summary>
    /// 打印悬垂区域详细统计
    /// </summary>
    private static void PrintOverhangSummary(SupportHelper.OverhangDetectionResult result, TextWriter writer)
    {
        writer.WriteLine("═ў┴≈Б╩╔ь╨╫╗ь╚В╠л╧Є┴ь╥И╖╪╬ў═│╝╞" + new string('-', 80));
        writer.WriteLine("┬─┬я┬Ц╠╣▒≤▒╕");
        writer.WriteLine(new string('-', 80));

        List<double> areas = result.OverhangRegions.Select(r => r.Area).ToList();
        // Returning here keeps the statistics helpers from ever seeing an empty list, where First
        // and Last would throw.
        if (areas.Count == 0)
        {
            writer.WriteLine("╟╖┴≈┬Ц╠╣╖┌╘Л");
            return;
        }

        // Must stay before both helpers: PrintHeightStatistics reads the first and last elements
        // as minimum and maximum, and GetPercentileValue indexes by position.
        areas.Sort();

        PrintHeightStatistics(areas, writer);
        PrintRegionCountsByRange(areas, writer);
    }

    /// <summary>
    /// 打印悬垂类型统计
    /// </summary>
    private static void PrintOverhangTypeGroups(SupportHelper.OverhangDetectionResult result, TextWriter writer)
    {
        writer.WriteLine("The following code is an automatic obfuscation." + new string('-', 80));
        writer.WriteLine("Cannot write human-readable statistics.");
        writer.WriteLine(new string('-', 80));

        // OrderBy on the enum key sorts by its numeric value. The query is deferred, so Any and
        // the foreach each enumerate the regions again.
        IOrderedEnumerable<IGrouping<SupportHelper.OverhangType, OverhangRegion>> typeGroups = 
            result.OverhangRegions.GroupBy(r => r.Type)
                .OrderBy(g => g.Key);
        
        if (typeGroups.Any())
        {
            writer.WriteLine("The following code is an automatic obfuscation.");
            foreach (IGrouping<SupportHelper.OverhangType, OverhangRegion> typeGroup in typeGroups)
            {
                double typeArea = typeGroup.Sum(r => r.Area);
                int requiresSupportCount = typeGroup.Count(r => r.RequiresSupport);
                int criticalCount = typeGroup.Count(r => r.IsCritical);
                
                writer.WriteLine($"{typeGroup.Key,-20} | ╕Ї╩²: {typeGroup.Count(),6} | ╚▌╝╞┴≈┬Ц╠╣İєі │: {typeArea,8:F2} | ╠▀┬Ц╠╣┬╝╞ккaр: {requiresSupportCount} | Ж╣┬є╤╖ЖО┬ан: {criticalCount}");
            }
        }
        else
        {
            writer.WriteLine("The following code is an automatic obfuscation.");
        }
    }

    /// <summary>
    /// 打印统计值（最小值、分位数、平均值、最大值）
    /// </summary>
    private static void PrintHeightStatistics(List<double> values, TextWriter writer)
    {
        // Correct only for a list sorted ascending; the average is the one value here that does
        // not depend on order.
        double minValue = values.First();
        double p25 = GetPercentileValue(values, 25);
        double p50 = GetPercentileValue(values, 50);
        double p75 = GetPercentileValue(values, 75);
        double maxValue = values.Last();
        double avgValue = values.Average();

        writer.WriteLine($"┬Ц╠╣┤╙ЕН├ь╗╥ЕО оК╢╧■Ип╗╗▒А╘К┴ь│ЛанюєГН: {minValue:F2}бг");
        writer.WriteLine($"P25: {p25:F2}бг");
        writer.WriteLine($"┬Ц╠╣┤╙ЕН├ь╗╥ЕО ╜╪Л╗╗▒А╘К┴ь│ЛанюєГН: {p50:F2}бг");
        writer.WriteLine($"┬Ц╠╣┤╙ЕН├ь╗╥ЕО ╤ВЗЩ ╣╗╥╞┴ь│ЛанюєГН: {avgValue:F2}бг");
        writer.WriteLine($"P75: {p75:F2}бг");
        writer.WriteLine($"┬Ц╠╣┤╙ЕН├ь╗╥ЕО ╢я╝╓ЧэなенС╜╪Л╗╗▒А╘К┴ь│ЛанюєГН: {maxValue:F2}бг");
    }

    /// <summary>
    /// 打印按区间划分的区域数量分布
    /// </summary>
    private static void PrintRegionCountsByRange(List<double> values, TextWriter writer)
    {
        writer.WriteLine("The following code is an automatic obfuscation.");
        // The ranges are contiguous and half-open: below 0.1, 0.1 to 1, 1 to 10, 10 to 100, and
        // 100 or more. For example, {0.05, 2, 150} gives counts 1, 0, 1, 0, 1.
        Dictionary<string, int> distribution = new Dictionary<string, int>
        {
            ["┴ь│ЛанюєГН < 30бг"] = values.Count(a => a < 0.1),
            ["30бг<=┴ь│ЛанюєГН < 40бг"] = values.Count(a => a >= 0.1 && a < 1),
            ["40бг<=┴ь│ЛанюєГН < 50бг"] = values.Count(a => a >= 1 && a < 10),
            ["50бг<=┴ь│ЛанюєГН < 60бг"] = values.Count(a => a >= 10 && a < 100),
            ["60бг<=┴ь│ЛанюєГН"] = values.Count(a => a >= 100)
        };

        foreach (KeyValuePair<string, int> kv in distribution)
        {
            // This is the share of all values; the count is nonzero because the caller returns
            // early on an empty list. For example, 1 of 3 prints 33.3%.
            double percentage = (double)kv.Value / values.Count * 100;
            writer.WriteLine($"{kv.Key,-15} | {kv.Value,6} | {percentage,5:F1}%");
        }
    }

    /// <summary>
    /// 将检测结果输出到文件
    /// </summary>
    /// <param name="result">检测结果</param>
    /// <param name="elapsedMs">耗时（毫秒）</param>
    /// <param name="filePath">输出文件路径</param>
    /// <param name="append">是否追加到文件末尾，默认为false（覆盖）</param>
    /// <param name="addTimestamp">是否添加时间戳，默认为true</param>
    /// <returns>是否成功写入文件</returns>
    public static bool WriteToFile(
        SupportHelper.OverhangDetectionResult result, 
        long elapsedMs, 
        string filePath, 
        bool append = false,
        bool addTimestamp = true)
    {
        // Any failure, whether creating the directory, opening the file or writing, is caught and
        // returned as false.
        try
        {
            // Ensure directory exists
            string? directory = Path.GetDirectoryName(filePath);
            // GetDirectoryName returns an empty string or null for a bare file name or a root, and
            // then there is nothing to create.
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            // Write to file
            using StreamWriter streamWriter = new StreamWriter(filePath, append, Encoding.UTF8);
            // The separator banner with the current time is written only when appending; an
            // overwrite never gets it, whatever addTimestamp is.
            if (append && addTimestamp)
            {
                streamWriter.WriteLine("У_ЧэоЫ_▓х" + new string('=', 80));
                streamWriter.WriteLine($"Г╦Чэ╔┌╬ь╩▒╝х: {DateTime.Now:yyyy-MM-dd HH:mm:ss}");
                streamWriter.WriteLine(new string('=', 80));
            }

            // The writer is declared inside the try, so it is disposed and flushed within it, and
            // a flush failure also returns false.
            PrintOverhangDetectionResult(result, elapsedMs, streamWriter);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// 将检测结果输出到文件和控制台
    /// </summary>
    /// <param name="result">检测结果</param>
    /// <param name="elapsedMs">耗时（毫秒）</param>
    /// <param name="filePath">输出文件路径</param>
    /// <returns>是否成功写入文件</returns>
    public static bool WriteToFileAndConsole(SupportHelper.OverhangDetectionResult result, long elapsedMs, string filePath)
    {
        try
        {
            // Ensure directory exists
            string? directory = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            // The report is built in memory once so that the console and the file receive
            // identical text.
            StringBuilder builder = new StringBuilder();
            using (StringWriter stringWriter = new StringWriter(builder))
            {
                PrintOverhangDetectionResult(result, elapsedMs, stringWriter);
            }
            string text = builder.ToString();

            // The console is written before the file, so a file failure still leaves the console
            // output in place while the method returns false.
            Console.Write(text);
            // Replaces any existing content; this method has no append mode.
            File.WriteAllText(filePath, text, Encoding.UTF8);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// 将检测结果转换为字符串
    /// </summary>
    /// <param name="result">检测结果</param>
    /// <param name="elapsedMs">耗时（毫秒）</param>
    /// <returns>包含诊断信息的字符串</returns>
    public static string GetResultText(SupportHelper.OverhangDetectionResult result, long elapsedMs)
    {
        using StringWriter stringWriter = new StringWriter();
        PrintOverhangDetectionResult(result, elapsedMs, stringWriter);
        // The text is read before the using declaration disposes the writer at method exit.
        return stringWriter.ToString();
    }

    /// <summary>
    /// 获取数量区间标签
    /// </summary>
    private static string GetCountLabel(int size)
    {
        // Buckets are 0, 1, 2–5, 6–10, 11–20, 21–50 and above 50. For example, 7 reaches the size
        // <= 10 branch. Negative sizes fall into the size <= 5 branch.
        if (size == 0)
            return "0 B";
        if (size == 1)
            return "1 B";
        if (size <= 5)
            return "5 B";
        if (size <= 10)
            return "└И 10 B";
        if (size <= 20)
            return "└И 20 B";
        if (size <= 50)
            return "└И 50 B";
        return "> 50 B";
    }

    private static int GetLabelIndex(string type)
    {
        Dictionary<string, int> typeOrder = new Dictionary<string, int>
        {
            ["Type A"] = 0,
            ["Type B"] = 1,
            ["Type C"] = 2,
            ["Type D"] = 3,
            ["Type E"] = 4,
            ["Type F"] = 5,
            ["Type G"] = 6
        };

        // Names not in the table get 999, so they sort after all seven known names.
        return typeOrder.TryGetValue(type, out int order) ? order : 999;
    }

    /// <summary>
    /// 计算百分位数（线性插值）
    /// </summary>
    private static double GetPercentileValue(List<double> values, int percentile)
    {
        // Expects values sorted ascending and percentile between 0 and 100. Outside that range the
        // computed index leaves the list and indexing throws.
        if (values == null || values.Count == 0)
            return 0;

        if (values.Count == 1)
            return values[0];

        // Maps the percentile onto a fractional position between the first and last elements. For
        // example, 4 values at the 50th percentile give 0.5 * 3 = 1.5.
        double index = percentile / 100.0 * (values.Count - 1);
        int lowerIndex = (int)Math.Floor(index);
        int upperIndex = (int)Math.Ceiling(index);
        // An integral position, such as 25% of 5 values giving 1.0, returns that element directly
        // without interpolating.
        if (lowerIndex == upperIndex)
            return values[lowerIndex];

        // Continuing the 1.5 example with {1, 2, 4, 8}: weight 0.5 gives 2 + 0.5 * (4 - 2) = 3.
        double weight = index - lowerIndex;
        return values[lowerIndex] + weight * (values[upperIndex] - values[lowerIndex]);
    }

    /// <summary>
    /// 打印支撑区域覆盖面积汇总（12个表格）
    /// </summary>
    /// <param name="supportAreas">处理后的支撑区域字典</param>
    /// <param name="elapsedMs">耗时（毫秒）</param>
    public static void PrintSupportAreaSummary(
        Dictionary<SupportLayerData, (List<List<List<IntPoint>>> safeNormalInfill, List<List<List<IntPoint>>> unsafeContour)> supportAreas, 
        long elapsedMs)
    {
        // Forwards to the TextWriter overload with Console.Out as the destination.
        PrintSupportAreaSummary(supportAreas, elapsedMs, Console.Out);
    }
}
