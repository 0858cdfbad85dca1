/*
 * Classifies extrusion roles into overlapping groups, converts roles to and from text, and defines
 * the abstract base that extrusion entities derive from. The role predicates are plain membership
 * checks, so one role can satisfy several of them: BridgeInfill counts as infill, solid infill and
 * bridge at once. The base class leaves geometry, length, volume, reversal and cloning abstract.
 * It holds only two pieces of state, a customize flag and a cooling node index, each exposed
 * through a virtual property that subclasses may override.
 */
using MSClipperLib;
using System.Collections.Generic;

namespace Cyrinia.LayersStruct
{
    public static class ExtrusionRoleExtensions
    {
        public static bool IsPerimeter(this ExtrusionRole role)
        {
            return role == ExtrusionRole.Perimeter ||
                   role == ExtrusionRole.ExternalPerimeter ||
                   role == ExtrusionRole.OverhangPerimeter;
        }

        /// <summary>
        /// GapFill and every perimeter role fall outside this set, and InternalInfill is the only
        /// role here that IsSolidInfill rejects.
        /// </summary>
        public static bool IsInfill(this ExtrusionRole role)
        {
            return role == ExtrusionRole.SolidInfill ||
                   role == ExtrusionRole.TopSolidInfill ||
                   role == ExtrusionRole.InternalInfill ||
                   role == ExtrusionRole.BottomSurface ||
                   role == ExtrusionRole.FloatingVerticalShell ||
                   role == ExtrusionRole.Ironing ||
                   role == ExtrusionRole.BridgeInfill;
        }

        /// <summary>
        /// Only TopSolidInfill counts, so BottomSurface and Ironing return false here even though
        /// IsSolidInfill accepts them.
        /// </summary>
        public static bool IsTopSurface(this ExtrusionRole role)
        {
            return role == ExtrusionRole.TopSolidInfill;
        }

        public static bool IsSolidInfill(this ExtrusionRole role)
        {
            return role == ExtrusionRole.SolidInfill ||
                   role == ExtrusionRole.TopSolidInfill ||
                   role == ExtrusionRole.BottomSurface ||
                   role == ExtrusionRole.FloatingVerticalShell ||
                   role == ExtrusionRole.Ironing ||
                   role == ExtrusionRole.BridgeInfill;
        }

        /// <summary>
        /// OverhangPerimeter also satisfies IsPerimeter, so a role can pass both checks.
        /// </summary>
        public static bool IsBridge(this ExtrusionRole role)
        {
            return role == ExtrusionRole.BridgeInfill ||
                   role == ExtrusionRole.OverhangPerimeter;
        }

        /// <summary>
        /// Multiword roles get spaces, so ExternalPerimeter becomes "External Perimeter". Any value
        /// outside the listed cases, such as an integer cast to the enum, yields "Unknown".
        /// </summary>
        public static string ToDisplayString(this ExtrusionRole role)
        {
            return role switch
            {
                ExtrusionRole.None => "None",
                ExtrusionRole.Perimeter => "Perimeter",
                ExtrusionRole.ExternalPerimeter => "External Perimeter",
                ExtrusionRole.OverhangPerimeter => "Overhang Perimeter",
                ExtrusionRole.InternalInfill => "Internal Infill",
                ExtrusionRole.FloatingVerticalShell => "Floating Vertical Shell",
                ExtrusionRole.SolidInfill => "Solid Infill",
                ExtrusionRole.TopSolidInfill => "Top Solid Infill",
                ExtrusionRole.BottomSurface => "Bottom Surface",
                ExtrusionRole.Ironing => "Ironing",
                ExtrusionRole.BridgeInfill => "Bridge Infill",
                ExtrusionRole.GapFill => "Gap Fill",
                ExtrusionRole.Skirt => "Skirt",
                ExtrusionRole.Brim => "Brim",
                ExtrusionRole.SupportMaterial => "Support Material",
                ExtrusionRole.SupportMaterialInterface => "Support Material Interface",
                ExtrusionRole.SupportTransition => "Support Transition",
                ExtrusionRole.WipeTower => "Wipe Tower",
                ExtrusionRole.Custom => "Custom",
                ExtrusionRole.Mixed => "Mixed",
                ExtrusionRole.Flush => "Flush",
                _ => "Unknown"
            };
        }

