using System;
using System.Collections.Generic;
using System.Linq;
using MSClipperLib;

namespace Cyrinia.EntityFiller;

/// <summary>
/// Вспомогательные функции для реализации Support - This file contains Helper routines for Support Generators. 
/// </summary>
public static partial class SupportHelper
{
    public static partial class GeometryUtils
    {
        /// <summary>
        /// Обрезка многоугольника ограничивающим прямоугольником (bbox)
        /// </summary>
        public static List<IntPoint> ClipClipperPolygonWithSubjectBBox(List<IntPoint> src, BoundingBox2D bbox)
        {
            List<IntPoint> outPolygons = new List<IntPoint>();
            ClipClipperPolygonWithSubjectBBox(src, bbox, outPolygons);
            return outPolygons;
        }
        
        public static void ClipClipperPolygonWithSubjectBBox(List<IntPoint> src, BoundingBox2D bbox, List<IntPoint> outPolygons)
        {
            ClipClipperPolygonWithSubjectBBoxTempl(src, bbox, outPolygons);
        }
        /// <summary>
        /// Проекция точки на путь - Locating Projection Points on Paths:     Defining the Task
        /// </summary>
        public static Point2D ProjectionOntoPath(List<IntPoint> path, Point2D point)
        {
            if (path == null || path.Count == 0)
                return point;

            Point2D closestPoint = new Point2D(path[0].X, path[0].Y);
            double minDistSq = DistanceSquared(point, closestPoint);

            for (int i = 0; i < path.Count; ++i)
            {
                Point2D p1 = new Point2D(path[i].X, path[i].Y);
                Point2D p2 = new Point2D(path[(i + 1) % path.Count].X, path[(i + 1) % path.Count].Y);

                // Вычисляем проекцию точки на отрезок p1-p2
                Point2D projection = ProjectPointOntoSegment(point, p1, p2);
                double dist = DistanceSquared(point, projection);

                if (dist < minDistSq)
                {
                    minDistSq = dist;
                    closestPoint = projection;
                }
            }

            return closestPoint;
        }

        /// <summary>
        /// Проецирует точку на отрезок (параметр clamping - prevents projection points from being placed outside the valid segment bounds.
        /// Resolves the issue of the projection point being on the back side of the boundary - closestPointOnBound)
        /// </summary>
        public static Point2D ProjectPointOntoSegment(Point2D point, Point2D lineStart, Point2D lineEnd)
        {
            // Вычисляем векторы
            long dx = lineEnd.X - lineStart.X;
            long dy = lineEnd.Y - lineStart.Y;

            // Если отрезок вырожден (точка), возвращаем lineStart
            if (dx == 0 && dy == 0)
                return lineStart;

            // Вычисляем параметр t, который определяет положение проекции на отрезке
            double t = ((point.X - lineStart.X) * dx + (point.Y - lineStart.Y) * dy) /
                       (double)(dx * dx + dy * dy);

            // Ограничиваем t в пределах [0.0, 1.0] (чтобы проекция оставалась на отрезке)
            t = Math.Max(0.0, Math.Min(1.0, t));

            // Вычисляем проекционную точку
            return new Point2D(lineStart.X + (long)(t * dx), lineStart.Y + (long)(t * dy));
        }

        /// <summary>
        /// Расстояние в квадрате
        /// </summary>
        public static double DistanceSquared(Point2D p1, Point2D p2)
        {
            long dx = p2.X - p1.X;
            long dy = p2.Y - p1.Y;
            return dx * dx + dy * dy;
        }

        /// <summary>
        /// Разность областей (subject минус clip)
        /// </summary>
        public static List<List<IntPoint>> DifferenceInternal(List<List<IntPoint>> subject, List<List<IntPoint>> clip)
        {
            Clipper clipper = new Clipper();
            List<List<IntPoint>> result = new List<List<IntPoint>>();

            clipper.AddPaths(subject, PolyType.ptSubject, true);
            clipper.AddPaths(clip, PolyType.ptClip, true);
            clipper.Execute(ClipType.ctDifference, result, PolyFillType.pftEvenOdd);

            return result;
        }

        /// <summary>
        /// Разность путей субъекта и отсечения - finds the difference of the subject paths and the clipping paths.
        /// </summary>
        public static List<List<IntPoint>> DoDifference(List<List<IntPoint>> subject, List<List<IntPoint>> clip)
        {
            return DifferenceInternal(subject, clip);
        }

