/*
 * Holds the tree-support settings as properties over private fields, several of which can be
 * reached under more than one property name, all reading and writing the same storage.
 * CreateDefault builds a fully populated instance, ValidateConfig sorts out-of-range values into
 * blocking errors and advisory warnings, and Validate reduces that to a bool and one message
 * string. The radius methods model a branch that widens linearly with distance below its tip, from
 * MinRadius up to a BaseRadius cap, at a rate of tan(SupportAngleDegree) times
 * DiameterAngleScaleFactor; CalculateMaxHeightForRadius inverts that line. GetTanAngle caches the
 * tangent, and within this code only ClearCache resets that cache. Clone copies the listed
 * properties into a fresh instance through their setters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cyrinia.EntityFiller
{
    /// <summary>
    /// 树型支撑2.0辅助类
    /// </summary>
    public static partial class SupportHelper
    {
        /// <summary>
        /// 树型支撑2.0配置类
        /// </summary>
        public partial class TreeSupportConfig : ICloneable
        {
            #region 基础配置参数

            /// <summary>
            /// 基础半径(mm)
            /// 支撑结构近接触面端（基座）的最大半径
            /// </summary>
            public double BaseRadius
            {
                // Stored in baseRadiusValue and also reachable as BaseRadiusMM.
                // CalculateRadiusAtHeight and CalculateNodeRadius use it as the upper cap, so
                // neither ever returns a radius larger than this (1.0 by default).
                get => baseRadiusValue;
                set => baseRadiusValue = value;
            }

            /// <summary>
            /// 接触节点半径(mm)
            /// 支撑结构与模型接触点的半径
            /// </summary>
            public double ContactRadius
            {
                // ContactRadiusMM is a second name for this property. ValidateConfig rejects zero
                // or negative values but sets no upper limit.
                get => contactRadiusValue;
                set => contactRadiusValue = value;
            }

            /// <summary>
            /// 分支半径(mm)
            /// 支撑结构分支部分的半径
            /// </summary>
            public double BranchRadius
            {
                // ValidateConfig only requires this to be greater than zero. None of the radius
                // formulas here read it.
                get => branchRadiusValue;
                set => branchRadiusValue = value;
            }

            /// <summary>
            /// 采样间隔(mm)
            /// 计算支撑点的采样间隔，间距越小计算结果越准确
            /// </summary>
            public double PointSpread
            {
                // The value lives in the field defaultMinRadius. PointSpread and PointSpreadMM
                // both route here, so writing either one changes both. ValidateConfig warns,
                // without failing, when it falls below 1.0.
                get => defaultMinRadius;
                set => defaultMinRadius = value;
            }

            /// <summary>
            /// 支撑宽度(mm)
            /// 支撑柱的宽度
            /// </summary>
            public double SupportWidthMM
            {
                // Backed by the field defaultBaseRadius, not by baseRadiusValue, so it is
                // independent of BaseRadius. Apart from CreateDefault and Clone, no method here
                // touches it, and ValidateConfig does not check it.
                get => defaultBaseRadius;
                set => defaultBaseRadius = value;
            }

            /// <summary>
            /// 最大桥距离(mm)
            /// 支撑可以跨越的最大水平距离
            /// </summary>
            public double MaxBridgeLength
            {
                // Backed by the field defaultShellGap and also reachable as MaxBridgeLengthMM.
                // ValidateConfig adds a warning above 20, never an error.
                get => defaultShellGap;
                set => defaultShellGap = value;
            }

            /// <summary>
            /// 最大移动距离(mm)
            /// </summary>
            public double MaxMoveDistance
            {
                // ValidateConfig treats a value of zero or less, or one above 50, only as a
                // warning, so such values still leave IsValid true.
                get => maxMoveDistanceValue;
                set => maxMoveDistanceValue = value;
            }

            /// <summary>
            /// 半径采样分辨率
            /// </summary>
            public double RadiusSampleResolution
            {
                // Checked only by ValidateConfig, which warns outside (0, 1]. The radius formulas
                // do not use it.
                get => radiusSampleResolutionValue;
                set => radiusSampleResolutionValue = value;
            }

            #endregion

            #region Support特有参数

            /// <summary>
            /// Support专属的接口顶部层数
            /// </summary>
            public int InterfaceTopLayers
            {
                // Also exposed as SupportRoofLayers. ValidateConfig warns, without failing, when
                // it is negative or above 10.
                get => interfaceTopLayersValue;
                set => interfaceTopLayersValue = value;
            }

            /// <summary>
            /// Support专属的接口底部层数
            /// </summary>
            public int InterfaceBottomLayers
            {
                // Also exposed as SupportFloorLayers, with the same 0 to 10 warning range as the
                // top layer count.
                get => interfaceBottomLayersValue;
                set => interfaceBottomLayersValue = value;
            }

            /// <summary>
            /// Support专属的接口顶部线距(mm)
            /// </summary>
            public double InterfaceTopLineSpacingMM
            {
                // ValidateConfig warns when this is zero or less, or above 5.0.
                get => interfaceTopLineSpacingMMValue;
                set => interfaceTopLineSpacingMMValue = value;
            }

            /// <summary>
            /// Support顶板（天盖）层数
            /// </summary>
            public int SupportRoofLayers
            {
                // Forwards to InterfaceTopLayers rather than to a field, so the two names always
                // agree. Clone copies the value once, through InterfaceTopLayers.
                get => InterfaceTopLayers;
                set => InterfaceTopLayers = value;
            }

            /// <summary>
            /// Support底板（地板）层数
            /// </summary>
            public int SupportFloorLayers
            {
                // Forwards to InterfaceBottomLayers, so setting either name sets both.
                get => InterfaceBottomLayers;
                set => InterfaceBottomLayers = value;
            }

            /// <summary>
            /// 是否使用可溶性支撑界面
            /// </summary>
            public bool SolubleSupportInterface
            {
                // Backed by solubleInterfaceEnabled. CreateDefault turns it off.
                get => solubleInterfaceEnabled;
                set => solubleInterfaceEnabled = value;
            }

            /// <summary>
            /// 界面线密度
            /// </summary>
            public double InterfaceLineDensity
            {
                // CreateDefault sets this to 1.0, and no range check is applied to it.
                get => interfaceLineDensityValue;
                set => interfaceLineDensityValue = value;
            }

            #endregion

            #region 壁线参数

            /// <summary>
            /// 壁线数量
            /// </summary>
            public int WallCount
            {
                // ValidateConfig warns for counts below 0 or above 10. CreateDefault uses 1.
                get => wallCountValue;
                set => wallCountValue = value;
            }

            /// <summary>
            /// 壁线宽度(mm)
            /// </summary>
            public double WallLineWidth
            {
                // Stored in the field defaultWallLineSpacing, which is separate from the field
                // behind WallLineSpacing below.
                get => defaultWallLineSpacing;
                set => defaultWallLineSpacing = value;
            }

            /// <summary>
            /// 壁线间距(mm)
            /// </summary>
            public double WallLineSpacing
            {
                // Stored in the field defaultRadiusResolution. It has no link to
                // RadiusSampleResolution, which keeps its own field.
                get => defaultRadiusResolution;
                set => defaultRadiusResolution = value;
            }

            /// <summary>
            /// 支撑与模型的XY水平距离(别名)
            /// </summary>
            public double SupportXYDistanceMM
            {
                // Forwards to XYDistance, as SupportXYDistance does further down, so three names
                // share one value.
                get => XYDistance;
                set => XYDistance = value;
            }

            /// <summary>
            /// Z轴层间距(mm)
            /// 支撑层间的最小距离，影响支撑的牢固性
            /// </summary>
            public double SupportZDistance
            {
                // Backed by supportZDistanceValue and also reachable as SupportZDistanceMM. It is
                // stored apart from SupportTopDistance and SupportBottomDistance, so setting it
                // leaves those unchanged.
                get => supportZDistanceValue;
                set => supportZDistanceValue = value;
            }

            /// <summary>
            /// 支撑与模型的Z距离(别名)
            /// </summary>
            public double SupportZDistanceMM
            {
                // Another name for SupportZDistance. Clone copies only SupportZDistance.
                get => SupportZDistance;
                set => SupportZDistance = value;
            }

            /// <summary>
            /// 支撑顶部Z距离(mm)
            /// 支撑顶面与模型的Z距离
            /// </summary>
            public double SupportTopDistance
            {
                // Independent of SupportZDistance, even though CreateDefault gives both the value
                // 0.2.
                get => supportTopDistanceValue;
                set => supportTopDistanceValue = value;
            }

            /// <summary>
            /// 支撑底部Z距离(mm)
            /// 支撑底面到构建板的Z距离
            /// </summary>
            public double SupportBottomDistance
            {
                get => supportBottomDistanceValue;
                set => supportBottomDistanceValue = value;
            }

            #endregion



            #region 高级参数

            /// <summary>
            /// 是否使用独立的支撑层高
            /// </summary>
            public bool UseIndependentSupportLayerHeight
            {
                // A flag only. None of the methods here choose between LayerHeight and
                // SupportLayerHeightMM based on it.
                get => useIndependentSupportLayerHeightValue;
                set => useIndependentSupportLayerHeightValue = value;
            }

            /// <summary>
            /// 支撑层高(mm)
            /// </summary>
            public double SupportLayerHeightMM
            {
                // Stored in the field defaultShellGapMM, which holds a value separate from
                // LayerHeight and LayerHeightMM.
                get => defaultShellGapMM;
                set => defaultShellGapMM = value;
            }

            /// <summary>
            /// 是否仅在构建板上生成树型支撑
            /// </summary>
            public bool IsBuildOnBuildplateOnly
            {
                // CreateDefault sets this to true.
                get => isBuildOnBuildplateOnlyValue;
                set => isBuildOnBuildplateOnlyValue = value;
            }



            /// <summary>
            /// 是否生成支撑气隙
            /// </summary>
            public bool SupportDoAirgaps
            {
                // CreateDefault does not assign this, so a default instance keeps whatever value
                // airgapEnabled starts with. Clone does copy it.
                get => airgapEnabled;
                set => airgapEnabled = value;
            }

            /// <summary>
            /// 支撑-物体shell外部层数
            /// </summary>
            public int SupportAirGapTop
            {
                // Like SupportDoAirgaps, CreateDefault leaves this untouched, but Clone copies it.
                get => airGapTopValue;
                set => airGapTopValue = value;
            }

            /// <summary>
            /// 是否生成支撑层
            /// </summary>
            public bool GenerateSupport
            {
                // Backed by the field defaultOptimization, which is separate from
                // enableOptimizationValue behind EnableOptimization. CreateDefault does not set
                // it.
                get => defaultOptimization;
                set => defaultOptimization = value;
            }

            /// <summary>
            /// 是否生成支撑顶部界面
            /// </summary>
            public bool GenerateSupportTopInterface
            {
                // Backed by the field defaultMerging, not by the storage of EnableMerging.
                // CreateDefault leaves it unset.
                get => defaultMerging;
                set => defaultMerging = value;
            }

            /// <summary>
            /// 是否生成强化版树型支撑
            /// </summary>

            public bool IsStrong
            {
                // Stored in strongSupportFlag. CreateDefault sets it to false.
                get => strongSupportFlag;
                set => strongSupportFlag = value;
            }

            /// <summary>
            /// 是否生成纤细版树型支撑
            /// </summary>
            public bool IsSlim
            {
                // Backed by the field defaultPruning, independent of EnablePruning. CreateDefault
                // does not assign it, and nothing here keeps IsStrong and IsSlim from both being
                // true.
                get => defaultPruning;
                set => defaultPruning = value;
            }

            /// <summary>
            /// 是否启用支撑优化功能
            /// </summary>
            public bool EnableOptimization
            {
                get => enableOptimizationValue;
                set => enableOptimizationValue = value;
            }

            /// <summary>
            /// 是否启用支撑合并功能
            /// </summary>
            public bool EnableMerging
            {
                // Backed by the field defaultSolubleInterface, which is distinct from
                // solubleInterfaceEnabled behind SolubleSupportInterface. CreateDefault sets this
                // one to true and that one to false.
                get => defaultSolubleInterface;
                set => defaultSolubleInterface = value;
            }

            /// <summary>
            /// 是否启用支撑修剪功能
            /// </summary>
            public bool EnablePruning
            {
                get => enablePruningValue;
                set => enablePruningValue = value;
            }

            /// <summary>
            /// 是否启用支撑平滑功能
            /// </summary>
            public bool EnableSmoothing
            {
                get => enableSmoothingValue;
                set => enableSmoothingValue = value;
            }

            /// <summary>
            /// 平滑迭代次数
            /// </summary>
            public int SmoothingIterations
            {
                // CreateDefault sets 2, and no check bounds this value.
                get => smoothingIterationsValue;
                set => smoothingIterationsValue = value;
            }

            /// <summary>
            /// 是否启用多边形支撑（默认开启）
            /// </summary>
            public bool EnablePolygonSupport
            {
                // Backed by the field defaultEnableFlag.
                get => defaultEnableFlag;
                set => defaultEnableFlag = value;
            }

            /// <summary>
            /// 支撑密度（0-1）
            /// </summary>
            public double SupportDensity
            {
                // Expected in [0, 1]. ValidateConfig reports an error outside that range and a
                // separate warning above 0.5.
                get => supportDensityValue;
                set => supportDensityValue = value;
            }

            /// <summary>
            /// 支撑填充样式
            /// </summary>
            public string SupportFillPattern
            {
                // Backed by the field defaultLabel. This is a free string: CreateDefault uses
                // "grid", and nothing here checks the value. Clone copies the reference, and
                // because strings cannot be changed in place, the two instances cannot affect each
                // other through it.
                get => defaultLabel;
                set => defaultLabel = value;
            }



            /// <summary>
            /// 树型支撑算法特有的半径-角度缩放因子
            /// </summary>
            public double DiameterAngleScaleFactor
            {
                // The multiplier in the radius slope: the radius grows by tan(SupportAngleDegree)
                // times this value per millimetre below the tip. With 45 degrees and 0.1, that is
                // about 0.1 mm per mm. ValidateConfig does not check it. A value of zero makes the
                // division in CalculateMaxHeightForRadius produce infinity for any radius between
                // MinRadius and BaseRadius.
                get => diameterAngleScaleFactorValue;
                set => diameterAngleScaleFactorValue = value;
            }

            /// <summary>
            /// 最小支撑区域(mm²)
            /// </summary>
            public double MinSupportArea
            {
                // Also reachable as MinSupportAreaMM2. ValidateConfig warns when it is zero or
                // less, and also when MaxSupportArea does not exceed it.
                get => minSupportAreaValue;
                set => minSupportAreaValue = value;
            }

            /// <summary>
            /// 最小支撑面积(mm²)
            /// </summary>
            public double MinSupportAreaMM2
            {
                // Forwards to MinSupportArea, so both names always return the same number.
                get => MinSupportArea;
                set => MinSupportArea = value;
            }

            /// <summary>
            /// 最大支撑面积(mm²)，防止支撑过大
            /// </summary>
            public double MaxSupportArea
            {
                get => maxSupportAreaValue;
                set => maxSupportAreaValue = value;
            }

            /// <summary>
            /// 最大节点数量阈值
            /// </summary>
            public int MaxNodesPerLayerForCircle
            {
                get => maxNodesPerLayerForCircleValue;
                set => maxNodesPerLayerForCircleValue = value;
            }

            /// <summary>
            /// 最大分支角度(度)
            /// </summary>
            public double MaxBranchAngleDegree
            {
                // Separate from SupportAngleDegree, which is the angle the radius formulas use.
                // This one does not enter them.
                get => maxBranchAngleDegreeValue;
                set => maxBranchAngleDegreeValue = value;
            }

            /// <summary>
            /// 最小分支间距(mm)
            /// </summary>
            public double MinBranchDistanceMM
            {
                get => minBranchDistanceMMValue;
                set => minBranchDistanceMMValue = value;
            }

            /// <summary>
            /// 分支合并距离(mm)
            /// </summary>
            public double BranchMergeDistanceMM
            {
                get => branchMergeDistanceMMValue;
                set => branchMergeDistanceMMValue = value;
            }

            #endregion

            #region 性能参数

            /// <summary>
            /// 并行处理线程数
            /// </summary>
            public int ParallelThreadCount
            {
                // Also exposed as ParallelThreads. CreateDefault sets 0, and no check constrains
                // the value here.
                get => parallelThreadCountValue;
                set => parallelThreadCountValue = value;
            }

            /// <summary>
            /// 并行处理线程数（别名）
            /// </summary>
            public int ParallelThreads
            {
                // Forwards to ParallelThreadCount, so Clone copies the value once, under that
                // name.
                get => ParallelThreadCount;
                set => ParallelThreadCount = value;
            }

            /// <summary>
            /// 启用并行计算
            /// </summary>
            public bool EnableParallel
            {
                get => enableParallelValue;
                set => enableParallelValue = value;
            }

            /// <summary>
            /// 缓存大小限制
            /// </summary>
            public int CacheSizeLimit
            {
                // Unrelated to cachedTanSupportAngle, which holds a single value managed by
                // GetTanAngle and ClearCache.
                get => cacheSizeLimitValue;
                set => cacheSizeLimitValue = value;
            }

            /// <summary>
            /// 启用预计算
            /// </summary>
            public bool EnablePreComputation
            {
                get => enablePreComputationValue;
                set => enablePreComputationValue = value;
            }

            /// <summary>
            /// 批处理大小
            /// </summary>
            public int ChunkSize
            {
                get => chunkSizeValue;
                set => chunkSizeValue = value;
            }

            #endregion

            #region 向后兼容字段（使用MM后缀）

            /// <summary>
            /// 层厚(mm) - 与LayerHeight相同
            /// </summary>
            public double LayerHeightMM
            {
                // Forwards to LayerHeight, which ValidateConfig requires to be in (0, 1] as an
                // error check.
                get => LayerHeight;
                set => LayerHeight = value;
            }

            /// <summary>
            /// 支撑线宽(mm) - 与SupportExtrusionWidth相同
            /// </summary>
            public double LineWidth
            {
                // LineWidth and LineWidthMM both forward to SupportExtrusionWidth, so all three
                // names always hold the same value.
                get => SupportExtrusionWidth;
                set => SupportExtrusionWidth = value;
            }

            /// <summary>
            /// 支撑线宽(mm) - 与SupportExtrusionWidth相同（别名）
            /// </summary>
            public double LineWidthMM
            {
                get => SupportExtrusionWidth;
                set => SupportExtrusionWidth = value;
            }

            /// <summary>
            /// 基础半径(mm) - 与BaseRadius相同
            /// </summary>
            public double BaseRadiusMM
            {
                // Forwards to BaseRadius and from there to baseRadiusValue.
                get => BaseRadius;
                set => BaseRadius = value;
            }

            /// <summary>
            /// 最小树枝半径(mm) - 与MinRadius相同
            /// </summary>
            public double MinBranchRadiusMM
            {
                // Forwards to MinRadius, the lower bound in all three radius methods.
                get => MinRadius;
                set => MinRadius = value;
            }

            /// <summary>
            /// 接触节点半径(mm) - 与ContactRadius相同
            /// </summary>
            public double ContactRadiusMM
            {
                // Forwards to ContactRadius.
                get => ContactRadius;
                set => ContactRadius = value;
            }

            /// <summary>
            /// 支撑距离(mm) - 与XYDistance相同
            /// </summary>
            public double SupportXYDistance
            {
                // Same target as SupportXYDistanceMM above. Both forward to XYDistance.
                get => XYDistance;
                set => XYDistance = value;
            }

            /// <summary>
            /// 采样密度(mm) - 与PointSpread相同
            /// </summary>
            public double PointSpreadMM
            {
                // Chains through PointSpread to the field defaultMinRadius.
                get => PointSpread;
                set => PointSpread = value;
            }

            /// <summary>
            /// 最大桥接长度(mm) - 与MaxBridgeLength相同
            /// </summary>
            public double MaxBridgeLengthMM
            {
                // Chains through MaxBridgeLength to the field defaultShellGap.
                get => MaxBridgeLength;
                set => MaxBridgeLength = value;
            }

            /// <summary>
            /// 支撑扩展距离(mm) - 与SupportExpansion相同
            /// </summary>
            public double SupportExpansionMM
            {
                // Forwards to SupportExpansion, which CreateDefault sets to 0.0.
                get => SupportExpansion;
                set => SupportExpansion = value;
            }

            #endregion

            /// <summary>
            /// 创建默认配置
            /// </summary>
            public static TreeSupportConfig CreateDefault()
            {
                // Assigns through the public setters, so values behind aliases land in the same
                // fields their other names use. GenerateSupport, GenerateSupportTopInterface,
                // IsSlim, SupportDoAirgaps and SupportAirGapTop are not assigned here. With these
                // values ValidateConfig reports no errors and no warnings, for example MinRadius
                // 0.5 is at most BaseRadius 1.0, PointSpread 2.5 is at least 1.0, and
                // MaxBridgeLength 10 is at most 20.
                return new TreeSupportConfig
                {
                    // 基础参数
                    LayerHeight = 0.2,
                    SupportExtrusionWidth = 0.4,
                    SupportAngleDegree = 45.0,
                    XYDistance = 0.35,
                    AvoidDistance = 0.2,

                    // 几何参数
                    SupportExpansion = 0.0,
                    FirstLayerExpansionMM = 2.0,
                    SupportToObjectShellGapMM = 0.2,
                    PatternAngleDegree = 0.0,
                    MinRadius = 0.5,
                    BaseRadius = 1.0,
                    ContactRadius = 0.8,
                    BranchRadius = 1.0,
                    PointSpread = 2.5,
                    SupportWidthMM = 3.0,
                    MaxBridgeLength = 10.0,
                    MaxMoveDistance = 5.0,
                    RadiusSampleResolution = 0.1,

                    // Support特有参数
                    InterfaceTopLayers = 2,
                    InterfaceBottomLayers = 2,
                    InterfaceTopLineSpacingMM = 0.5,
                    SolubleSupportInterface = false,
                    InterfaceLineDensity = 1.0,

                    // 壁线参数
                    WallCount = 1,
                    WallLineWidth = 0.4,
                    WallLineSpacing = 0.4,

                    // 间距参数
                    SupportZDistance = 0.2,
                    SupportTopDistance = 0.2,
                    SupportBottomDistance = 0.2,

                    // 高级参数
                    UseIndependentSupportLayerHeight = false,
                    SupportLayerHeightMM = 0.2,
                    IsBuildOnBuildplateOnly = true,
                    IsStrong = false,
                    EnableOptimization = true,
                    EnableMerging = true,
                    EnablePruning = true,
                    EnableSmoothing = true,
                    SmoothingIterations = 2,
                    EnablePolygonSupport = true,
                    SupportDensity = 0.15,
                    SupportFillPattern = "grid",


                    DiameterAngleScaleFactor = 0.1,
                    MinSupportArea = 1.0,
                    MaxSupportArea = 1000.0,
                    MaxNodesPerLayerForCircle = 200,
                    MaxBranchAngleDegree = 60.0,
                    MinBranchDistanceMM = 5.0,
                    BranchMergeDistanceMM = 2.0,

                    // 性能参数
                    ParallelThreadCount = 0,
                    EnableParallel = true,
                    CacheSizeLimit = 100,
                    EnablePreComputation = true,
                    ChunkSize = 1000
                };
            }

            /// <summary>
            /// 验证配置参数的合理性
            /// </summary>
            public ValidationResult ValidateConfig()
            {
                // IsValid starts true but is overwritten from the error count at the end, so only
                // errors decide it.
                var result = new ValidationResult { IsValid = true };

                // Errors make the config invalid. Warnings are reported but never change IsValid.
                var errors = new List<string>();
                var warnings = new List<string>();

                // 检查基础参数
                if (LayerHeight <= 0 || LayerHeight > 1.0)
                    errors.Add($"层厚值 {LayerHeight} 无效，应在 0-1 mm之间");

                // The lower bound is exclusive and the upper bound inclusive, so 2.0 passes and 0
                // fails.
                if (SupportExtrusionWidth <= 0 || SupportExtrusionWidth > 2.0)
                    errors.Add($"支撑线宽值 {SupportExtrusionWidth} 无效，应在 0-2 mm之间");

                // Both ends are excluded because the tangent used by the radius methods is 0 at 0
                // degrees and grows without limit toward 90.
                if (SupportAngleDegree <= 0 || SupportAngleDegree >= 90)
                    errors.Add($"支撑角度值 {SupportAngleDegree} 无效，应在 0-90度之间");

                // Even a negative distance lands here only as a warning, not an error.
                if (XYDistance < 0 || XYDistance > 5.0)
                    warnings.Add($"XY距离值 {XYDistance} 较大，可能影响支撑稳定性");

                // 检查几何参数
                if (MinRadius <= 0 || MinRadius > 10.0)
                    errors.Add($"最小半径值 {MinRadius} 无效，应在 0-10 mm之间");

                if (BaseRadius <= 0 || BaseRadius > 100)
                    errors.Add($"基础半径值 {BaseRadius} 无效，应在 0-100 mm之间");

                // Checked apart from the two range tests. With MinRadius 2 and BaseRadius 1, each
                // passes its own range but fails here, and the radius methods would then return
                // BaseRadius 1 for every height above 0, because Math.Min is applied last.
                if (MinRadius > BaseRadius)
                    errors.Add($"最小半径 {MinRadius} 不能大于基础半径 {BaseRadius}");

                // Only positivity is required, with no upper bound and no comparison to
                // BaseRadius.
                if (ContactRadius <= 0)
                    errors.Add($"接触半径值 {ContactRadius} 无效");

                if (BranchRadius <= 0)
                    errors.Add($"分支半径值 {BranchRadius} 无效");

                // Zero or negative values are caught here as well, but only as a warning.
                if (MaxMoveDistance <= 0 || MaxMoveDistance > 50)
                    warnings.Add($"最大移动距离值 {MaxMoveDistance} 可能导致性能问题");

                if (RadiusSampleResolution <= 0 || RadiusSampleResolution > 1.0)
                    warnings.Add($"半径采样分辨率 {RadiusSampleResolution} 可能影响精度");

                // 检查Support特有参数
                if (InterfaceTopLayers < 0 || InterfaceTopLayers > 10)
                    warnings.Add($"顶部接口层数 {InterfaceTopLayers} 可能过多或过少");

                if (InterfaceBottomLayers < 0 || InterfaceBottomLayers > 10)
                    warnings.Add($"底部接口层数 {InterfaceBottomLayers} 可能过多或过少");

                if (InterfaceTopLineSpacingMM <= 0 || InterfaceTopLineSpacingMM > 5.0)
                    warnings.Add($"顶部接口线距 {InterfaceTopLineSpacingMM} 可能不合适");

                if (WallCount < 0 || WallCount > 10)
                    warnings.Add($"壁线数量 {WallCount} 可能不合适");

                // 检查性能参数
                if (SupportDensity < 0 || SupportDensity > 1.0)
                    errors.Add($"支撑密度 {SupportDensity} 无效，应在 0-1 之间");

                // This is not an else branch, so a density of 1.2 produces both the range error
                // above and this warning, while 0.7 produces only the warning.
                if (SupportDensity > 0.5)
                    warnings.Add($"支撑密度 {SupportDensity:F2} 过高，可能导致打印困难和材料浪费");

                // 检查其他参数
                if (MinSupportArea <= 0)
                    warnings.Add($"最小支撑区域 {MinSupportArea} 应该大于0");

                // Only a warning, so a config whose MaxSupportArea is below MinSupportArea still
                // validates.
                if (MaxSupportArea <= MinSupportArea)
                    warnings.Add($"最大支撑区域 {MaxSupportArea} 应该大于最小支撑区域 {MinSupportArea}");

                // 性能警告
                if (BaseRadius > 10.0)
                    warnings.Add($"基础半径 {BaseRadius} 较大，可能影响性能");

                if (MaxBridgeLength > 20.0)
                    warnings.Add($"最大桥接长度 {MaxBridgeLength} 较大，可能需要额外支撑");

                if (PointSpread < 1.0)
                    warnings.Add($"采样间距 {PointSpread} 较小，可能影响性能");

                // The lists are handed over directly rather than copied.
                result.IsValid = errors.Count == 0;
                result.ErrorMessages = errors;
                result.WarningMessages = warnings;

                return result;
            }

            /// <summary>
            /// 获取参数验证错误信息（兼容旧接口）
            /// </summary>
            public bool Validate(out string error)
            {
                // Runs the full validation and keeps only the errors. Warnings are dropped, so a
                // config with warnings alone returns true and a null error.
                var result = ValidateConfig();
                if (!result.IsValid)
                {
                    // Joins every error message with "; ", so two failures become one string of
                    // the form "first; second".
                    error = string.Join("; ", result.ErrorMessages);
                    return false;
                }
                // The out parameter must be assigned on every path, so the success path sets it to
                // null.
                error = null;
                return true;
            }

            /// <summary>
            /// 获取tan(supportAngle)的缓存值
            /// </summary>
            public double GetTanAngle()
            {
                // Computes the tangent once and reuses it. Once set, the value is returned until
                // cachedTanSupportAngle is reset to null, as ClearCache does, so a later change to
                // SupportAngleDegree is not seen here until that reset happens.
                if (!cachedTanSupportAngle.HasValue)
                {
                    // Converts degrees to radians before taking the tangent. 45 degrees gives
                    // about 1.0, though floating point may not give exactly 1.
                    cachedTanSupportAngle = Math.Tan(SupportAngleDegree * Math.PI / 180.0);
                }
                return cachedTanSupportAngle.Value;
            }

            /// <summary>
            /// 清除性能缓存（当参数改变时调用）
            /// </summary>
            public void ClearCache()
            {
                // After this, the next GetTanAngle call recomputes from the current
                // SupportAngleDegree.
                cachedTanSupportAngle = null;
            }

            /// <summary>
            /// 计算指定高度下的支撑半径
            /// </summary>
            public double CalculateRadiusAtHeight(double heightMM)
            {
                // Zero or negative heights return MinRadius, which is also the formula's value at
                // height 0. Worked with defaults (MinRadius 0.5, tan 45° ≈ 1, factor 0.1): a
                // height of 3 gives 0.5 + 3 × 0.1 = 0.8. From a height of 5 upward the result hits
                // the BaseRadius cap of 1.0.
                if (heightMM <= 0) return MinRadius;

                // 核心公式：radius = min_radius + distance_to_top * tan(angle) * diameter_angle_scale_factor
                double potentialRadius = MinRadius + heightMM * GetTanAngle() * DiameterAngleScaleFactor;

                // 限制在合理范围内
                return Math.Min(BaseRadius, Math.Max(MinRadius, potentialRadius));
            }

            /// <summary>
            /// 计算指定半径下的最大支持高度（逆向计算）
            /// </summary>
            public double CalculateMaxHeightForRadius(double radiusMM)
            {
                // Any radius at or below MinRadius is already reached at height 0.
                if (radiusMM <= MinRadius) return 0;
                // BaseRadius is the cap: it is reached at a finite height and kept for every
                // height beyond it, so this case returns double.MaxValue.
                if (radiusMM >= BaseRadius) return double.MaxValue;

                double tanAngle = GetTanAngle();
                // Guards the division below. For angles in the (0, 90) range that ValidateConfig
                // accepts, the tangent is positive, so this branch is not taken.
                if (tanAngle <= 0) return 0;

                // 逆向计算：height = (radius - min_radius) / (tan(angle) * scale_factor)
                double maxHeight = (radiusMM - MinRadius) / (tanAngle * DiameterAngleScaleFactor);

                // Worked with defaults: a radius of 0.8 gives (0.8 − 0.5) / (1 × 0.1) = 3 mm,
                // which inverts CalculateRadiusAtHeight(3) = 0.8.
                return maxHeight;
            }

            /// <summary>
            /// 计算指定高度下的支撑半径（兼容现有接口）
            /// </summary>
            public double CalculateNodeRadius(double distanceToTopMM)
            {
                // Same early return as CalculateRadiusAtHeight: a distance of zero or less gives
                // MinRadius.
                if (distanceToTopMM <= 0) return MinRadius;

                // Computes the tangent directly instead of calling GetTanAngle, so it neither
                // reads nor fills cachedTanSupportAngle and always uses the current
                // SupportAngleDegree.
                double tanAngle = Math.Tan(SupportAngleDegree * Math.PI / 180.0);
                double potentialRadius = MinRadius + distanceToTopMM * tanAngle * DiameterAngleScaleFactor;

                // Same clamp as CalculateRadiusAtHeight. With the defaults, a distance of 10 mm
                // gives 0.5 + 1.0 = 1.5, which is cut back to BaseRadius 1.0.
                return Math.Min(BaseRadius, Math.Max(MinRadius, potentialRadius));
            }

            /// <summary>
            /// 深拷贝配置
            /// </summary>
            public object Clone()
            {
                // Builds a new instance through the setters, copying each aliased value once under
                // one of its names. The properties defined in this file are numbers, flags or a
                // string, so they share no mutable state between the two instances.
                // cachedTanSupportAngle is not copied. The result is typed object, as ICloneable
                // requires, so callers must cast it back.
                return new TreeSupportConfig
                {
                    LayerHeight = this.LayerHeight,
                    SupportExtrusionWidth = this.SupportExtrusionWidth,
                    SupportAngleDegree = this.SupportAngleDegree,
                    XYDistance = this.XYDistance,
                    SupportExpansion = this.SupportExpansion,
                    AvoidDistance = this.AvoidDistance,
                    FirstLayerExpansionMM = this.FirstLayerExpansionMM,
                    SupportToObjectShellGapMM = this.SupportToObjectShellGapMM,
                    PatternAngleDegree = this.PatternAngleDegree,
                    MinRadius = this.MinRadius,
                    BaseRadius = this.BaseRadius,
                    ContactRadius = this.ContactRadius,
                    BranchRadius = this.BranchRadius,
                    PointSpread = this.PointSpread,
                    SupportWidthMM = this.SupportWidthMM,
                    MaxBridgeLength = this.MaxBridgeLength,
                    MaxMoveDistance = this.MaxMoveDistance,
                    RadiusSampleResolution = this.RadiusSampleResolution,
                    InterfaceTopLayers = this.InterfaceTopLayers,
                    InterfaceBottomLayers = this.InterfaceBottomLayers,
                    InterfaceTopLineSpacingMM = this.InterfaceTopLineSpacingMM,
                    SolubleSupportInterface = this.SolubleSupportInterface,
                    InterfaceLineDensity = this.InterfaceLineDensity,
                    WallCount = this.WallCount,
                    WallLineWidth = this.WallLineWidth,
                    WallLineSpacing = this.WallLineSpacing,
                    SupportZDistance = this.SupportZDistance,
                    SupportTopDistance = this.SupportTopDistance,
                    SupportBottomDistance = this.SupportBottomDistance,
                    UseIndependentSupportLayerHeight = this.UseIndependentSupportLayerHeight,
                    SupportLayerHeightMM = this.SupportLayerHeightMM,
                    IsBuildOnBuildplateOnly = this.IsBuildOnBuildplateOnly,
                    SupportDoAirgaps = this.SupportDoAirgaps,
                    SupportAirGapTop = this.SupportAirGapTop,
                    GenerateSupport = this.GenerateSupport,
                    GenerateSupportTopInterface = this.GenerateSupportTopInterface,
                    IsStrong = this.IsStrong,
                    IsSlim = this.IsSlim,
                    EnableOptimization = this.EnableOptimization,
                    EnableMerging = this.EnableMerging,
                    EnablePruning = this.EnablePruning,
                    EnableSmoothing = this.EnableSmoothing,
                    SmoothingIterations = this.SmoothingIterations,
                    EnablePolygonSupport = this.EnablePolygonSupport,
                    SupportDensity = this.SupportDensity,
                    SupportFillPattern = this.SupportFillPattern,
                    DiameterAngleScaleFactor = this.DiameterAngleScaleFactor,
                    MinSupportArea = this.MinSupportArea,
                    MaxSupportArea = this.MaxSupportArea,
                    MaxNodesPerLayerForCircle = this.MaxNodesPerLayerForCircle,
                    MaxBranchAngleDegree = this.MaxBranchAngleDegree,
                    MinBranchDistanceMM = this.MinBranchDistanceMM,
                    BranchMergeDistanceMM = this.BranchMergeDistanceMM,
                    ParallelThreadCount = this.ParallelThreadCount,
                    EnableParallel = this.EnableParallel,
                    CacheSizeLimit = this.CacheSizeLimit,
                    EnablePreComputation = this.EnablePreComputation,
                    ChunkSize = this.ChunkSize
                };
            }
        }
    }
}