        /// <summary>
        /// Matching is exact and case-sensitive against the enum names without spaces. Because of
        /// that, the text that ToDisplayString gives for a multiword role, such as "Gap Fill",
        /// parses to None rather than back to GapFill. The text "None", a null string and any
        /// unmatched text also give None through the default arm.
        /// </summary>
        public static ExtrusionRole FromString(string roleString)
        {
            return roleString switch
            {
                "Perimeter" => ExtrusionRole.Perimeter,
                "ExternalPerimeter" => ExtrusionRole.ExternalPerimeter,
                "OverhangPerimeter" => ExtrusionRole.OverhangPerimeter,
                "InternalInfill" => ExtrusionRole.InternalInfill,
                "FloatingVerticalShell" => ExtrusionRole.FloatingVerticalShell,
                "SolidInfill" => ExtrusionRole.SolidInfill,
                "TopSolidInfill" => ExtrusionRole.TopSolidInfill,
                "BottomSurface" => ExtrusionRole.BottomSurface,
                "Ironing" => ExtrusionRole.Ironing,
                "BridgeInfill" => ExtrusionRole.BridgeInfill,
                "GapFill" => ExtrusionRole.GapFill,
                "Skirt" => ExtrusionRole.Skirt,
                "Brim" => ExtrusionRole.Brim,
                "SupportMaterial" => ExtrusionRole.SupportMaterial,
                "SupportMaterialInterface" => ExtrusionRole.SupportMaterialInterface,
                "SupportTransition" => ExtrusionRole.SupportTransition,
                "WipeTower" => ExtrusionRole.WipeTower,
                "Custom" => ExtrusionRole.Custom,
                "Mixed" => ExtrusionRole.Mixed,
                "Flush" => ExtrusionRole.Flush,
                _ => ExtrusionRole.None
            };
        }
    }

    public abstract class ExtrusionEntity
    {
        /// <summary>
        /// Holds the enum's default value until it is assigned through CustomizeFlag.
        /// </summary>
        protected CustomizeFlag _customizeFlag;
        /// <summary>
        /// Defaults to -1 until a caller assigns a node through CoolingNode.
        /// </summary>
        protected int _coolingNode = -1;

        public abstract ExtrusionRole Role { get; }
        public abstract bool IsCollection { get; }
        public abstract bool IsLoop { get; }
        public abstract bool CanReverse { get; }
        /// <summary>
        /// Each subclass decides how deep the copy goes.
        /// </summary>
        public abstract ExtrusionEntity Clone();
        public abstract void Reverse();
        public abstract IntPoint FirstPoint { get; }
        public abstract IntPoint LastPoint { get; }
        public abstract double Length { get; }
        public abstract double MinMm3PerMm { get; }
        public abstract double TotalVolume { get; }
        public abstract List<IntPoint> AsPolyline();
        public abstract List<List<IntPoint>> AsPolylines();

        public virtual CustomizeFlag CustomizeFlag 
        { 
            get => _customizeFlag; 
            set => _customizeFlag = value; 
        }

        public virtual int CoolingNode 
        { 
            get => _coolingNode; 
            set => _coolingNode = value; 
        }
        
        /// <summary>
        /// Sorting is allowed unless a subclass overrides this to return false.
        /// </summary>
        public virtual bool CanSort => true;
        /// <summary>
        /// Does nothing in the base class, unlike the abstract Reverse, so a call only has an
        /// effect in a subclass that overrides it.
        /// </summary>
        public virtual void SetReverse() { }
    }
}
