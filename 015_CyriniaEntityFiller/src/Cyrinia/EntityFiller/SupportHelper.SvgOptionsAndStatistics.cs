/*
 * Holds the settings for drawing support regions as SVG, plus data holders for support area
 * figures per layer and for the whole model. SvgExportOptions keeps each setting in a private
 * field behind a plain property, so defaults live only in the field initializers and any value can
 * be assigned without a check. Callers can use IsValid to test the numeric subset before use, and
 * GetEffectiveScaleFactor combines the two scale settings into one multiplier.
 * SupportAreaStatistics and LayerSupportStatistics hold no logic: every count, total and average
 * is assigned from outside, and the aggregate keeps the per-layer records in a list.
 */
using System.Collections.Generic;

namespace Cyrinia.EntityFiller;

public static partial class SupportHelper
{
	// ═══════════════════════════════════════════════════════════════
	// SVG 导出配置类
	// ═══════════════════════════════════════════════════════════════

	/// <summary>
	/// SVG 导出选项配置类
	/// </summary>
	public class SvgExportOptions
	{
		/// <summary>
		/// Base multiplier, which GetEffectiveScaleFactor multiplies by additionalScale, so with
		/// the defaults 0.01 × 1.0 the effective factor is 0.01.
		/// </summary>
		private double scaleFactor = 0.01; // x.y mm == x×y px
		/// <summary>
		/// Must stay above zero for IsValid to pass; setting it to 2.0 doubles the effective factor
		/// to 0.02 while the base stays unchanged.
		/// </summary>
		private double additionalScale = 1.0;     // 额外的用户缩放
		/// <summary>
		/// Both minimum sizes must be strictly positive for IsValid to pass; this class only stores
		/// them and does not apply them to any computed size.
		/// </summary>
		private double minSvgWidth = 800;  // 最小 SVG 宽度（像素）
		private double minSvgHeight = 600; // 最小 SVG 高度（像素）
		
		/// <summary>
		/// Colour strings are stored exactly as given; neither the setters nor IsValid check the
		/// hex form, so any text assigned here passes through unchanged.
		/// </summary>
		private string supportAreaColor = "#ff0000";  // 支撑区域颜色（红色）
		private string interfaceAreaColor = "#ff6600"; // 界面层支撑颜色（橙色）
		private string normalAreaColor = "#ff6c00"; // 正常区域颜色
		private string sharpTailsColor = "#0000ff"; // 尖锐支撑颜色（蓝色）
		private string cantileverAreaColor = "#ffff00"; // 悬垂区域颜色（黄色）
		private string backgroundColor = "#ffffff"; // 背景色（白色）
		private string modelOutlineColor = "#00ff00"; // 模型轮廓颜色（绿色）
		
		/// <summary>
		/// Only this opacity and the interface opacity are range-checked to 0..1 by IsValid.
		/// </summary>
		private double supportAreaOpacity = 0.7;      // 支撑区域透明度
		private double interfaceAreaOpacity = 0.8;    // 界面层支撑透明度
		/// <summary>
		/// IsValid accepts zero here but rejects a negative width.
		/// </summary>
		private double strokeWidth = 0.5;             // 边框宽度（像素）
		
		private bool showLayerSeparately = false;      // 是否分层显示
		/// <summary>
		/// IsValid does not check this count, so zero or negative values are accepted.
		/// </summary>
		private int maxLayersToShow = 10;             // 最大显示图层数
		private bool showBoundingBox = true;          // 是否显示边界框

		// 调试选项：显示支撑岛屿边界框
		private bool showDebugBorders = false;        // 是否显示调试边框
		
		// 网格点显示选项
		private bool showGridPoints = false;         // 是否显示网格点
		private string gridPointColor = "#0000ff";    // 网格点颜色（蓝色）
		private double gridPointRadius = 2.0;         // 网格点半径（像素）
		/// <summary>
		/// Grid point and contact point radii and opacities are outside IsValid, so values beyond
		/// 0..1 are not rejected there.
		/// </summary>
		private double gridPointOpacity = 0.6;         // 网格点透明度
		
		// 接触点显示选项
		private bool _showContactPoints = true;       // 是否显示接触点
		private string _contactPointColor = "#ff00ff";  // 接触点颜色（品红）
		private double _contactPointRadius = 3.0;      // 接触点半径（像素）
		private double _contactPointOpacity = 0.9;       // 接触点透明度

		#region [核心缩放和单位转换选项]

		/// <summary>缩放因子（x.y mm = x×y px），默认值 0.01</summary>
		public double ScaleFactor
		{
			get => scaleFactor;
			set => scaleFactor = value;
		}
		
		/// <summary>额外的用户缩放</summary>
		public double AdditionalScale
		{
			get => additionalScale;
			set => additionalScale = value;
		}

