/*
 * Holds the settings for support generation. OverhangDetectionConfig keeps overhang thresholds in
 * millimetres and derives micron, radian and layer-count values from them. SupportConfig and
 * TreeSupportConfig hold branch settings and derive how far a branch may shift per layer as
 * tan(angle) × layer height × wall count. GeometryUtils gathers small helpers: a DelegateCache of
 * point-list checks, coordinate selectors and converters, small mutable holder classes, and the
 * ApplySafetyOffset and Side enums. Derived properties are recomputed on every read, so a changed
 * setting takes effect at once with no refresh call.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

// ReSharper disable IdentifierTypo

using IntPoint64 = MSClipperLib.IntPoint;

namespace Cyrinia.EntityFiller;

public static partial class SupportHelper
{
	public static partial class GeometryUtils
	{
		/// <summary>
		/// Pairs a set of static delegate fields with instance methods whose signatures match them.
		/// Many methods share the same body, so each returns exactly what its code computes,
		/// whatever its name suggests.
		/// </summary>
		[Serializable]
		internal sealed class DelegateCache
		{
			/// <summary>
			/// Single shared receiver: the checks below are instance methods, so an instance is
			/// needed to bind them to the static delegate fields.
			/// </summary>
			public static readonly DelegateCache Instance = new DelegateCache();

			/// <summary>
			/// Static delegate slots share one value across the whole process, so assigning one
			/// changes it for every caller.
			/// </summary>
			public static Func<List<IntPoint64>, bool> HasEnoughVertices;

			public static Func<List<IntPoint64>, bool> IsNonDegenerateOutline;

			public static Func<List<IntPoint64>, bool> IsNonDegenerateHole;

			public static Func<List<IntPoint64>, bool> IsSimpleLoop;

			public static Func<List<IntPoint64>, bool> IsConvexCandidate;

			public static Func<IntPoint64, Point2D> ToPoint2D;

			public static Func<List<IntPoint64>, bool> IsOutlineValid;

			public static Predicate<List<IntPoint64>> CanBeSimplified;

			public static Predicate<List<IntPoint64>> CanBeCleaned;

			public static Func<IntPoint64, long> GetXValueFunc;

			public static Func<IntPoint64, long> GetYValueFunc;

			public static Func<IntPoint64, long> GetXValueAlt;

			public static Func<IntPoint64, long> GetYValueAlt;

			public static Func<List<IntPoint64>, List<Point2D>> ToPoint2DList;

			public static Func<List<Point2D>, List<IntPoint64>> ToIntPointList;

			public static Func<List<IntPoint64>, bool> IsPolygonFilled;

			public static Func<List<IntPoint64>, bool> IsPolygonOpen;

			public static Func<List<IntPoint64>, bool> IsPolygonReversed;

			public static Func<List<IntPoint64>, bool> IsPolygonBounded;

			public static Func<List<IntPoint64>, bool> IsPolygonRing;

			public static Func<List<IntPoint64>, bool> IsPolygonSmooth;

			public static Func<List<IntPoint64>, bool> IsPolygonConvex;

			public static Func<IntPoint64, long> GetXOrigin;

			public static Func<IntPoint64, long> GetYOrigin;

			public static Func<IntPoint64, long> GetXExtent;

			public static Func<IntPoint64, long> GetYExtent;

			public static Func<List<IntPoint64>, IEnumerable<IntPoint64>> AsEnumerableFunc;

			public static Comparison<(IntPoint64 point, double lvalue)> ComparePointDistance;

			public static Func<List<IntPoint64>, bool> IsPolygonPlanar;

			public static Func<(IntPoint64 point, double lvalue), (IntPoint64 point, double lvalue)> CloneTupleFunc;

			public static Comparison<(IntPoint64 point, double lvalue)> CompareTupleDistance;

			public static Func<IntPoint64, IntPoint64> CopyPoint;

			public static Func<IntPoint64, IntPoint64> ClonePoint;

			public static Func<List<IntPoint64>, IEnumerable<IntPoint64>> AsEnumerableCopy;

			/// <summary>
			/// Returns false for a null list and for fewer than three points. A two-point segment
			/// gives false; a triangle gives true.
			/// </summary>
			internal bool IsVertexCountValid(List<IntPoint64> a)
			{
				var notNull = a == null ? 0 : 1;
				return notNull != 0 && a.Count >= 3;
			}

			internal bool IsTriangleOrLarger(List<IntPoint64> a)
			{
				var isNull = a != null ? 0 : 1;
				return isNull == 0 && a.Count >= 3;
			}

			/// <summary>
			/// Same test as the methods above: true only for a non-null list of at least three
			/// points.
			/// </summary>
			internal bool HasAtLeastThreeVertices(List<IntPoint64> a)
			{
				var isNull = a != null ? 0 : 1;
				return isNull == 0 && a.Count >= 3;
			}

			internal bool HasAtLeastThreeEdges(List<IntPoint64> a)
			{
				var isNull = a != null ? 0 : 1;
				return isNull == 0 && a.Count >= 3;
			}

			internal bool HasAtLeastThreePoints(List<IntPoint64> a)
			{
				var isNull = a != null ? 0 : 1;
				return isNull == 0 && a.Count >= 3;
			}

			internal Point2D WrapAsPoint2D(IntPoint64 a)
			{
				return new Point2D(a);
			}

			internal bool HasEnoughPoints(List<IntPoint64> a)
			{
				var isNull = a != null ? 0 : 1;
				return isNull == 0 && a.Count >= 3;
			}

			/// <summary>
			/// Unlike the count checks, this does not guard against null, so a null list throws
			/// NullReferenceException.
			/// </summary>
			internal bool IsEmptyPath(List<IntPoint64> a)
			{
				return a.Count == 0;
			}

			internal bool IsEmptyLoop(List<IntPoint64> a)
			{
				return a.Count == 0;
			}

			/// <summary>
			/// The X and Y selectors return the raw long coordinate with no scaling or conversion.
			/// </summary>
			internal long GetXCoordinate(IntPoint64 a)
			{
				return a.X;
			}

			internal long GetXOfVertex(IntPoint64 a)
			{
				return a.X;
			}

			internal long GetYCoordinate(IntPoint64 a)
			{
				return a.Y;
			}

			internal long GetYOfVertex(IntPoint64 a)
			{
				return a.Y;
			}

			/// <summary>
			/// Delegates to FromIntPoints, so its handling of empty or null lists is whatever that
			/// method does.
			/// </summary>
			internal List<Point2D> ToPoint2DPath(List<IntPoint64> a)
			{
				return FromIntPoints(a);
			}

			internal List<IntPoint64> ToIntPointPath(List<Point2D> a)
			{
				return ToIntPoints(a);
			}

			/// <summary>
			/// Despite the differing names, this and the following Has*Vertices methods all apply
			/// the same three-point minimum. A four-point list passes HasNonaVertices too.
			/// </summary>
			internal bool HasTriangleVertices(List<IntPoint64> a)
			{
				var isNull = a != null ? 0 : 1;
				return isNull == 0 && a.Count >= 3;
			}

			internal bool HasQuadVertices(List<IntPoint64> a)
			{
				var isNull = a != null ? 0 : 1;
				return isNull == 0 && a.Count >= 3;
			}

			internal bool HasPentaVertices(List<IntPoint64> a)
			{
				var isNull = a != null ? 0 : 1;
				return isNull == 0 && a.Count >= 3;
			}

			internal bool HasHexVertices(List<IntPoint64> a)
			{
				var isNull = a != null ? 0 : 1;
				return isNull == 0 && a.Count >= 3;
			}

			internal bool HasSeptVertices(List<IntPoint64> a)
			{
				var isNull = a != null ? 0 : 1;
				return isNull == 0 && a.Count >= 3;
			}

			internal bool HasOctVertices(List<IntPoint64> a)
			{
				var isNull = a != null ? 0 : 1;
				return isNull == 0 && a.Count >= 3;
			}

			internal bool HasNonaVertices(List<IntPoint64> a)
			{
				var isNull = a != null ? 0 : 1;
				return isNull == 0 && a.Count >= 3;
			}

			internal long SelectX(IntPoint64 a)
			{
				return a.X;
			}

			internal long SelectY(IntPoint64 a)
			{
				return a.Y;
			}

			internal long SelectXAlt(IntPoint64 a)
			{
				return a.X;
			}

			internal long SelectYAlt(IntPoint64 a)
			{
				return a.Y;
			}

			/// <summary>
			/// Returns the same list typed as IEnumerable, with no copy made, so later changes to
			/// the list show through it.
			/// </summary>
			internal IEnumerable<IntPoint64> AsEnumerable(List<IntPoint64> a)
			{
				return a;
			}

			/// <summary>
			/// Orders ascending by lvalue alone, ignoring the point. For example, 1.5 against 2.0
			/// gives a negative result. double.CompareTo places NaN before every number.
			/// </summary>
			internal int CompareTupleByDistance((IntPoint64 point, double lvalue) a, (IntPoint64 point, double lvalue) b)
			{
				return a.lvalue.CompareTo(b.lvalue);
			}

			/// <summary>
			/// Needs only two points, so unlike the three-point checks it accepts a bare segment. A
			/// null list throws.
			/// </summary>
			internal bool HasAtLeastTwoPoints(List<IntPoint64> a)
			{
				return a.Count >= 2;
			}

			/// <summary>
			/// Builds a new tuple from the same point and lvalue.
			/// </summary>
			internal (IntPoint64 point, double lvalue) CloneTuple((IntPoint64 point, double lvalue) a)
			{
				return (a.point, a.lvalue);
			}

			/// <summary>
			/// Same ordering as CompareTupleByDistance: ascending by lvalue.
			/// </summary>
			internal int CompareWeightedPoints((IntPoint64 point, double lvalue) a, (IntPoint64 point, double lvalue) b)
			{
				return a.lvalue.CompareTo(b.lvalue);
			}

			/// <summary>
			/// Keeps X and Y and passes 0 as the third constructor argument.
			/// </summary>
			internal IntPoint64 ClonePointWithZero(IntPoint64 a)
			{
				return new IntPoint64(a.X, a.Y, 0);
			}

			internal IntPoint64 CopyPointWithZero(IntPoint64 a)
			{
				return new IntPoint64(a.X, a.Y, 0);
			}

			internal IEnumerable<IntPoint64> AsEnumerableAlt(List<IntPoint64> a)
			{
				return a;
			}
		}

		/// <summary>
		/// Small mutable holders bundle a value or two into one reference object that several calls
		/// can read and update.
		/// </summary>
		internal sealed class PointHolder
		{
			public Point2D Point;
		}

		internal sealed class ScaleContext
		{
			public double Threshold;
		}

		internal sealed class RotationContext
		{
			public Point2D Origin;

			public double SizeX;

			public double SizeY;
		}

		internal sealed class OffsetContext
		{
			public long Offset;
		}

		internal sealed class DistancePointHolder
		{
			public double Distance2;

			public IntPoint64 Vertex;
		}

		internal sealed class BoundsHolder
		{
			public double Margin;

			public BoundingBox2D Bounds;
		}

		/// <summary>
		/// Delegate slots for converting between the two point types and validating a path. They
		/// start null.
		/// </summary>
		internal static class ConverterCache
		{
			public static Func<Point2D, IntPoint64> ToIntPointFunc;

			public static Func<IntPoint64, Point2D> ToPoint2DFunc;

			public static Func<List<IntPoint64>, bool> IsValidPath;
		}

		/// <summary>
		/// LayoutKind.Auto lets the runtime choose the field layout, so this struct must not be
		/// passed where a fixed layout is needed.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		internal struct BoundsStruct
		{
			public BoundingBox2D Bounds;
		}

		/// <summary>
		/// Two-state switch used in place of a bool so call sites read as No or Yes.
		/// </summary>
		public enum ApplySafetyOffset
		{
			No,
			Yes
		}

		/// 边界位掩码，取值为 2 的幂，可用位运算组合
		public enum Side
		{
			/// <summary>
			/// Combine sides with |: Left | Bottom is 5, and (side &amp; Side.Bottom) != 0 tests
			/// for Bottom.
			/// </summary>
			None = 0,
			Left = 1,
			Right = 2,
			Bottom = 4,
			Top = 8
		}
	}

	/// <summary>
	///     悬挂检测配置
	/// </summary>
	public class OverhangDetectionConfig
	{
		/// <summary>
		/// Defaults are in millimetres. The *Microns properties below multiply by 1000 and truncate
		/// toward zero with a long cast.
		/// </summary>
		private double extrusionWidth = 0.4;

		private double layerHeight = 0.2;

		private double maxBridgeLength = 5.0;

		private double radiusSampleResolution = 0.1;

		private bool detectSharpTails = true;

		private double areaThreshWellSupported = 36.0;

		private double lengthThreshWellSupported = 6.0;

		private double lengthThreshSmallOverhang = 2.0;

		private double sharpTailMaxSupportHeight = 16.0;

		private double supportTreeTipDiameter = 0.8;

		private double supportThresholdAngle = 30.0;

		/// <summary>
		/// These three start false or zero: critical-regions-only off, no small-overhang removal,
		/// no forced layers.
		/// </summary>
		private bool supportCriticalRegionsOnly;

		private bool removeSmallOverhangs;

		private int enforceSupportLayers;

		/// <summary>
		///     拉伸宽度（mm），即打印XY轴方向宽度 [默认: 0.4mm]
		/// </summary>
		public double ExtrusionWidth
		{
			get => extrusionWidth;
			set => extrusionWidth = value;
		}

		/// <summary>
		///     层高（mm），即打印Z轴方向高度 [默认: 0.2mm]
		/// </summary>
		public double LayerHeight
		{
			get => layerHeight;
			set => layerHeight = value;
		}

		/// <summary>
		///     最大悬空桥长度（mm），0 表示所有悬空区域都激支撑 [默认: 5mm]
		/// </summary>
		public double MaxBridgeLength
		{
			get => maxBridgeLength;
			set => maxBridgeLength = value;
		}

		/// <summary>
		///     采样分辨率（mm），影响小悬空区域的检测灵敏度 [默认: 0.1mm] （更小的值更灵敏）
		/// </summary>
		public double RadiusSampleResolution
		{
			get => radiusSampleResolution;
			set => radiusSampleResolution = value;
		}

		// 以微米为单位的计算值

		public long ExtrusionWidthMicrons => (long)(ExtrusionWidth * 1000.0);
		/// <summary>
		/// For example, the 0.2 mm default becomes 200 microns.
		/// </summary>
		public long LayerHeightMicrons => (long)(LayerHeight * 1000.0);
		public long MaxBridgeLengthMicrons => (long)(MaxBridgeLength * 1000.0);
		public long RadiusSampleResolutionMicrons => (long)(RadiusSampleResolution * 1000.0);

		// 派生属性

		/// <summary>
		///     如果 MaxBridgeLength &gt; 0，则这是最后的假设（不激支撑）
		/// </summary>
		public bool BridgeNoSupport => MaxBridgeLength > 0;

		/// <summary>
		///     概念：只激活临界区域
		/// </summary>
		public bool SupportCriticalRegionsOnly
		{
			get => supportCriticalRegionsOnly;
			set => supportCriticalRegionsOnly = value;
		}

		/// <summary>
		///     运算：清理和激活小的悬空区域
		/// </summary>
		public bool RemoveSmallOverhangs
		{
			get => removeSmallOverhangs;
			set => removeSmallOverhangs = value;
		}

		/// <summary>
		///     运算：检测较长的末端，只部分激活
		/// </summary>
		public bool DetectSharpTails
		{
			get => detectSharpTails;
			set => detectSharpTails = value;
		}

		/// <summary>
		///     运算：必须有几层支撑（不考虑悬空）
		/// </summary>
		public int EnforceSupportLayers
		{
			get => enforceSupportLayers;
			set => enforceSupportLayers = value;
		}

		//以下是调整参数（默认值看上面）

		/// <summary>
		///     几何级别：阈值区域被认为是稳定的 (area_threshold_well_supported) mm²
		/// </summary>
		public double AreaThreshWellSupported
		{
			get => areaThreshWellSupported;
			set => areaThreshWellSupported = value;
		}

		/// <summary>
		///     几何级别：阈值长度被认为是稳定的 (length_threshold_well_supported) mm
		/// </summary>
		public double LengthThreshWellSupported
		{
			get => lengthThreshWellSupported;
			set => lengthThreshWellSupported = value;
		}

		/// <summary>
		///     几何级别：阈值长度被认为是小悬空 (length_threshold_small_overhang) mm
		/// </summary>
		public double LengthThreshSmallOverhang
		{
			get => lengthThreshSmallOverhang;
			set => lengthThreshSmallOverhang = value;
		}

		/// <summary>
		///     最大尖部几何高度 (sharp_tail_max_support_height) mm
		/// </summary>
		public double SharpTailMaxSupportHeight
		{
			get => sharpTailMaxSupportHeight;
			set => sharpTailMaxSupportHeight = value;
		}

		public double SupportTreeTipDiameter
		{
			get => supportTreeTipDiameter;
			set => supportTreeTipDiameter = value;
		}

		// 几何形状值（以微米为单位）

		public long AreaThreshWellSupportedMicrons => (long)(AreaThreshWellSupported * 1000.0 * 1000.0);
		/// <summary>
		/// Area uses 1000 × 1000 because it is in mm². The default 36 mm² becomes 36,000,000 µm².
		/// </summary>
		public long LengthThreshWellSupportedMicrons => (long)(LengthThreshWellSupported * 1000.0);
		public long LengthThreshSmallOverhangMicrons => (long)(LengthThreshSmallOverhang * 1000.0);
		public long SharpTailMaxSupportHeightMicrons => (long)(SharpTailMaxSupportHeight * 1000.0);
		public long SupportTreeTipDiameterMicrons => (long)(SupportTreeTipDiameter * 1000.0);

		/// <summary>
		/// Derived from extrusion width, not set directly. The 0.4 mm default gives 2.5 × 400 =
		/// 1000 microns.
		/// </summary>
		public long RadiusThreshSmallOverhangMicrons => (long)(2.5 * ExtrusionWidthMicrons);

		/// <summary>
		/// Uses the tip diameter directly, so the 0.8 mm default gives an 800-micron offset.
		/// </summary>
		public long EnforcerOverhangOffsetMicrons => SupportTreeTipDiameterMicrons;

		/// <summary>
		///     悬空检测阈值角度（度）（阈值角度，不是激活角度）
		/// </summary>
		public double SupportThresholdAngle
		{
			get => supportThresholdAngle;
			// Clamps into [1, 89], so 0 becomes 1 and 95 becomes 89. ThresholdRad then adds one
			// more degree before converting, so 30° yields 31° ≈ 0.541 rad. ThreshLayersBelow is
			// 10 mm divided by layer height, truncated (0.25 mm gives 40), or 50 when layer height
			// is not positive.
			set => supportThresholdAngle = Math.Clamp(value, 1.0, 89.0);
		}

		/// <summary>
		///     弧度制悬空阈值角度
		/// </summary>
		public double ThresholdRad => (SupportThresholdAngle + 1.0) * Math.PI / 180.0;

		/// <summary>
		///     小悬空区域结合的层数
		/// </summary>
		public int ThreshLayersBelow => LayerHeight > 0 ? (int)(10.0 / LayerHeight) : 50;

		/// <summary>
		///     验证配置是否合理
		/// </summary>
		public bool IsValid()
		{
			// The setter clamps the angle and this class has no other writer, so the angle checks
			// cannot fail. Validity therefore depends on extrusion width, layer height and tip
			// diameter being positive. MaxBridgeLength is not checked; a negative value just makes
			// BridgeNoSupport false.
			return ExtrusionWidth > 0 && LayerHeight > 0 &&
				SupportThresholdAngle > 0 && SupportThresholdAngle < 90 &&
				SupportTreeTipDiameter > 0;
		}

		/// <summary>
		///     返回配置的字符串表示
		/// </summary>
		public override string ToString()
		{
			return
				$"OverhangDetectionConfig {{ ExtrusionWidth: {ExtrusionWidth}, LayerHeight: {LayerHeight}, SupportThresholdAngle: {SupportThresholdAngle}, MaxBridgeLength: {MaxBridgeLength} }}";
		}
	}

	/// <summary>
	///     自动支撑配置 —— 控制分层支撑规划的所有核心参数
	/// </summary>
	public class SupportConfig
	{
		/// <summary>
		/// An instance made with new SupportConfig() starts with every field at zero or false. The
		/// Default property builds a fresh instance with standard values on every read, so editing
		/// one copy never changes another.
		/// </summary>
		private float layerHeight;

		private float supportExtrusionWidth;

		private double treeSupportBranchAngle;

		private int treeSupportWallCount;

		private float baseRadius;

		private float radiusSampleResolution;

		private float diameterAngleScaleFactor;

		private float minBranchRadius;

		private float mergeRadius;

		private float avoidanceMargin;

		private bool supportOnBuildPlateOnly;

		private int supportInterfaceTopLayers;

		public float LayerHeight
		{
			get => layerHeight;
			set => layerHeight = value;
		}

		public float SupportExtrusionWidth
		{
			get => supportExtrusionWidth;
			set => supportExtrusionWidth = value;
		}

		public double TreeSupportBranchAngle
		{
			get => treeSupportBranchAngle;
			set => treeSupportBranchAngle = value;
		}

		public int TreeSupportWallCount
		{
			get => treeSupportWallCount;
			set => treeSupportWallCount = value;
		}

		public float BaseRadius
		{
			get => baseRadius;
			set => baseRadius = value;
		}

		public float RadiusSampleResolution
		{
			get => radiusSampleResolution;
			set => radiusSampleResolution = value;
		}

		public float DiameterAngleScaleFactor
		{
			get => diameterAngleScaleFactor;
			set => diameterAngleScaleFactor = value;
		}

		public float MinBranchRadius
		{
			get => minBranchRadius;
			set => minBranchRadius = value;
		}

		public float MergeRadius
		{
			get => mergeRadius;
			set => mergeRadius = value;
		}

		public float AvoidanceMargin
		{
			get => avoidanceMargin;
			set => avoidanceMargin = value;
		}

		public bool SupportOnBuildPlateOnly
		{
			get => supportOnBuildPlateOnly;
			set => supportOnBuildPlateOnly = value;
		}

		public int SupportInterfaceTopLayers
		{
			get => supportInterfaceTopLayers;
			set => supportInterfaceTopLayers = value;
		}

		/// <summary>
		/// Converts the degree setting to radians on every read. 40° is about 0.698 rad.
		/// </summary>
		public double BranchAngleRadians => TreeSupportBranchAngle * Math.PI / 180.0;

		public double TanAngle => Math.Tan(BranchAngleRadians);

		/// <summary>
		///     核心参数：经过角度要求计算的最大移动距离
		///     tan(角度) × 层高 × 墙数量
		/// </summary>
		public float MaxMoveDistance
		{
			get
			{
				// An angle of 90° or more would make tan infinite or wrap round, so float.MaxValue
				// is returned instead, meaning no limit on movement.
				if (!(BranchAngleRadians < Math.PI / 2))
					return float.MaxValue;

				// With the defaults, tan(40°) ≈ 0.839 times 0.2 mm gives about 0.168 mm per layer.
				var baseDistance = TanAngle * LayerHeight;
				// A wall count of zero or below is treated as one, so the distance never collapses
				// to zero from the wall factor. Two walls double it.
				var wallDistance = baseDistance * Math.Max(1, TreeSupportWallCount);
				return (float)wallDistance;
			}
		}

		/// <summary>
		///     使用标准参数的默认配置
		/// </summary>
		public static SupportConfig Default => new SupportConfig
		{
			LayerHeight = 0.2f,
			SupportExtrusionWidth = 0.4f,
			TreeSupportBranchAngle = 40.0,
			TreeSupportWallCount = 1,
			BaseRadius = 2.5f,
			RadiusSampleResolution = 0.1f,
			DiameterAngleScaleFactor = 1.0f,
			MinBranchRadius = 0.5f,
			MergeRadius = 0.3f,
			AvoidanceMargin = 0.35f,
			SupportOnBuildPlateOnly = false,
			SupportInterfaceTopLayers = 3
		};
	}

	/// <summary>
	///     树状支撑配置参数
	/// </summary>
	public partial class TreeSupportConfig : ICloneable
	{
		/// <summary>
		/// Partial class: these fields hold only the settings declared here. Most properties below
		/// read and write fields with other names, such as the default* fields, so two properties
		/// that share a field share a value.
		/// </summary>
		private bool hasRaft;

		private bool forceTipToRoof;

		private double supportExpansion;

		private double patternAngleDegree;

		private bool solubleInterfaceEnabled;

		private bool autoSupportEnabled;

		private bool strongSupportFlag;

		private int autoSupportLayerCount;

		private double? autoSupportAngleOverride;

		/// <summary>
		///     支撑区域与物体边界单位距离
		/// </summary>
		public double TreeBrimWidth
		{
			// Reads and writes defaultFirstLayerExpansion.
			get => defaultFirstLayerExpansion;
			set => defaultFirstLayerExpansion = value;
		}

		/// <summary>
		///     是否启用Raft底座
		/// </summary>
		public bool HasRaft
		{
			get => hasRaft;
			set => hasRaft = value;
		}

		/// <summary>
		///     支撑速度（毫米/秒）
		/// </summary>
		public double SupportSpeedMMPerSec
		{
			// Reads and writes defaultSupportAngle.
			get => defaultSupportAngle;
			set => defaultSupportAngle = value;
		}

		/// <summary>
		///     半径采样分辨率（毫米）
		/// </summary>
		public double RadiusSampleResolutionMM
		{
			get => defaultLayerHeight;
			set => defaultLayerHeight = value;
		}

		/// <summary>
		///     顶层端层数量
		/// </summary>
		public int TipLayers
		{
			get => defaultRadiusSteps;
			set => defaultRadiusSteps = value;
		}

		/// <summary>
		///     最大移动距离的平方，用于快速比较
		/// </summary>
		public double MaxMoveDistanceSquared => MaxMoveDistance * MaxMoveDistance;

		/// <summary>
		///     角度的正切值
		/// </summary>
		public double TanAngle => Math.Tan(SupportAngleDegree * Math.PI / 180.0);

		/// <summary>
		///     计算得到的最大移动距离（基于角度和层高）
		///     公式: tan角度 * 层高 * 墙数量
		/// </summary>
		public double CalculatedMaxMoveDistance
		{
			get
			{
				// Same formula as SupportConfig.MaxMoveDistance but in double, with
				// double.MaxValue for 90° and above. TanAngle uses the same conversion, so 45°
				// gives a tangent of 1.
				var angleRadians = SupportAngleDegree * Math.PI / 180.0;
				if (!(angleRadians < Math.PI / 2))
					return double.MaxValue;

				// Uses the LayerHeight property, which is stored in defaultXyDistance.
				var baseDistance = Math.Tan(angleRadians) * LayerHeight;
				// WallCount below one counts as one. At 45° with a 0.2 mm layer and three walls,
				// this gives 1 × 0.2 × 3 = 0.6 mm.
				var wallDistance = baseDistance * Math.Max(1, WallCount);
				return wallDistance;
			}
		}

		/// <summary>
		///     是否强制顶端结束于 (roof)
		/// </summary>
		public bool ForceTipToRoof
		{
			get => forceTipToRoof;
			set => forceTipToRoof = value;
		}

		/// <summary>
		///     层高（毫米）
		/// </summary>
		public double LayerHeight
		{
			get => defaultXyDistance;
			set => defaultXyDistance = value;
		}

		/// <summary>
		///     支撑挤出宽度（毫米）
		/// </summary>
		public double SupportExtrusionWidth
		{
			get => defaultExtrusionWidth;
			set => defaultExtrusionWidth = value;
		}

		/// <summary>
		///     支撑角度（度）
		/// </summary>
		public double SupportAngleDegree
		{
			get => defaultPatternAngle;
			set => defaultPatternAngle = value;
		}

		/// <summary>
		///     树枝角度（度）（与 SupportAngleDegree 同义）
		/// </summary>
		public double BranchAngleDegree
		{
			// Alias with no storage of its own: setting either this or SupportAngleDegree changes
			// both.
			get => SupportAngleDegree;
			set => SupportAngleDegree = value;
		}

		/// <summary>
		///     XY方向的支撑距离
		/// </summary>
		public double XYDistance
		{
			get => defaultWallLineWidth;
			set => defaultWallLineWidth = value;
		}

		/// <summary>
		///     支撑扩张距离
		/// </summary>
		public double SupportExpansion
		{
			get => supportExpansion;
			set => supportExpansion = value;
		}

		/// <summary>
		///     躲避距离
		/// </summary>
		public double AvoidDistance
		{
			get => avoidDistance;
			set => avoidDistance = value;
		}

		/// <summary>
		///     底层扩张距离
		/// </summary>
		public double FirstLayerExpansionMM
		{
			get => defaultMaxBridgeLength;
			set => defaultMaxBridgeLength = value;
		}

		/// <summary>
		///     支撑与物体外壳的间隙距离
		/// </summary>
		public double SupportToObjectShellGapMM
		{
			get => defaultContactLayerGap;
			set => defaultContactLayerGap = value;
		}

		/// <summary>
		///     支撑纹理模式角度（度）
		/// </summary>
		public double PatternAngleDegree
		{
			get => patternAngleDegree;
			set => patternAngleDegree = value;
		}

		public double MinRadius
		{
			get => defaultPointSpread;
			set => defaultPointSpread = value;
		}

		public double TipRadiusMM
		{
			// Alias of MinRadius, which is stored in defaultPointSpread, so the two always hold
			// the same value.
			get => MinRadius;
			set => MinRadius = value;
		}
	}
}
