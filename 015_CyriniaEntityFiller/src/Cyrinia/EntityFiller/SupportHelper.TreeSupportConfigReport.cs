/*
 * Builds human-readable text about a tree support configuration: a one-line summary, which
 * ToString reuses, and a detailed report split into sections. Every label comes from
 * LocalizedStrings.cfs and is joined with the current property values, so the wording depends on
 * that lookup and the numbers come from the instance. The detailed report also runs ValidateConfig
 * and the radius calculations, so it reflects the configuration at the moment it is called.
 * ValidationResult carries the outcome of validation as a validity flag plus lists of errors and
 * warnings.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static Cyrinia.EntityFiller.SupportHelper;
using static Cyrinia.EntityFiller.SupportHelper.SupportIslandContent;
using static Cyrinia.EntityFiller.SupportHelper.TreeSupportConfig;

namespace Cyrinia.EntityFiller
{
    /// <summary>
    /// 支撑助手类，实现有机树状支撑生成
    /// </summary>
    public static partial class SupportHelper
    {
        #region 配置定义

        /// <summary>
        /// 树状支撑配置类
        /// 定义树状支撑生成的所有参数
        /// </summary>
        public partial class TreeSupportConfig : ICloneable
        {
            /// <summary>
            /// Field initializers set these starting values on every new instance, because the
            /// parameterless constructor adds nothing of its own.
            /// </summary>
            private double defaultFirstLayerExpansion = -1d;
            private double defaultSupportAngle = 60d;
            private double defaultLayerHeight = 0.2;
            private int defaultRadiusSteps = 10;
            private double defaultXyDistance = 0.2;
            private double defaultExtrusionWidth = 0.4;
            private double defaultPatternAngle = 45d;
            private double defaultWallLineWidth = 0.35;
            private double avoidDistance = 0.2;
            private double defaultMaxBridgeLength = 2d;
            private double defaultContactLayerGap = 0.2;
            private double defaultPointSpread = 0.5;
            private double baseRadiusValue = 2d;
            private double contactRadiusValue = 0.8;
            private double branchRadiusValue = 1d;
            private double defaultMinRadius = 2.5;
            private double defaultBaseRadius = 3d;
            private double defaultShellGap = 10d;
            private double defaultWallLineSpacing = 0.4;
            private double defaultRadiusResolution = 0.4;
            private double defaultShellGapMM = 0.2;
            private bool airgapEnabled = true;
            private int airGapTopValue = 3;
            private bool defaultOptimization = true;
            private bool defaultMerging = true;
            private bool defaultPruning = true;
            private bool defaultSolubleInterface = true;
            private bool defaultEnableFlag = true;
            /// <summary>
            /// The label is looked up through LocalizedStrings.cfs each time an instance is
            /// constructed, not once per type.
            /// </summary>
            private string defaultLabel = LocalizedStrings.cfs(18757);

            public TreeSupportConfig()
            {
            }
            #endregion
            #region 配置验证和信息获取方法

            /// <summary>
            /// 获取配置摘要
            /// </summary>
            public string GetSummary()
            {
                // Fragments and values are joined in a fixed order, and the build-plate flag only
                // chooses which of two localized fragments ends the text. Numbers use default
                // interpolation formatting, which follows the current culture.
                return $"{LocalizedStrings.cfs(20699)}{LayerHeight}{LocalizedStrings.cfs(20656)}{SupportAngleDegree}"
                    + $"{LocalizedStrings.cfs(20661)}{LocalizedStrings.cfs(20705)}{MinRadius}{LocalizedStrings.cfs(20663)}{BaseRadius}"
                    + $"{LocalizedStrings.cfs(20730)}{XYDistance}{LocalizedStrings.cfs(20724)}{LocalizedStrings.cfs(20694)}{InterfaceTopLayers}"
                    + $"{LocalizedStrings.cfs(20515)}{InterfaceBottomLayers}{LocalizedStrings.cfs(20613)}"
                    + $"{(IsBuildOnBuildplateOnly ? LocalizedStrings.cfs(20630) : LocalizedStrings.cfs(20610))}";
            }

            /// <summary>
            /// 获取详细配置报告，包含验证结果和半径计算示例
            /// </summary>
            public string GetDetailedReport()
            {
                // One StringBuilder collects all lines, and each section below writes a header
                // line followed by one label-value line per parameter.
                var sb = new StringBuilder();
                // The unit, degree and yes/no texts are fetched once and reused in every section
                // rather than looked up per line.
                string unit = LocalizedStrings.cfs(20806);
                string degree = LocalizedStrings.cfs(20745);
                string yes = LocalizedStrings.cfs(21281);
                string no = LocalizedStrings.cfs(21285);

                sb.AppendLine(LocalizedStrings.cfs(21060));

                // 基础信息
                sb.AppendLine(LocalizedStrings.cfs(21027));
                sb.AppendLine($"{LocalizedStrings.cfs(20945)}{LayerHeight}{unit}");
                sb.AppendLine($"{LocalizedStrings.cfs(20802)}{SupportExtrusionWidth}{unit}");
                sb.AppendLine($"{LocalizedStrings.cfs(20787)}{SupportAngleDegree}{degree}");
                sb.AppendLine($"{LocalizedStrings.cfs(20868)}{XYDistance}{unit}");
                sb.AppendLine($"{LocalizedStrings.cfs(21109)}{AvoidDistance}{unit}");
                sb.AppendLine($"{LocalizedStrings.cfs(20844)}{FirstLayerExpansionMM}{unit}");
                sb.AppendLine($"{LocalizedStrings.cfs(21120)}{SupportToObjectShellGapMM}{unit}");
                sb.AppendLine($"{LocalizedStrings.cfs(21013)}{PatternAngleDegree}{degree}");

                // 有机支撑参数
                sb.AppendLine(LocalizedStrings.cfs(21220));
                sb.AppendLine($"{LocalizedStrings.cfs(20765)}{MinRadius}{LocalizedStrings.cfs(20989)}");
                sb.AppendLine($"{LocalizedStrings.cfs(21138)}{BaseRadius}{unit}");
                sb.AppendLine($"{LocalizedStrings.cfs(21211)}{ContactRadius}{unit}");
                sb.AppendLine($"{LocalizedStrings.cfs(21196)}{BranchRadius}{unit}");
                sb.AppendLine($"{LocalizedStrings.cfs(20887)}{PointSpread}{unit}");

                // 树状结构参数
                sb.AppendLine(LocalizedStrings.cfs(20889));
                sb.AppendLine($"{LocalizedStrings.cfs(20817)}{MaxBridgeLength}{unit}");
                sb.AppendLine($"{LocalizedStrings.cfs(20898)}{MaxMoveDistance}{unit}");
                sb.AppendLine($"{LocalizedStrings.cfs(21055)}{RadiusSampleResolution}{unit}");

                // 界面层参数
                sb.AppendLine(LocalizedStrings.cfs(21373));
                sb.AppendLine($"{LocalizedStrings.cfs(21345)}{InterfaceTopLayers}");
                sb.AppendLine($"{LocalizedStrings.cfs(21232)}{InterfaceBottomLayers}");
                sb.AppendLine($"{LocalizedStrings.cfs(21162)}{InterfaceTopLineSpacingMM}{unit}");
                sb.AppendLine($"{LocalizedStrings.cfs(21321)}{(SolubleSupportInterface ? yes : no)}");
                // Density is formatted with a format string obtained from LocalizedStrings.cfs,
                // while most other numbers in the report use default formatting.
                sb.AppendLine($"{LocalizedStrings.cfs(21422)}{InterfaceLineDensity.ToString(LocalizedStrings.cfs(21389))}");

                // 墙壁参数
                sb.AppendLine(LocalizedStrings.cfs(21477));
                sb.AppendLine($"{LocalizedStrings.cfs(21471)}{WallCount}");
                sb.AppendLine($"{LocalizedStrings.cfs(21440)}{WallLineWidth}{unit}");
                sb.AppendLine($"{LocalizedStrings.cfs(21489)}{WallLineSpacing}{unit}");

                // Z轴距离
                sb.AppendLine(LocalizedStrings.cfs(21307));
                sb.AppendLine($"{LocalizedStrings.cfs(21271)}{SupportZDistance}{unit}");
                sb.AppendLine($"{LocalizedStrings.cfs(19677)}{SupportTopDistance}{unit}");
                sb.AppendLine($"{LocalizedStrings.cfs(21293)}{SupportBottomDistance}{unit}");
                // When the independent support layer height is off, the line shows the localized
                // "no" text in place of a value, so the stored height does not appear.
                string supportLayerHeight = UseIndependentSupportLayerHeight ? $"{SupportLayerHeightMM}{unit}" : no;
                sb.AppendLine($"{LocalizedStrings.cfs(19627)}{supportLayerHeight}");

                // 高级选项
                sb.AppendLine(LocalizedStrings.cfs(19588));
                // Boolean options are rendered with the cached yes/no texts, so every flag in this
                // section reads the same way.
                sb.AppendLine($"{LocalizedStrings.cfs(19600)}{(IsBuildOnBuildplateOnly ? yes : no)}");
                sb.AppendLine($"{LocalizedStrings.cfs(19823)}{(IsStrong ? yes : no)}");
                sb.AppendLine($"{LocalizedStrings.cfs(19779)}{SupportDensity.ToString(LocalizedStrings.cfs(19805))}");
                sb.AppendLine($"{LocalizedStrings.cfs(19956)}{(EnableOptimization ? yes : no)}");
                sb.AppendLine($"{LocalizedStrings.cfs(19930)}{(EnableMerging ? yes : no)}");
                sb.AppendLine($"{LocalizedStrings.cfs(19892)}{(EnablePruning ? yes : no)}");

                // 性能参数
                sb.AppendLine(LocalizedStrings.cfs(19852));
                // A thread count of zero is shown as a separate localized label instead of the
                // digit 0, and any other count, including a negative one, is printed as it is.
                string threadCount = ParallelThreadCount == 0 ? LocalizedStrings.cfs(20082) : ParallelThreadCount.ToString();
                sb.AppendLine($"{LocalizedStrings.cfs(20067)}{threadCount}");
                sb.AppendLine($"{LocalizedStrings.cfs(20091)}{(EnableParallel ? yes : no)}");
                sb.AppendLine($"{LocalizedStrings.cfs(20042)}{CacheSizeLimit}{LocalizedStrings.cfs(20057)}");

                // 验证结果
                ValidationResult validation = ValidateConfig();
                // Errors are listed only when IsValid is false, and because IsValid is a separate
                // flag, errors held by a result marked valid would not be printed.
                if (!validation.IsValid)
                {
                    sb.AppendLine(LocalizedStrings.cfs(20005));
                    foreach (string error in validation.ErrorMessages)
                    {
                        sb.AppendLine($"{LocalizedStrings.cfs(20026)}{error}");
                    }
                }
                // Warnings are printed whether or not the configuration is valid, and this check
                // gives the same answer as validation.HasWarnings.
                if (validation.WarningMessages.Any())
                {
                    sb.AppendLine(LocalizedStrings.cfs(19971));
                    foreach (string warning in validation.WarningMessages)
                    {
                        sb.AppendLine($"{LocalizedStrings.cfs(19992)}{warning}");
                    }
                }

                // 半径计算示例
                string radiusFormat = LocalizedStrings.cfs(20152);
                sb.AppendLine(LocalizedStrings.cfs(20212));
                // Sample radii are computed for heights 10 and 20, and a third line reports the
                // result of CalculateMaxHeightForRadius for BaseRadius. Each value is formatted
                // with one shared format string and followed by the unit text.
                sb.AppendLine($"{LocalizedStrings.cfs(20170)}{CalculateRadiusAtHeight(10d).ToString(radiusFormat)}{unit}");
                sb.AppendLine($"{LocalizedStrings.cfs(20276)}{CalculateRadiusAtHeight(20d).ToString(radiusFormat)}{unit}");
                sb.AppendLine($"{LocalizedStrings.cfs(20440)}{CalculateMaxHeightForRadius(BaseRadius).ToString(radiusFormat)}{unit}");
                // The closing line is a localized prefix followed by forty equals signs.
                sb.AppendLine(LocalizedStrings.cfs(20376) + new string('=', 40));

                return sb.ToString();
            }

            /// <summary>
            /// Returning the summary means string interpolation or concatenation of a configuration
            /// shows the same short text as GetSummary.
            /// </summary>
            public override string ToString()
            {
                return GetSummary();
            }

            /// <summary>
            /// 配置验证结果内部类
            /// </summary>
            public partial class ValidationResult
            {
                /// <summary>
                /// This is the backing field for IsValid, and it is stored on its own rather than
                /// derived from the message lists.
                /// </summary>
                private bool validFlag;

                /// <summary>
                /// 获取或设置配置是否有效
                /// </summary>
                public bool IsValid
                {
                    get => validFlag;
                    set => validFlag = value;
                }
                
                /// <summary>
                /// 获取或设置错误消息列表
                /// 包含所有导致配置无效的错误
                /// </summary>
                public List<string> ErrorMessages
                {
                    // The setter replaces the whole list, so a caller still holding the previous
                    // list no longer shares it with this result.
                    get => errorMessageList;
                    set => errorMessageList = value;
                }
                
                /// <summary>
                /// 获取或设置警告消息列表
                /// 包含可能影响打印质量的警告
                /// </summary>
                public List<string> WarningMessages
                {
                    // As with ErrorMessages, assigning here swaps the list object instead of
                    // copying its entries into the existing list.
                    get => pendingWarnings;
                    set => pendingWarnings = value;
                }

                /// <summary>
                /// 获取是否有警告消息
                /// </summary>
                public bool HasWarnings => WarningMessages.Any();
                
                /// <summary>
                /// 获取是否有错误消息
                /// </summary>
                public bool HasErrors => ErrorMessages.Any();
            }
            #endregion
        }
    }
}