        /// <summary>
        /// Подсчет площади с использованием формулы Гаусса - Shoelace formula
        /// </summary>
        public static long CalculateAreaMicrons(List<Point2D> polygon)
        {
            if (polygon == null || polygon.Count < 3)
                return 0;

            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            long area = 0;
            int j;
            
            try
            {
                for (int i = 0; i < polygon.Count; i++)
                {
                    j = (i + 1) % polygon.Count;
                    area += polygon[i].X * polygon[j].Y;
                    area -= polygon[j].X * polygon[i].Y;
                }

                area = Math.Abs(area) / 2;
                stopwatch.Stop();
            }
            catch (Exception)
            {
                area = 0;
            }
            return area;
        }

        /// <summary>
        /// Подсчет площади с использованием формулы Гаусса - Shoelace formula
        /// </summary>
        public static double CalculateAreaMM(List<Point2D> polygon)
        {
            if (polygon == null || polygon.Count < 3)
                return 0;

            return (double)CalculateAreaMicrons(polygon) * 1e-6;
        }

        /// <summary>
        /// Вычисляет абсолютную площадь полигона
        /// </summary>
        public static double CalculatePolygonArea(List<IntPoint> polygon)
        {
            if (polygon == null || polygon.Count < 3)
                return 0;

            return Math.Abs(Clipper.Area(polygon));
        }

        /// <summary>
        /// Ориентированная площадь многоугольника
        /// </summary>
        public static double CalculateSignedPolygonArea(List<IntPoint> polygon)
        {
            if (polygon == null || polygon.Count < 3)
                return 0;

            return Clipper.Area(polygon);
        }

        public static double CalculateSignedPolygonArea(List<Clipper2Lib.PointD> polygon)
        {
            if (polygon == null || polygon.Count < 3)
                return 0;
            
            return Clipper2Lib.Clipper.Area(new Clipper2Lib.PathD(polygon));
        }

        public static double CalculateSignedPolygonAreaUM(List<IntPoint> polygon)
        {
            if (polygon == null || polygon.Count < 3)
                return 0;
            
            return Clipper.Area(polygon);
        }

        /// <summary>
        /// Вычисляет площадь поддержки с учетом отверстий в мм²
        /// </summary>
        public static double CalculateAreaWithHoles(List<IntPoint> shape, List<List<IntPoint>> holes)
        {
            double result = CalculatePolygonArea(shape);

            if (holes != null)
            {
                foreach (var hole in holes)
                {
                    double holeArea = CalculatePolygonArea(hole);
                    result -= holeArea;
                }
            }

            return result * 1e-6;
        }

        /// <summary>
        /// Вычисляет площадь поддержки с учетом отверстий в мм²
        /// </summary>
        public static double CalculateAreaWithHoles(List<List<IntPoint>> shape, List<List<List<IntPoint>>> holes)
        {
            double result = CalculateAreaMM(shape);

            if (holes != null)
            {
                foreach (var hole in holes)
                {
                    double holeArea = CalculateAreaMM(hole);
                    result -= holeArea;
                }
            }

            return result;
        }

        /// <summary>
        /// Вычисляет площадь поддержки с учетом отверстий в мм²
        /// </summary>
        public static double CalculateAreaWithHoles(List<List<List<IntPoint>>> polygons)
        {
            if (polygons == null || polygons.Count == 0)
                return 0;

            double result = CalculateAreaMM(polygons[0]);

            for (int i = 1; i < polygons.Count; ++i)
            {
                double holeArea = CalculateAreaMM(polygons[i]);
                result -= holeArea;
            }
            return result;
        }

        /// <summary>
        /// Получает площадь поддержки в mm²
        /// </summary>
        public static double CalculateAreaWithHoles(List<IntPoint> outerContour, List<List<List<IntPoint>>> holes)
        {
            double result = CalculatePolygonArea(outerContour);

            if (holes != null)
            {
                foreach (var hole in holes)
                {
                    double holeArea = CalculateAreaMM(hole) * 1e6;
                    result -= holeArea;
                }
            }

            return result * 1e-6;
        }

