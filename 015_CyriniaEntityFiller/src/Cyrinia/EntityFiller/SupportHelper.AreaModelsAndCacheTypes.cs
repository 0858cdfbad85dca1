using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using MSClipperLib;
using Segment = Cyrinia.Aura.Engine.Util.GeometryBasics.Segment;

namespace Cyrinia.EntityFiller;

public static partial class SupportHelper
{
    public partial class TreeSupportConfig : ICloneable
    {
        public partial class ValidationResult
        {
            private List<string> errorMessageList = new();
            private List<string> pendingWarnings = new();

            public string GetSummary()
            {
                if (IsValid && !HasWarnings)
                {
                    return "Configuration is valid.";
                }

                return IsValid && HasWarnings
                    ? $"Network configuration is valid, but has {WarningMessages.Count} warning(s)."
                    : $"Configuration has {ErrorMessages.Count} error(s).";
            }

            public override string ToString()
            {
                return GetSummary();
            }
        }
    }

    public static class OverhangTypeHelper
    {
        public static bool HasType(OverhangType overhangType, OverhangType targetType) => (overhangType & targetType) != 0;
        public static OverhangType AddType(OverhangType overhangType, OverhangType typeToAdd) => overhangType | typeToAdd; // OR
        public static OverhangType RemoveType(OverhangType overhangType, OverhangType typeToRemove) => overhangType & ~typeToRemove; // AND NOT

        // Check if this is a sharp type
        public static bool IsSharpType(OverhangType overhangType)
        {
            return HasType(overhangType, OverhangType.SharpTail) || HasType(overhangType, OverhangType.SharpTailLowest);
        }

        // Check if this needs special support
        public static bool RequiresSpecialSupport(OverhangType overhangType)
        {
            return HasType(overhangType, OverhangType.Cantilever)
                || HasType(overhangType, OverhangType.BigFlat)
                || HasType(overhangType, OverhangType.ThinPlate)
                || IsSharpType(overhangType);
        }

        // Get descriptive text for this overhang type
        public static string GetDescription(OverhangType overhangType)
        {
            List<string> descriptors = [];
            if (HasType(overhangType, OverhangType.Normal))
            {
                descriptors.Add("Normal surface");
            }

            if (HasType(overhangType, OverhangType.Cantilever))
            {
                descriptors.Add("Cantilever (exposed edge)");
            }

            if (HasType(overhangType, OverhangType.SharpTail))
            {
                descriptors.Add("Sharp tail");
            }

            if (HasType(overhangType, OverhangType.SharpTailLowest))
            {
                descriptors.Add("Lowest part of sharp tail");
            }

            if (HasType(overhangType, OverhangType.Small))
            {
                descriptors.Add("Small contact area");
            }

            if (HasType(overhangType, OverhangType.BigFlat))
            {
                descriptors.Add("Big flat surface");
            }

            if (HasType(overhangType, OverhangType.ThinPlate))
            {
                descriptors.Add("Thin plate (easily breakable)");
            }

            return descriptors.Count <= 0
          ? "Unclassified overhang type"
          : string.Join(", ", descriptors);
        }
    }

    /// <summary>
    /// Support areas of a micro layer
    /// </summary>
    public partial class SupportMicroLayerAreas
    {
        /// <summary>
        /// Areas that contact with next top micro layer
        /// </summary>
        public List<List<List<IntPoint>>>? TopContactArea { get; set; }

        /// <summary>
        /// Areas that contact with next bottom micro layer
        /// </summary>
        public List<List<List<IntPoint>>>? BottomContactArea { get; set; }

        /// <summary>
        /// Susport areas that can supported by next bottom micro layer
        /// </summary>
        public List<List<IntPoint>>? SelfSupportedArea { get; set; }

        /// <summary>
        /// Whole support area of this micro layer
        /// </summary>
        public List<List<List<IntPoint>>>? WholeSupportArea { get; set; }

        /// <summary>
        /// Area needed for avoiding the print on the next macro layer
        /// </summary>
        public List<List<IntPoint>>? XyDistanceArea { get; set; }

