/*
 * Represents an extrusion path whose Z, extrusion and speed values change along its length,
 * running from a start Slope to an end Slope. Interpolate blends the two Slope records linearly
 * for a progress value clamped to the range 0 to 1. ClipEnd shortens the polyline from its end by
 * a given length, measured in 3D across X, Y and Z. The first constructor builds a bare path with
 * role InternalInfill and zero Mm3PerMm. The second takes its role, sizes, layer data and Polyline
 * from an existing path.
 */
using MSClipperLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cyrinia.LayersStruct
{
    public class ExtrusionPathSloped : ExtrusionPath
    {
        /// <summary>
        /// Holds the three values at one end of the path; Interpolate blends each field on its own.
        /// </summary>
        public class Slope
        {
            public double zRatio { get; set; }
            public double eRatio { get; set; }
            public double speedRecord { get; set; }

            public Slope(double zRatio, double eRatio, double speedRecord = 0)
            {
                this.zRatio = zRatio;
                this.eRatio = eRatio;
                this.speedRecord = speedRecord;
            }
        }

        public Slope SlopeBegin { get; set; }
        public Slope SlopeEnd { get; set; }

        public ExtrusionPathSloped(float width, float height, float startRatio = 1.0f, float endRatio = 1.0f, double startSpeed = 0, double endSpeed = 0, int layerIndex = -1, int macroLayerIndex = -1, long absoluteHeight = 0)
            : base(ExtrusionRole.InternalInfill, 0, width, height, layerIndex, macroLayerIndex, absoluteHeight)
        {
            // The begin zRatio is -1 and the end zRatio is 0, so with this constructor
            // Interpolate's zRatio rises from -1 at progress 0 to 0 at progress 1; progress 0.25
            // gives -0.75.
            SlopeBegin = new Slope(-1, startRatio, startSpeed);
            SlopeEnd = new Slope(0, endRatio, endSpeed);
            LayerIndex = layerIndex;
            MacroLayerIndex = macroLayerIndex;
            AbsoluteHeight = absoluteHeight;
        }

        /// <summary>
        /// Role, Mm3PerMm, sizes and layer data come from basePath, and the Polyline value is taken
        /// from it directly.
        /// </summary>
        public ExtrusionPathSloped(ExtrusionPath basePath, Slope slopeBegin, Slope slopeEnd)
            : base(basePath.Role, basePath.Mm3PerMm, basePath.Width, basePath.Height, basePath.LayerIndex, basePath.MacroLayerIndex, basePath.AbsoluteHeight)
        {
            this.Polyline = basePath.Polyline;
            this.SlopeBegin = slopeBegin;
            this.SlopeEnd = slopeEnd;
        }

        /// <summary>
        /// Each field is begin + (end - begin) * progress; with eRatio 1.0 at the start and 0.5 at
        /// the end, progress 0.5 gives 0.75, and progress 1.5 is clamped to 1 and gives 0.5.
        /// </summary>
        public (double zRatio, double eRatio, double speedRecord) Interpolate(double progress)
        {
            // Ensure progress is between 0 and 1
            progress = Math.Max(0, Math.Min(1, progress));

            // Compute zRatio based on progress
            double zRatio = this.SlopeBegin.zRatio + (this.SlopeEnd.zRatio - this.SlopeBegin.zRatio) * progress;

            // Compute eRatio based on progress
            double eRatio = this.SlopeBegin.eRatio + (this.SlopeEnd.eRatio - this.SlopeBegin.eRatio) * progress;

            // Compute speedRecord based on progress
            double speedRecord = this.SlopeBegin.speedRecord + (this.SlopeEnd.speedRecord - this.SlopeBegin.speedRecord) * progress;

            return (zRatio, eRatio, speedRecord);
        }

        /// <summary>
        /// amountUM is in the same units as the polyline coordinates; paths that are null or have
        /// fewer than two points are left unchanged.
        /// </summary>
        public void ClipEnd(double amountUM)
        {
            if (this.Polyline == null || this.Polyline.Count < 2) return;

            // Calculate the total length of the polyline
            double totalLength = 0;
            for (int i = 0; i < this.Polyline.Count - 1; i++)
            {
                var currentPoint = this.Polyline[i];
                var nextPoint = this.Polyline[i + 1];
                double segmentLength = Math.Sqrt(Math.Pow(nextPoint.X - currentPoint.X, 2) + Math.Pow(nextPoint.Y - currentPoint.Y, 2) + Math.Pow(nextPoint.Z - currentPoint.Z, 2));
                totalLength += segmentLength;
            }

            // Removing the whole length or more collapses the path to its first point alone.
            if (amountUM >= totalLength)
            {
                this.Polyline = new List<IntPoint> { this.Polyline.First() }; // Make it a point
                return;
            }

            // Clip the end of the polyline by the specified amount
            double targetLength = totalLength - amountUM;
            double accumulatedLength = 0;
            List<IntPoint> clippedPolyline = new List<IntPoint>();
            // The start point is always kept, because clipping only removes length from the end.
            clippedPolyline.Add(this.Polyline.First());

            for (int i = 0; i < this.Polyline.Count - 1; i++)
            {
                var currentPoint = this.Polyline[i];
                var nextPoint = this.Polyline[i + 1];
                double segmentLength = Math.Sqrt(Math.Pow(nextPoint.X - currentPoint.X, 2) + Math.Pow(nextPoint.Y - currentPoint.Y, 2) + Math.Pow(nextPoint.Z - currentPoint.Z, 2));

                // Example: two segments of 10 with amountUM 5 give targetLength 15; the first
                // segment is kept whole (10 ≤ 15), and the second goes to the else branch with
                // remainder 5 and ratio 0.5, so the clip point is its midpoint.
                if (accumulatedLength + segmentLength <= targetLength)
                {
                    clippedPolyline.Add(nextPoint);
                }
                else
                {
                    // Interpolate between the current and next points to get the exact clipping point
                    double remainder = targetLength - accumulatedLength;
                    double ratio = remainder / segmentLength;
                    // Casting to long truncates each interpolated coordinate toward zero.
                    var clipPoint = new IntPoint(
                        (long)(currentPoint.X + (nextPoint.X - currentPoint.X) * ratio),
                        (long)(currentPoint.Y + (nextPoint.Y - currentPoint.Y) * ratio),
                        (long)(currentPoint.Z + (nextPoint.Z - currentPoint.Z) * ratio)
                    );
                    clippedPolyline.Add(clipPoint);
                    // Points after the clip point are dropped.
                    break;
                }
                accumulatedLength += segmentLength;
            }

            // Polyline is replaced by the new list rather than trimmed in place.
            this.Polyline = clippedPolyline;
        }
    }
}