		/// <summary>最小 SVG 宽度（像素）</summary>
		public double MinSvgWidth
		{
			get => minSvgWidth;
			set => minSvgWidth = value;
		}
		
		/// <summary>最小 SVG 高度（像素）</summary>
		public double MinSvgHeight
		{
			get => minSvgHeight;
			set => minSvgHeight = value;
		}
		#endregion

		#region [颜色配置选项]
		/// <summary>支撑区域颜色（16进制格式）</summary>
		public string SupportAreaColor
		{
			get => supportAreaColor;
			set => supportAreaColor = value;
		}

		/// <summary>界面层支撑颜色（16进制格式）</summary>
		public string InterfaceAreaColor
		{
			get => interfaceAreaColor;
			set => interfaceAreaColor = value;
		}
		/// <summary>正常区域颜色（16进制格式）</summary>
		public string NormalAreaColor
		{
			get => normalAreaColor;
			set => normalAreaColor = value;
		}
		/// <summary>尖锐支撑颜色（16进制格式）</summary>
		public string SharpTailsColor
		{
			get => sharpTailsColor;
			set => sharpTailsColor = value;
		}
		/// <summary>悬垂区域颜色（16进制格式）</summary>
		public string CantileverAreaColor
		{
			get => cantileverAreaColor;
			set => cantileverAreaColor = value;
		}


		/// <summary>背景色（16进制格式）</summary>
		public string BackgroundColor
		{
			get => backgroundColor;
			set => backgroundColor = value;
		}

		/// <summary>模型轮廓颜色（16进制格式）</summary>
		public string ModelOutlineColor
		{
			get => modelOutlineColor;
			set => modelOutlineColor = value;
		}
		
		/// <summary>支撑区域透明度（0.0-1.0）</summary>
		public double SupportAreaOpacity
		{
			get => supportAreaOpacity;
			set => supportAreaOpacity = value;
		}

		/// <summary>界面层支撑透明度（0.0-1.0）</summary>
		public double InterfaceAreaOpacity
		{
			get => interfaceAreaOpacity;
			set => interfaceAreaOpacity = value;
		}

		/// <summary>边框宽度（像素）</summary>
		public double StrokeWidth
		{
			get => strokeWidth;
			set => strokeWidth = value;
		}
		#endregion

		#region [分层显示选项]

		/// <summary>是否分层显示</summary>
		public bool ShowLayerSeparately
		{
			get => showLayerSeparately;
			set => showLayerSeparately = value;
		}

		/// <summary>最大显示图层数</summary>
		public int MaxLayersToShow
		{
			get => maxLayersToShow;
			set => maxLayersToShow = value;
		}

		/// <summary>是否显示边界框（包围盒）</summary>
		public bool ShowBoundingBox
		{
			get => showBoundingBox;
			set => showBoundingBox = value;
		}

		/// <summary>是否显示调试边框（支撑岛屿边界框）</summary>
		public bool ShowDebugBorders
		{
			get => showDebugBorders;
			set => showDebugBorders = value;
		}

		/// <summary>是否显示网格点</summary>
		public bool ShowGridPoints
		{
			get => showGridPoints;
			set => showGridPoints = value;
		}
		/// <summary>网格点颜色（16进制格式）</summary>
		public string GridPointColor
		{
			get => gridPointColor;
			set => gridPointColor = value;
		}
		/// <summary>网格点半径（像素）</summary>
		public double GridPointRadius
		{
			get => gridPointRadius;
			set => gridPointRadius = value;
		}
		/// <summary>网格点透明度（0.0-1.0）</summary>
		public double GridPointOpacity
		{
			get => gridPointOpacity;
			set => gridPointOpacity = value;
		}

		/// <summary>是否显示接触点</summary>
		public bool ShowContactPoints
		{
			get => _showContactPoints;
			set => _showContactPoints = value;
		}
		/// <summary>接触点颜色（16进制格式）</summary>
		public string ContactPointColor
		{
			get => _contactPointColor;
			set => _contactPointColor = value;
		}
		/// <summary>接触点半径（像素）</summary>
		public double ContactPointRadius
		{
			get => _contactPointRadius;
			set => _contactPointRadius = value;
		}
		/// <summary>接触点透明度（0.0-1.0）</summary>
		public double ContactPointOpacity
		{
			get => _contactPointOpacity;
			set => _contactPointOpacity = value;
		}
		#endregion

		/// <summary>
		/// 获取有效缩放因子（基础缩放 × 额外缩放）
		/// </summary>
		public double GetEffectiveScaleFactor()
		{
			// Reads through the properties and returns their product, so defaults give 0.01; zero
			// or negative inputs are not caught here, which is why IsValid should be called first.
			return ScaleFactor * AdditionalScale;
		}