        /// <summary>
        /// For recording part area above the layer
        /// </summary>
        public List<List<List<IntPoint>>>? AbovePartArea { get; set; }
    }

    /// <summary>
    /// Support areas of a macro layer
    /// </summary>
    public partial class SupportMacroLayerAreas
    {
        /// <summary>
        /// Areas that contact with top macro layer's top-most micro layer
        /// </summary>
        public List<List<List<IntPoint>>>? TopContactArea { get; set; }

        /// <summary>
        /// Areas that contact with top macro layer's most-top micro layer (devirated)
        /// </summary>
        public List<List<List<IntPoint>>>? MostTopContactArea { get; set; }

        /// <summary>
        /// Areas that contact with current macro layer's bottom-most micro layer
        /// </summary>
        public List<List<List<IntPoint>>>? BottomContactArea { get; set; }

        /// <summary>
        /// Areas that contact with current macro layer's most-bottom micro layer (used when there's space between material and model)
        /// </summary>
        public List<List<List<IntPoint>>>? MostBottomContactArea { get; set; }
    }

    /// <summary>
    /// Represents an island with its contour and content
    /// </summary>
    public class SupportIslandContent
    {
        /// <summary>
        /// The perimeters of this island
        /// </summary>
        public List<List<Segment>>? Perimeters { get; set; }

        /// <summary>
        /// The infill paths of this island
        /// </summary>
        public List<List<Segment>>? Infills { get; set; }

        /// <summary>
        /// The contour of this island
        /// </summary>
        public List<List<IntPoint>>? Contour { get; set; }

        /// <summary>
        /// Create a new island content
        /// </summary>
        public SupportIslandContent()
        {
            Perimeters = new();
            Infills = new();
            Contour = new();
        }
    }

    private class OverhangLayer
    {
        public List<OverhangRegion> PrimaryRegions { get; set; } = new();
        public List<OverhangRegion> SecondaryRegions { get; set; } = new();
        public List<OverhangRegion> TertiaryRegions { get; set; } = new();
        public List<OverhangRegion> QuaternaryRegions { get; set; } = new();
        public bool IsFlagged { get; set; }
        public bool IsMarked { get; set; }
        public double Threshold { get; set; }
    }

    private partial class LayerCollisionMap
    {
        public Dictionary<int, List<List<List<IntPoint>>>> RegionsByIndex { get; set; } = new();
        public long Version { get; set; }

        public LayerCollisionMap(List<List<IntPoint>> polygons, int level)
        {
            RecordPolygons(polygons, level);
        }
    }

    private struct CollisionCacheKey : IEquatable<CollisionCacheKey>
    {
        public long Key { get; }
        public int Level { get; }

        public CollisionCacheKey(long key, int level)
        {
            Key = key;
            Level = level;
        }

        public bool Equals(CollisionCacheKey other) => Key == other.Key && Level == other.Level;

        public override bool Equals(object? obj) => obj is CollisionCacheKey other && Equals(other);

        public override int GetHashCode() => Key.GetHashCode() * 397 ^ Level.GetHashCode();

        public override string ToString() => $"({Key}, {Level})";
    }

    public partial class AvoidanceCache
    {
        private readonly List<SupportLayerData> layerData;
        private readonly TreeSupportConfig config;
        private readonly double[] maxMoveDistances;
        private readonly double maxRadius;
        private const double Tolerance = 0.000001;
        private readonly ConcurrentDictionary<(double, int), List<List<IntPoint>>> cacheStore;
        private int hitCount;
        private int missCount;
        private int evictCount;
        private int cachedLayerCount;
        [ThreadStatic]
        private static int threadLayerIndex;

        public void ExportLayerToSvg(int layerIndex, double radiusMM, string outputPath, bool scaleToMM = true)
        {
            var collision = GetCollision(layerIndex, 0d);
            var avoidance = GetAvoidance(layerIndex, radiusMM);
            ExportPolygonsToSvg(avoidance, collision, outputPath, scaleToMM);
        }
    }
}
