using System;

namespace Cyrinia.EntityFiller;

// Backing fields of TreeSupportConfig the obfuscator renamed and the decompiler lost, declared from the properties that use them.
public static partial class SupportHelper
{
    public partial class TreeSupportConfig
    {
        private double Ͱ; // MaxMoveDistance
        private double ͱ; // RadiusSampleResolution
        private int Ͳ; // InterfaceTopLayers
        private int ͳ; // InterfaceBottomLayers
        private double ʹ; // InterfaceTopLineSpacingMM
        private double Ͷ; // InterfaceLineDensity
        private int ͷ; // WallCount
        private double ͺ; // SupportZDistance
        private double ͻ; // SupportTopDistance
        private double ͼ; // SupportBottomDistance
        private bool ͽ; // UseIndependentSupportLayerHeight
        private bool Ϳ; // IsBuildOnBuildplateOnly
        private bool Ά; // EnableOptimization
        private bool Έ; // EnablePruning
        private bool Ή; // EnableSmoothing
        private int Ί; // SmoothingIterations
        private double Ό; // SupportDensity
        private double Ύ; // DiameterAngleScaleFactor
        private double Ώ; // MinSupportArea
        private double ΐ; // MaxSupportArea
        private int Α; // MaxNodesPerLayerForCircle
        private double Β; // MaxBranchAngleDegree
        private double Γ; // MinBranchDistanceMM
        private double Δ; // BranchMergeDistanceMM
        private int Ε; // ParallelThreadCount
        private bool Ζ; // EnableParallel
        private int Η; // CacheSizeLimit
        private bool Θ; // EnablePreComputation
        private int Ι; // ChunkSize
        private double? Κ; // cached tan(SupportAngleDegree)
    }
}
