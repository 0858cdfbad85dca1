using System;

namespace Cyrinia.EntityFiller;

// Backing fields of TreeSupportConfig the decompiler lost, declared from the properties that use them.
public static partial class SupportHelper
{
    public partial class TreeSupportConfig
    {
        private double maxMoveDistanceValue;
        private double radiusSampleResolutionValue;
        private int interfaceTopLayersValue;
        private int interfaceBottomLayersValue;
        private double interfaceTopLineSpacingMMValue;
        private double interfaceLineDensityValue;
        private int wallCountValue;
        private double supportZDistanceValue;
        private double supportTopDistanceValue;
        private double supportBottomDistanceValue;
        private bool useIndependentSupportLayerHeightValue;
        private bool isBuildOnBuildplateOnlyValue;
        private bool enableOptimizationValue;
        private bool enablePruningValue;
        private bool enableSmoothingValue;
        private int smoothingIterationsValue;
        private double supportDensityValue;
        private double diameterAngleScaleFactorValue;
        private double minSupportAreaValue;
        private double maxSupportAreaValue;
        private int maxNodesPerLayerForCircleValue;
        private double maxBranchAngleDegreeValue;
        private double minBranchDistanceMMValue;
        private double branchMergeDistanceMMValue;
        private int parallelThreadCountValue;
        private bool enableParallelValue;
        private int cacheSizeLimitValue;
        private bool enablePreComputationValue;
        private int chunkSizeValue;
        private double? cachedTanSupportAngle;
    }
}