		/// <summary>
		/// 验证配置是否有效
		/// </summary>
		public bool IsValid()
		{
			// The && chain returns false at the first failing test; the opacity and stroke bounds
			// are inclusive while the scale and minimum-size bounds are strict, so StrokeWidth 0
			// passes but ScaleFactor 0 fails.
			return ScaleFactor > 0 && 
			       SupportAreaOpacity >= 0 && SupportAreaOpacity <= 1 &&
			       InterfaceAreaOpacity >= 0 && InterfaceAreaOpacity <= 1 &&
			       AdditionalScale > 0 &&
			       MinSvgWidth > 0 &&
			       MinSvgHeight > 0 &&
			       StrokeWidth >= 0;
		}

		/// <summary>
		/// Lists only the scale, minimum-size and layer settings; colours, opacities and point
		/// options are left out, so two option sets that differ only in colour print the same text.
		/// </summary>
		public override string ToString()
		{
			return $"ScaleFactor: {ScaleFactor}, AdditionalScale: {AdditionalScale}, MinSvgWidth: {MinSvgWidth}, MinSvgHeight: {MinSvgHeight}, ShowLayerSeparately: {ShowLayerSeparately}, MaxLayersToShow: {MaxLayersToShow}";
		}
	}
	// ═══════════════════════════════════════════════════════════════
	// 支撑面积统计数据结构
	// ═══════════════════════════════════════════════════════════════

	/// <summary>
	/// 支撑区域面积统计类（按图层分类）
	/// 统计正常支撑、界面层支撑、尖锐支撑、悬垂支撑的面积
	/// </summary>
	public class SupportAreaStatistics
	{
		/// <summary>
		/// Starts as an empty list so per-layer records can be added without assigning the property
		/// first; the setter replaces the whole list reference.
		/// </summary>
		private List<LayerSupportStatistics> layerStatistics = new();

		/// <summary>总图层数</summary>
		public int TotalLayers { get; set; }

		/// <summary>
		/// 所有图层的正常支撑层面积总和 (mm²)
		/// </summary>
		public double RegularSupportAreaMM2 { get; set; }

		/// <summary>
		/// 所有图层的界面层支撑面积总和 (mm²)
		/// </summary>
		public double InterfaceSupportAreaMM2 { get; set; }

		/// <summary>
		/// 所有图层的支撑面积总和 (mm²)
		/// </summary>
		public double TotalSupportAreaMM2 { get; set; }

		/// <summary>每层正常支撑层的平均面积 (mm²)</summary>
		public double AverageRegularAreaPerLayerMM2 { get; set; }
		
		/// <summary>每层界面层的平均面积 (mm²)</summary>
		public double AverageInterfaceAreaPerLayerMM2 { get; set; }
		
		/// <summary>每层支撑层的平均面积 (mm²)</summary>
		public double AverageTotalAreaPerLayerMM2 { get; set; }
		
		/// <summary>每个图层的详细统计</summary>
		public List<LayerSupportStatistics> LayerStatistics {
			// Returns the held list itself, so adding or removing through the getter changes this
			// object's contents directly.
			get => layerStatistics;
			set => layerStatistics = value;
		}

		/// <summary>正常支撑区域面积 (mm²)</summary>
		public double NormalAreaMM2 { get; set; }

		/// <summary>尖锐支撑区域面积 (mm²)</summary>
		public double SharpTailsAreaMM2 { get; set; }

		/// <summary>悬垂支撑区域面积 (mm²)</summary>
		public double CantileverAreaMM2	{ get; set; }
	}

	/// <summary>
	/// 单个图层的支撑统计信息
	/// </summary>
	public class LayerSupportStatistics
	{
		/// <summary>图层索引</summary>
		public int LayerIndex { get; set; }
		
		/// <summary>图层打印Z坐标 (mm)</summary>
		public double PrintZ { get; set; }

		/// <summary>正常支撑区域岛屿数量</summary>
		public int RegularIslandCount { get; set; }
		
		/// <summary>界面层支撑区域岛屿数量</summary>
		public int InterfaceIslandCount { get; set; }

		/// <summary>正常支撑面积 (mm²)</summary>
		public double RegularAreaMM2 { get; set; }
		
		/// <summary>界面层支撑面积 (mm²)</summary>
		public double InterfaceAreaMM2 { get; set; }
		
		/// <summary>正常支撑区域面积 (mm²)</summary>
		public double NormalAreaMM2 { get; set; }

		/// <summary>尖锐支撑区域面积 (mm²)</summary>
		public double SharpTailsAreaMM2 { get; set; }

		/// <summary>悬垂支撑区域面积 (mm²)</summary>
		public double CantileverAreaMM2	{ get; set; }		/// <summary>总支撑区域面积 (mm²)</summary>
		/// <summary>
		/// Like every other figure here, this is assigned by the caller; nothing in the class sums
		/// the category areas into it.
		/// </summary>
		public double TotalAreaMM2 { get; set; }
	}
}
