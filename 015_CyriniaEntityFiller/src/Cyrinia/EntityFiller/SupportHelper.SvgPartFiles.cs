/*
 * Writes per-layer support geometry to SVG files, either as support areas plus interface areas, or
 * as normal areas with sharp tails and cantilevers drawn in their own colors. Each export method
 * flattens the nested polygon lists and computes one bounding box over every group. It then passes
 * them to a generator that builds the whole document in a StringBuilder before a single file
 * write. The generators use a fixed page layout: drawing origin at (20, 60), a scale bar near the
 * bottom left, and a column reserved 200 units wide on the right. Export failures come back as
 * false rather than exceptions, and MergeLayerPolygons pools all layers' polygons into two flat
 * lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MSClipperLib;

namespace Cyrinia.EntityFiller
{
    public static partial class SupportHelper
    {
        /// <summary>
        /// Экспорт SVG слоя только с основными областями поддержки
        /// </summary>
        private static bool ExportLayerSupportSvg(SupportLayerData layer, (List<List<List<IntPoint>>> Areas, List<List<List<IntPoint>>> SharpTails, List<List<List<IntPoint>>> Cantilevers) polygons, string outputDirectory, string filePrefix, string fileExtension, SvgExportOptions options, int layerIndex)
        {
            // Any exception while building the path or exporting is swallowed and reported as
            // false, so callers get one result for every kind of failure.
            try
            {
                // The counter can only reach 0 or 1 here, so the return value simply says whether
                // the single file was written.
                var exportedCount = 0;
                // AbsoluteZUM is divided by 1000 and formatted into the file name, so a value of
                // 1500 appears as 1.5.
                var layerZ = layer.AbsoluteZUM / 1000f;

                // Empty sharp-tail and cantilever lists make the three-part writer draw only the
                // areas. Because that writer rejects an empty area list, a layer without areas
                // produces no file and returns false.
                var areasOnly = (polygons.Areas, new List<List<List<IntPoint>>>(), new List<List<List<IntPoint>>>());

                // The name joins prefix, layer index and formatted height with separators before
                // the extension, so layers with different index or height get distinct files in
                // the directory.
                var filePath = Path.Combine(outputDirectory, $"{filePrefix}{LocalizedStrings.GetString(19072)}{layerIndex}{LocalizedStrings.GetString(19072)}{layerZ.ToString(LocalizedStrings.GetString(19082))}{LocalizedStrings.GetString(19095)}{fileExtension}");

                if (ExportThreePartSvg(layer, areasOnly, filePath, options, layerIndex, LocalizedStrings.GetString(19107)))
                    exportedCount++;

                return exportedCount > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// SVG экспорт с областями поддержки и интерфейса
        /// </summary>
        private static bool ExportTwoPartSvg(SupportLayerData layer, (List<List<List<IntPoint>>> Areas, List<List<List<IntPoint>>> Interfaces) polygons, string filePath, SvgExportOptions options, int layerIndex, string suffix = "")
        {
            try
            {
                var supportAreas = GeometryUtils.FlattenPolygonLists(polygons.Areas, LocalizedStrings.GetString(19089));
                var interfaceAreas = GeometryUtils.FlattenPolygonLists(polygons.Interfaces, LocalizedStrings.GetString(19300));

                // The export goes ahead when either group has polygons; only when both are empty
                // is nothing written.
                if (supportAreas.Count == 0 && interfaceAreas.Count == 0)
                    return false;

                // Bounds are computed over the union of both groups, so support and interface
                // rings share one coordinate frame and line up in the drawing.
                var allPolygons = new List<List<IntPoint>>();
                allPolygons.AddRange(supportAreas);
                allPolygons.AddRange(interfaceAreas);

                var bounds = GeometryUtils.CalculateBoundingBox(allPolygons);

                // A null or invalid box ends the export with false before any file is touched.
                if (bounds == null || !bounds.IsValid)
                    return false;

                // Генерируем SVG содержимое
                var svgContent = GenerateTwoPartSvgContent(layer, supportAreas, interfaceAreas, bounds, options, layerIndex, suffix, polygons);

                // Сохранение файла
                WriteFileSafely(filePath, svgContent);

                // True is reached only after the write returned normally; a write exception lands
                // in the catch and becomes false.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// SVG экспорт с обычными областями, острыми хвостами и кантилеверными областями
        /// </summary>
        private static bool ExportThreePartSvg(SupportLayerData layer, (List<List<List<IntPoint>>> Areas, List<List<List<IntPoint>>> SharpTails, List<List<List<IntPoint>>> Cantilevers) polygons, string filePath, SvgExportOptions options, int layerIndex, string suffix = "")
        {
            try
            {
                var normalAreas = GeometryUtils.FlattenPolygonLists(polygons.Areas, LocalizedStrings.GetString(19450));
                var sharpTails = GeometryUtils.FlattenPolygonLists(polygons.SharpTails, LocalizedStrings.GetString(19420));
                var cantileverAreas = GeometryUtils.FlattenPolygonLists(polygons.Cantilevers, LocalizedStrings.GetString(19420));

                // Unlike the two-part writer, this one requires normal areas: sharp tails or
                // cantilevers alone never produce a file.
                if (normalAreas.Count == 0)
                    return false;

                // Tails and cantilevers take part in the bounds, so any of them lying outside the
                // normal areas still fit inside the drawn extent.
                var allPolygons = new List<List<IntPoint>>();
                allPolygons.AddRange(normalAreas);
                allPolygons.AddRange(sharpTails);
                allPolygons.AddRange(cantileverAreas);

                var bounds = GeometryUtils.CalculateBoundingBox(allPolygons);

                if (bounds == null || !bounds.IsValid)
                    return false;

                // Генерируем SVG содержимое
                var svgContent = GenerateThreePartSvgContent(layer, normalAreas, sharpTails, cantileverAreas, bounds, options, layerIndex, suffix, polygons);

                // Сохранение файла
                WriteFileSafely(filePath, svgContent);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Генерация SVG содержимого с областями поддержки и интерфейса
        /// </summary>
        private static string GenerateTwoPartSvgContent(SupportLayerData layer, List<List<IntPoint>> supportAreas, List<List<IntPoint>> interfaceAreas, BoundingBox2D bounds, SvgExportOptions options, int layerIndex, string suffix, (List<List<List<IntPoint>>> Areas, List<List<List<IntPoint>>> Interfaces) polygons)
        {
            // The scale multiplies the micron extents of the bounds. For example, a box 10000
            // microns wide at scale 0.02 becomes 200 units, giving a canvas width of max(200 +
            // 260, MinSvgWidth) = 460 when the minimum is smaller.
            var scale = options.GetEffectiveScaleFactor();

            // Масштабированные размеры для слоев
            var scaledWidth = bounds.WidthMicrons * scale;
            var scaledHeight = bounds.HeightMicrons * scale;

            // Определяем размеры SVG холста
            var svgWidth = Math.Max(scaledWidth + 200d + 60d, options.MinSvgWidth);
            // The minimums can only enlarge the canvas and never shrink the drawing. A scaled
            // height of 300 gives 40 + 300 + 80 + 60 = 480.
            var svgHeight = Math.Max(40d + scaledHeight + 80d + 60d, options.MinSvgHeight);

            var sb = new StringBuilder();

            // SVG заголовок
            WriteSvgHeader(sb, svgWidth, svgHeight, options);

            // The group name always carries the layer index; a non-empty suffix is appended after
            // its own separator instead of the plain ending.
            var groupName = string.IsNullOrEmpty(suffix)
                ? $"{LocalizedStrings.GetString(17487)}{layerIndex}{LocalizedStrings.GetString(17492)}"
                : $"{LocalizedStrings.GetString(17487)}{layerIndex}{LocalizedStrings.GetString(17480)}{suffix}";

            // This is written right after the header and before every drawing element.
            sb.AppendLine($"{LocalizedStrings.GetString(17443)}{20d}{LocalizedStrings.GetString(17449)}{groupName}{LocalizedStrings.GetString(17600)}");

            // The same origin is handed to the layer info and to every polygon group, so all of
            // them are positioned relative to one point.
            var offsetX = 20d;
            var offsetY = 60d;

            // Информация для пользователя
            WriteLayerInfo(sb, layer, bounds, options, scale, offsetX, offsetY);

            // Основная область поддержки
            if (supportAreas.Count > 0)
            {
                // Every group receives the same bounds and scale, which keeps rings from different
                // groups aligned with each other.
                WritePolygonGroup(sb, supportAreas, bounds, options.SupportAreaColor, options.SupportAreaOpacity, options.StrokeWidth, scale, LocalizedStrings.GetString(17608), offsetX, offsetY);
            }

            // Область интерфейса
            if (interfaceAreas.Count > 0)
            {
                WritePolygonGroup(sb, interfaceAreas, bounds, options.InterfaceAreaColor, options.InterfaceAreaOpacity, options.StrokeWidth, scale, LocalizedStrings.GetString(17626), offsetX, offsetY);
            }

            var scaleX = 20d;
            // The scale bar sits 100 units above the bottom edge. On a 480-high canvas it is at y
            // = 380, below polygons that end at 60 + 300 = 360.
            var scaleY = svgHeight - 80d - 20d;
            WriteScale(sb, options, scaleX, scaleY);

            // The section x comes from the final canvas width, so a larger MinSvgWidth pushes it
            // right. At width 460 it starts at 240, 20 units after a drawing that ends at 20 + 200
            // = 220.
            var sectionX = svgWidth - 200d - 20d;
            var sectionY = 60d;
            // The section receives the original nested tuple rather than the flattened lists used
            // for drawing.
            WriteSupportTwoPartSection(sb, polygons, options, sectionX, sectionY, layerIndex);

            // Обводка для отладки
            if (options.ShowDebugBorders)
            {
                // The debug rectangle spans the scaled bounds from the drawing origin, outlining
                // the area the polygons are placed in.
                AppendBounds(sb, offsetX, offsetY, scaledWidth, scaledHeight);
            }

            // Appended after every other element, matching the header written first.
            sb.AppendLine(LocalizedStrings.GetString(17578));
            return sb.ToString();
        }

        /// <summary>
        /// Генерация SVG содержимого с обычными полигонами, острыми хвостами и кантилеверными областями
        /// </summary>
        private static string GenerateThreePartSvgContent(SupportLayerData layer, List<List<IntPoint>> normalAreas, List<List<IntPoint>> sharpTails, List<List<IntPoint>> cantileverAreas, BoundingBox2D bounds, SvgExportOptions options, int layerIndex, string suffix, (List<List<List<IntPoint>>> Areas, List<List<List<IntPoint>>> SharpTails, List<List<List<IntPoint>>> Cantilevers) polygons)
        {
            // Масштабные коэффициенты
            var scale = options.GetEffectiveScaleFactor();

            // Масштабированные размеры для слоев
            var scaledWidth = bounds.WidthMicrons * scale;
            var scaledHeight = bounds.HeightMicrons * scale;

            // Определяем размеры SVG холста
            var svgWidth = Math.Max(scaledWidth + 200d + 60d, options.MinSvgWidth);
            var svgHeight = Math.Max(40d + scaledHeight + 80d + 60d, options.MinSvgHeight);

            var sb = new StringBuilder();

            // SVG заголовок
            WriteSvgHeader(sb, svgWidth, svgHeight, options);

            var groupName = string.IsNullOrEmpty(suffix)
                ? $"{LocalizedStrings.GetString(17587)}{layerIndex}{LocalizedStrings.GetString(17592)}"
                : $"{LocalizedStrings.GetString(17587)}{layerIndex}{LocalizedStrings.GetString(17596)}{suffix}";

            // This is written after the header and before any polygons, with the same layout as in
            // the two-part generator.
            sb.AppendLine($"{LocalizedStrings.GetString(17559)}{20d}{LocalizedStrings.GetString(17565)}{groupName}{LocalizedStrings.GetString(17716)}");

            var offsetX = 20d;
            var offsetY = 60d;

            // Информация для пользователя
            WriteLayerInfo(sb, layer, bounds, options, scale, offsetX, offsetY);

            // Обычные полигоны (основной цвет)
            if (normalAreas.Count > 0)
            {
                // Normal areas reuse the support opacity setting, while the two groups below reuse
                // the interface opacity, each with its own color.
                WritePolygonGroup(sb, normalAreas, bounds, options.NormalAreaColor, options.SupportAreaOpacity, options.StrokeWidth, scale, LocalizedStrings.GetString(17724), offsetX, offsetY);
            }

            // Острые хвосты (другой цвет)
            if (sharpTails.Count > 0)
            {
                WritePolygonGroup(sb, sharpTails, bounds, options.SharpTailsColor, options.InterfaceAreaOpacity, options.StrokeWidth, scale, LocalizedStrings.GetString(17679), offsetX, offsetY);
            }

            // Кантилеверные области (другой цвет)
            if (cantileverAreas.Count > 0)
            {
                WritePolygonGroup(sb, cantileverAreas, bounds, options.CantileverAreaColor, options.InterfaceAreaOpacity, options.StrokeWidth, scale, LocalizedStrings.GetString(17694), offsetX, offsetY);
            }

            var scaleX = 20d;
            // This uses the same bottom placement as the two-part layout: 100 units above the
            // lower canvas edge.
            var scaleY = svgHeight - 80d - 20d;
            WriteScale(sb, options, scaleX, scaleY);

            var sectionX = svgWidth - 200d - 20d;
            var sectionY = 60d;
            // The section gets the three nested lists, including empty ones, rather than the
            // flattened copies.
            WriteSupportThreePartSection(sb, polygons, options, sectionX, sectionY, layerIndex);

            // Обводка для отладки
            if (options.ShowDebugBorders)
            {
                AppendBounds(sb, offsetX, offsetY, scaledWidth, scaledHeight);
            }

            sb.AppendLine(LocalizedStrings.GetString(17901));
            // The finished document is returned as one string; the caller writes it to disk in a
            // single call.
            return sb.ToString();
        }

        /// <summary>
        /// Объединение полигонов всех слоёв с разделением на две группы
        /// </summary>
        private static (List<List<IntPoint>>, List<List<IntPoint>>) MergeLayerPolygons(Dictionary<SupportLayerData, (List<List<List<IntPoint>>>, List<List<List<IntPoint>>>)> layerPolygons)
        {
            var areas = new List<List<IntPoint>>(); // Для областей
            var interfaces = new List<List<IntPoint>>(); // Для интерфейсов
            // This counter numbers layers only for the labels passed to flattening and is not read
            // from SupportLayerData.
            var layerNumber = 0;

            // Layers are visited in dictionary enumeration order, so layerNumber reflects that
            // order rather than any height ordering.
            foreach (var value in layerPolygons.Values)
            {
                areas.AddRange(GeometryUtils.FlattenPolygonLists(value.Item1, $"{LocalizedStrings.GetString(17835)}{layerNumber}{LocalizedStrings.GetString(17929)}"));
                interfaces.AddRange(GeometryUtils.FlattenPolygonLists(value.Item2, $"{LocalizedStrings.GetString(17835)}{layerNumber}{LocalizedStrings.GetString(17977)}"));
                layerNumber++;
            }

            // No per-layer boundary is kept: all areas from all layers end up in one list and all
            // interfaces in the other. An empty dictionary yields two empty lists.
            return (areas, interfaces);
        }
    }
}
