/*
 * Writes polygon outlines as path text into a shared StringBuilder, taking Clipper IntPoint rings
 * and mapping each vertex by subtracting the bounding box minimum and multiplying by scale, with
 * an optional offset added afterward. Every renderer skips rings with fewer than three points,
 * appends opening text with the caller's class name, one line per ring, then closing text. In the
 * first RenderPolygons overload and RenderSupportPolygons, the sign of
 * GeometryUtils.CalculateSignedArea decides which class text a ring gets, and zero-area rings are
 * dropped. RenderSupportStructure feeds one layer's BorderInset0 rings through
 * RenderSupportPolygons, while RenderSupportLayerPolygons collects rings from the first few
 * layers.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MSClipperLib;

namespace Cyrinia.EntityFiller
{
public static partial class SupportHelper
{
/// <summary>
/// Sorts rings by signed area, then writes them in four passes: outer then inner rings with only
/// their path text, then outer rings again with cssClass and inner rings with the color text, both
/// of those carrying defaultOpacity.
/// </summary>
private static void RenderPolygons(
StringBuilder svg,
List<List<IntPoint>> polygons,
BoundingBox2D bbox,
string defaultColor,
double defaultOpacity,
double defaultStrokeWidth,
double scale,
string modelOutlineClass)
{
defaultColor = ControlFlowHelper.cfs(17112);
string cssClass = ControlFlowHelper.cfs(17060);
// This check comes before anything is appended, so a null or empty list leaves svg untouched.
if (polygons == null || polygons.Count == 0)
{
return;
}
svg.AppendLine($"{ControlFlowHelper.cfs(17070)}{modelOutlineClass}{ControlFlowHelper.cfs(17075)}");
var outerPolygons = new List<List<IntPoint>>();
var innerPolygons = new List<List<IntPoint>>();
foreach (var polygon in polygons)
{
if (polygon == null || polygon.Count < 3)
continue;
// Positive area goes to outerPolygons and negative to innerPolygons; a ring whose area is exactly
// 0, such as one with all points collinear, lands in neither list and is never written.
double area = GeometryUtils.CalculateSignedArea(polygon);
if (area > 0)
{
outerPolygons.Add(polygon);
}
else if (area < 0)
{
innerPolygons.Add(polygon);
}
}
svg.AppendLine(ControlFlowHelper.cfs(17072));
svg.AppendLine($"{ControlFlowHelper.cfs(17081)}{modelOutlineClass}{ControlFlowHelper.cfs(17034)}");
foreach (var outer in outerPolygons)
{
var pathBuilder = new StringBuilder();
pathBuilder.Append(ControlFlowHelper.cfs(17252));
for (int i = 0; i < outer.Count; i++)
{
var p = outer[i];
// Shifts into bounding-box-relative space before scaling: X=1500 with bbox.Min.X=1000 and
// scale=0.1 gives 50.
double x = (p.X - bbox.Min.X) * scale;
double y = (p.Y - bbox.Min.Y) * scale;
// Every vertex, the first included, is written as x, separator text, y, trailing text; unlike the
// offset overloads, nothing extra separates the first point from the rest.
pathBuilder.Append(x.ToString(ControlFlowHelper.cfs(17249)));
pathBuilder.Append(ControlFlowHelper.cfs(17262));
pathBuilder.Append(y.ToString(ControlFlowHelper.cfs(17249)));
pathBuilder.Append(ControlFlowHelper.cfs(17260));
}
// Closing text is appended once after the last vertex; the first point is not repeated to close
// the ring.
pathBuilder.Append(ControlFlowHelper.cfs(17258));
svg.AppendLine($"{ControlFlowHelper.cfs(17256)}{pathBuilder}{ControlFlowHelper.cfs(17278)}");
}
foreach (var inner in innerPolygons)
{
var pathBuilder = new StringBuilder();
pathBuilder.Append(ControlFlowHelper.cfs(17252));
for (int i = 0; i < inner.Count; i++)
{
var p = inner[i];
double x = (p.X - bbox.Min.X) * scale;
double y = (p.Y - bbox.Min.Y) * scale;
pathBuilder.Append(x.ToString(ControlFlowHelper.cfs(17249)));
pathBuilder.Append(ControlFlowHelper.cfs(17262));
pathBuilder.Append(y.ToString(ControlFlowHelper.cfs(17249)));
pathBuilder.Append(ControlFlowHelper.cfs(17260));
}
pathBuilder.Append(ControlFlowHelper.cfs(17258));
svg.AppendLine($"{ControlFlowHelper.cfs(17256)}{pathBuilder}{ControlFlowHelper.cfs(17278)}");
}
svg.AppendLine(ControlFlowHelper.cfs(17221));
svg.AppendLine(ControlFlowHelper.cfs(17225));
// Second pass over the same outer rings, this time with cssClass and defaultOpacity formatted by
// the cfs format text.
foreach (var polygon in outerPolygons)
{
var pathBuilder = new StringBuilder();
pathBuilder.Append(ControlFlowHelper.cfs(17252));
for (int i = 0; i < polygon.Count; i++)
{
var point = polygon[i];
double x = (point.X - bbox.Min.X) * scale;
double y = (point.Y - bbox.Min.Y) * scale;
pathBuilder.Append(x.ToString(ControlFlowHelper.cfs(17249)));
pathBuilder.Append(ControlFlowHelper.cfs(17262));
pathBuilder.Append(y.ToString(ControlFlowHelper.cfs(17249)));
pathBuilder.Append(ControlFlowHelper.cfs(17260));
}
pathBuilder.Append(ControlFlowHelper.cfs(17258));
svg.AppendLine($"{ControlFlowHelper.cfs(17256)}{pathBuilder}{ControlFlowHelper.cfs(17233)}{cssClass}{ControlFlowHelper.cfs(17240)}{defaultOpacity.ToString(ControlFlowHelper.cfs(17207)) + ControlFlowHelper.cfs(17204)}");
}
// Inner rings get the color text in the slot where outer rings get cssClass, so in this pass the
// two kinds differ only in that class value.
foreach (var polygon in innerPolygons)
{
var pathBuilder = new StringBuilder();
pathBuilder.Append(ControlFlowHelper.cfs(17252));
for (int i = 0; i < polygon.Count; i++)
{
var point = polygon[i];
double x = (point.X - bbox.Min.X) * scale;
double y = (point.Y - bbox.Min.Y) * scale;
pathBuilder.Append(x.ToString(ControlFlowHelper.cfs(17249)));
pathBuilder.Append(ControlFlowHelper.cfs(17262));
pathBuilder.Append(y.ToString(ControlFlowHelper.cfs(17249)));
pathBuilder.Append(ControlFlowHelper.cfs(17260));
}
pathBuilder.Append(ControlFlowHelper.cfs(17258));
svg.AppendLine($"{ControlFlowHelper.cfs(17256)}{pathBuilder}{ControlFlowHelper.cfs(17233)}{defaultColor}{ControlFlowHelper.cfs(17240)}{defaultOpacity.ToString(ControlFlowHelper.cfs(17207)) + ControlFlowHelper.cfs(17204)}");
}
svg.AppendLine(ControlFlowHelper.cfs(17153));
}
/// <summary>
/// Offset overload: writes every ring of three or more points in list order without sorting by
/// area, adds shadowOffsetX and shadowOffsetY after scaling, and attaches colorClass, opacity and
/// strokeWidth to each path.
/// </summary>
private static void RenderPolygons(
StringBuilder svg,
List<List<IntPoint>> polygons,
BoundingBox2D bbox,
string colorClass,
double opacity,
double strokeWidth,
double scale,
string shadowClass,
double shadowOffsetX,
double shadowOffsetY)
{
if (polygons == null || polygons.Count == 0)
{
return;
}
svg.AppendLine($"{ControlFlowHelper.cfs(17367)}{shadowClass}{ControlFlowHelper.cfs(17372)}");
foreach (var polygon in polygons)
{
if (polygon != null && polygon.Count >= 3)
{
var pathBuilder = new StringBuilder();
pathBuilder.Append(ControlFlowHelper.cfs(17369));
for (int i = 0; i < polygon.Count; i++)
{
var p = polygon[i];
// The offset is added after scaling, so it is in output units: with scale 0.1 and shadowOffsetX 2,
// X=1500 over Min.X=1000 lands at 52.
double x = (p.X - bbox.Min.X) * scale + shadowOffsetX;
double y = (p.Y - bbox.Min.Y) * scale + shadowOffsetY;
// Points after the first get an extra prefix text ahead of their coordinates, so the first vertex
// is written differently from all later ones.
switch (i)
{
case 0:
pathBuilder.Append(x.ToString(ControlFlowHelper.cfs(17318)));
pathBuilder.Append(ControlFlowHelper.cfs(17315));
pathBuilder.Append(y.ToString(ControlFlowHelper.cfs(17318)));
pathBuilder.Append(ControlFlowHelper.cfs(17313));
break;
default:
pathBuilder.Append(ControlFlowHelper.cfs(17327));
pathBuilder.Append(x.ToString(ControlFlowHelper.cfs(17318)));
pathBuilder.Append(ControlFlowHelper.cfs(17315));
pathBuilder.Append(y.ToString(ControlFlowHelper.cfs(17318)));
pathBuilder.Append(ControlFlowHelper.cfs(17313));
break;
}
}
pathBuilder.Append(ControlFlowHelper.cfs(17324));
// The last opacity value is opacity*1.2 capped at 1.0: 0.5 gives 0.6, while 0.9 gives 1.0 instead
// of 1.08.
svg.AppendLine($"{ControlFlowHelper.cfs(17285)}{pathBuilder}{ControlFlowHelper.cfs(17310)}{ControlFlowHelper.cfs(17304)}{colorClass}{ControlFlowHelper.cfs(31852)}{opacity.ToString(ControlFlowHelper.cfs(31867))}{ControlFlowHelper.cfs(17310)}{ControlFlowHelper.cfs(31817)}{colorClass}{ControlFlowHelper.cfs(31833)}{strokeWidth.ToString(ControlFlowHelper.cfs(17318))}{ControlFlowHelper.cfs(17310)}{ControlFlowHelper.cfs(31784)}{Math.Min(opacity * 1.2, 1.0).ToString(ControlFlowHelper.cfs(31867))}{ControlFlowHelper.cfs(31746)}");
}
}
svg.AppendLine(ControlFlowHelper.cfs(31762));
}
/// <summary>
/// Works like the offset overload but chooses the class by orientation: positive-area rings use
/// outerClass, negative-area rings use colorClass, and zero-area rings produce no output.
/// </summary>
private static void RenderSupportPolygons(
StringBuilder svg,
List<List<IntPoint>> polygons,
BoundingBox2D bbox,
string colorClass,
double opacity,
double strokeWidth,
double scale,
string groupClass,
double offsetX,
double offsetY)
{
colorClass = ControlFlowHelper.cfs(32054);
string outerClass = ControlFlowHelper.cfs(32003);
if (polygons == null || polygons.Count == 0)
{
return;
}
svg.AppendLine($"{ControlFlowHelper.cfs(32013)}{groupClass}{ControlFlowHelper.cfs(32018)}");
foreach (var polygon in polygons)
{
if (polygon != null && polygon.Count >= 3)
{
// Area is computed once per ring before its path is built; a ring with area exactly 0 matches
// neither branch below, so its built path text is discarded.
double signedArea = GeometryUtils.CalculateSignedArea(polygon);
var pathBuilder = new StringBuilder();
pathBuilder.Append(ControlFlowHelper.cfs(32031));
for (int i = 0; i < polygon.Count; i++)
{
var p = polygon[i];
double x = (p.X - bbox.Min.X) * scale + offsetX;
double y = (p.Y - bbox.Min.Y) * scale + offsetY;
switch (i)
{
case 0:
pathBuilder.Append(x.ToString(ControlFlowHelper.cfs(32028)));
pathBuilder.Append(ControlFlowHelper.cfs(32025));
pathBuilder.Append(y.ToString(ControlFlowHelper.cfs(32028)));
pathBuilder.Append(ControlFlowHelper.cfs(32231));
break;
default:
pathBuilder.Append(ControlFlowHelper.cfs(32229));
pathBuilder.Append(x.ToString(ControlFlowHelper.cfs(32028)));
pathBuilder.Append(ControlFlowHelper.cfs(32025));
pathBuilder.Append(y.ToString(ControlFlowHelper.cfs(32028)));
pathBuilder.Append(ControlFlowHelper.cfs(32231));
break;
}
}
pathBuilder.Append(ControlFlowHelper.cfs(32226));
if (signedArea > 0)
{
svg.AppendLine($"{ControlFlowHelper.cfs(32224)}{pathBuilder}{ControlFlowHelper.cfs(32246)}{ControlFlowHelper.cfs(32243)}{outerClass}{ControlFlowHelper.cfs(32252)}{opacity.ToString(ControlFlowHelper.cfs(32203))}{ControlFlowHelper.cfs(32246)}{ControlFlowHelper.cfs(32200)}{outerClass}{ControlFlowHelper.cfs(32223)}{strokeWidth.ToString(ControlFlowHelper.cfs(32028))}{ControlFlowHelper.cfs(32246)}{ControlFlowHelper.cfs(32174)}{Math.Min(opacity * 1.2, 1.0).ToString(ControlFlowHelper.cfs(32203))}{ControlFlowHelper.cfs(32189)}");
}
else if (signedArea < 0)
{
svg.AppendLine($"{ControlFlowHelper.cfs(32224)}{pathBuilder}{ControlFlowHelper.cfs(32246)}{ControlFlowHelper.cfs(32243)}{colorClass}{ControlFlowHelper.cfs(32252)}{opacity.ToString(ControlFlowHelper.cfs(32203))}{ControlFlowHelper.cfs(32246)}{ControlFlowHelper.cfs(32200)}{colorClass}{ControlFlowHelper.cfs(32223)}{strokeWidth.ToString(ControlFlowHelper.cfs(32028))}{ControlFlowHelper.cfs(32246)}{ControlFlowHelper.cfs(32174)}{Math.Min(opacity * 1.2, 1.0).ToString(ControlFlowHelper.cfs(32203))}{ControlFlowHelper.cfs(32189)}");
}
}
}
svg.AppendLine(ControlFlowHelper.cfs(32131));
}
private static void RenderSupportStructure(StringBuilder svg, SupportLayerData supportData, BoundingBox2D bbox, SvgExportOptions options, double scale, double baseX, double baseY)
{
// The null-conditional returns early when supportData is null, when BorderInset0 is null, or when
// it is empty.
if (supportData?.BorderInset0 == null || supportData.BorderInset0.Count == 0)
{
return;
}
try
{
var borderPolygons = GeometryUtils.FlattenPolygonLists(supportData.BorderInset0, ControlFlowHelper.cfs(32256));
if (borderPolygons.Count > 0)
{
// options.ModelOutlineColor fills the colorClass slot and options.StrokeWidth the stroke width;
// the fixed 0.3 opacity makes the capped second opacity 0.36. baseX and baseY become the
// post-scaling offsets.
RenderSupportPolygons(svg, borderPolygons, bbox, options.ModelOutlineColor, 0.3, options.StrokeWidth, scale, ControlFlowHelper.cfs(32283), baseX, baseY);
}
}
catch (Exception)
{
}
}
/// <summary>
/// Gathers flattened BorderInset0 rings from at most the first five layers into allPolygons,
/// skipping any layer whose BorderInset0 is null.
/// </summary>
private static void RenderSupportLayerPolygons(StringBuilder svg, List<SupportLayerData> layerData, BoundingBox2D bbox, SvgExportOptions options)
{
var allPolygons = new List<List<IntPoint>>();
// With 3 layers all 3 are read; with 8 only indexes 0 to 4. An empty list gives zero iterations,
// and layerData must not be null because its Count is read directly.
int layersToProcess = Math.Min(5, layerData.Count);
for (int layerIndex = 0; layerIndex < layersToProcess; layerIndex++)
{
var borderInset0 = layerData[layerIndex].BorderInset0;
if (borderInset0 != null)
{
// The second argument is built per layer from layerIndex between two cfs texts, so each layer's
// call receives a distinct value.
var flattenedPolygons = GeometryUtils.FlattenPolygonLists(borderInset0, $"{ControlFlowHelper.cfs(32302)}{layerIndex}{ControlFlowHelper.cfs(32308)}");
allPolygons.AddRange(flattenedPolygons);
}
}
}
}
}