        /// <summary>
        /// Расчет площади региона поддержки с учетом внешних и внутренних контуров (отверстий)
        /// 
        /// Внешний контур всегда положительный
        /// </summary>
        public static double CalculateAreaMM(List<List<IntPoint>> island)
        {
            if (island == null || !island.Any())
                return 0;

            double area = 0;
            for (int i = 0; i < island.Count; i++)
            {
                var contour = island[i];
                if (contour == null || contour.Count < 3)
                    continue;

                double contourArea = CalculatePolygonAreaMM(contour);
                // Первый контур (внешний) добавляет area, остальные - вычитают area
                area += (i == 0) ? Math.Abs(contourArea) : -Math.Abs(contourArea);
            }

            // площадь (area) должна быть положительной
            return Math.Max(0, area);
        }

        /// <summary>
        /// Расчет площади с учетом знака и преобразованием в мм²
        /// </summary>
        public static double CalculateSignedArea(List<IntPoint> polygon)
        {
            if (polygon == null || polygon.Count < 3)
                return 0;

            return Clipper.Area(polygon) * 1e-6;
        }

        public static double CalculateIslandNetArea(List<List<IntPoint>> island)
        {
            if (island == null || island.Count == 0)
                return 0;

            double area = 0;
            for (int i = 0; i < island.Count; i++)
            {
                var contour = island[i];
                if (contour == null || contour.Count < 3)
                    continue;

                double contourArea = CalculateSignedPolygonArea(contour);
                bool orientation = Clipper.Orientation(contour);

                if (i == 0)
                {
                    // Для внешнего контура добавляем площадь независимо от ориентации
                    area += orientation ? Math.Abs(contourArea) : Math.Abs(contourArea);
                }
                else
                {
                    // Для остальных контуров не зависимо от их ориентированности
                    area -= Math.Abs(contourArea);
                }

            }
            return area;
        }

        public static double CalculateIslandAreaUM(List<List<IntPoint>> island)
        {
            if (island == null || island.Count == 0 || island[0].Count < 3)
                return 0;

            double area = CalculateSignedPolygonAreaUM(island[0]); 

            for (int i = 1; i < island.Count; i++)
            {
                double contourArea = CalculateSignedPolygonAreaUM(island[i]);
                area -= Math.Abs(contourArea); // Всегда вычитаем из общей площади
            }

            return area;
        }

        /// <summary>
        /// Сумма абсолютных площадей всех контуров острова
        /// </summary>
        public static double CalculateIslandContourAreaSum(List<List<IntPoint>> island)
        {
            if (island == null || !island.Any())
                return 0;

            double area = 0;
            foreach (var contour in island)
            {
                if (contour == null || contour.Count < 3)
                    continue;

                area += Math.Abs(CalculatePolygonArea(contour));
            }

            return area;
        }

        /// <summary>
        /// Преобразует список островов (List&lt;List&lt;List&lt;IntPoint&gt;&gt;&gt;) в список полигонов (List&lt;List&lt;IntPoint&gt;&gt;), объединяя их в один список контуров
        /// </summary>
        public static List<List<IntPoint>> FlattenPolygonLists(
            List<List<List<IntPoint>>> islands,
            string typeName = "")
        {
            List<List<IntPoint>> result = new List<List<IntPoint>>();
            if (islands == null || islands.Count == 0)
                return result;

            int totalPolygons = 0;

            foreach (var island in islands)
            {
                if (island == null)
                    continue;

                if (island.Count > 0)
                {
                    result.AddRange(island);
                    totalPolygons += island.Count;
                }
            }

            return result;
        }

        public static BoundingBox2D CalculateBoundingBox(List<List<IntPoint>> island)
        {
            if (island == null || !island.Any())
                return null;

            long minX = long.MaxValue, minY = long.MaxValue;
            long maxX = long.MinValue, maxY = long.MinValue;

            foreach (var contour in island)
            {
                if (contour == null) continue;
                foreach (var point in contour)
                {
                    minX = Math.Min(minX, point.X);
                    minY = Math.Min(minY, point.Y);
                    maxX = Math.Max(maxX, point.X);
                    maxY = Math.Max(maxY, point.Y);
                }
            }

            if (minX > maxX || minY > maxY)
                return null;

            return new BoundingBox2D(Point2D.FromMicrons(minX, minY),  Point2D.FromMicrons(maxX, maxY));
        }
    }
}
