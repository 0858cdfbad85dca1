/*
 * Holds the working state of one micro layer: its geometry areas, masks, infill and inset lists,
 * infill angles and any spiral-vase extrusion paths. The constructor records the layer indices and
 * services, allocates empty collections, always creates a cellular infill producer and creates a
 * fiber producer only when the profile enables fiber infill. CreateAllAreas must run before
 * GetPrintLayer, because it fills AllArea, which GetPrintLayer passes to SplitByIslands to build
 * print islands. In spiral vase mode above the bottom layers, CreateAllAreas reduces each model
 * island to its largest contour and builds one sloped Inset0 path for it, which FindExtrusionPath
 * later returns.
 */
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.EntityFiller.Mask;
using Cyrinia.LayersStruct;
using Cyrinia.LayersStruct.PrintLayer;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Infill;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Inset;
using Cyrinia.Slicer;
using Cyrinia.SettingsDB.Models;
using MSClipperLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cyrinia.EntityFiller.MicroLayer;

public abstract partial class MicroLayerBase : IInfillAngles, ILayerEntity, IExtrusionPathProvider
{
	protected List<FullMask> _fullMasks;

	protected readonly List<List<List<IntPoint>>> _insetP0Gaps;

	protected const double MAX_GAP_WIDTH_COEFF = 1.6;

	protected const double MIN_GAP_WIDTH_COEFF = 0.2;

	protected const int SPLIT_ISLAND_MIN_DISTANCE = 10;

	protected const int SPLIT_ISLAND_MAX_DISTANCE = 1000;

	protected const int SPLIT_ISLAND_DISTANCE_STEP_FIRST_STAGE = 20;

	protected const int SPLIT_ISLAND_DISTANCE_STEP_SECOND_STAGE = 100;

	protected const int SPLIT_ISLAND_SECOND_STAGE_MIN = 100;

	private readonly List<List<List<IntPoint>>> areaInsetGaps;

	protected readonly ILayerStructFactory _layerStructFactory;

	protected readonly UtilHelpers _helpers;

	protected readonly IEntityFillerHelperWrapper _entityFillerHelper;

	protected readonly IEntityFillerFactory _entityFillerFactory;

	protected double _solidInfillAngle;

	protected double _microInfillAngle;

	protected double _cellularInfillAngle;

	protected List<List<List<IntPoint>>> _areaMacroLayer;

	/// <summary>
	/// CreateAllAreas replaces this list on every call. It holds one path per model island in
	/// spiral vase mode and is empty otherwise.
	/// </summary>
	public List<ExtrusionPath> _extrusionPaths;

	private readonly LayerEntity layerEntity;

	private List<InternalMask> internalMasks;

	private List<BlockSupportMask> supportBlockMasks;

	private List<EnforceSupportMask> supportEnforceMasks;

	private List<List<List<IntPoint>>> areaRes;

	private List<List<List<IntPoint>>> siaForMicro;

	private List<List<List<IntPoint>>> sia;

	private readonly int layerIndex;

	private readonly int macroLayerIndex;

	private readonly int absoluteZum;

	private List<List<List<IntPoint>>> areaAfterInsetP0;

	private readonly ICellularInfillProducer cellularInfillProducer;

	private readonly IFiberInfillProducer fiberInfillProducer;

	private List<List<List<IntPoint>>> allArea;

	private List<List<List<IntPoint>>> borderInset0;

	private SessionSet sessionSet;

	protected List<IInset0Plastic> _insets0Plastic;

	protected internal List<IInsetXPlastic> _insetsXPlastic;

	protected internal List<IInsetXFiber> _insetsXFiber;

	protected List<ISolidInfill> _solidInfills;

	protected internal List<IFiberInfill> _fiberInfill;

	protected List<IMicroInfill> _microInfill;

	protected List<IOverhangMicroInfill> _overhangMicroInfill;

	protected List<IOverhangSolidInfill> _overhangSolidInfill;

	protected List<IMicroInfill> _solidMicroInfills;

	protected internal List<ICellularInfill> _cellularInfills;

	protected internal List<ICellularInfill> _cellularInfillsInFiber;

	protected List<List<List<IntPoint>>> AreaInsetGaps => areaInsetGaps;

	/// <summary>
	/// Returns null while MacroLayerIndex is below the caller's bottom-layer count, or when no
	/// paths exist; otherwise returns only the first path. Example: with a count of 3, macro layer
	/// 2 gives null and macro layer 3 gives the first path.
	/// </summary>
	public ExtrusionPath FindExtrusionPath(int infillSBottomLayerCount)
	{
		if (MacroLayerIndex < infillSBottomLayerCount)
		{
			return null;
		}
		if (_extrusionPaths != null && _extrusionPaths.Any())
		{
			return _extrusionPaths.FirstOrDefault();
		}
		return null;
	}

	private bool IsAreaMacroLayerEmpty => !_areaMacroLayer.TrueAny();

	public LayerEntity LayerEntity => layerEntity;

	public List<InternalMask> InternalMasks
	{
		get { return internalMasks; }
		private set { internalMasks = value; }
	}

	public List<BlockSupportMask> SupportBlockMasks
	{
		get { return supportBlockMasks; }
		private set { supportBlockMasks = value; }
	}

	public List<EnforceSupportMask> SupportEnforceMasks
	{
		get { return supportEnforceMasks; }
		private set { supportEnforceMasks = value; }
	}

	public List<List<List<IntPoint>>> AreaRes
	{
		get { return areaRes; }
		protected set { areaRes = value; }
	}

	/// <summary>
	/// Reuses the existing AreaRes list when there is one, clearing it and then refilling it. Any
	/// caller that holds a reference to that list sees the new contents. A new list is created only
	/// when AreaRes is null.
	/// </summary>
	public void ChangeAreaRes(IEnumerable<List<List<IntPoint>>> areaRes)
	{
		if (AreaRes == null)
		{
			AreaRes = new List<List<List<IntPoint>>>();
		}
		else
		{
			AreaRes.Clear();
		}
		AreaRes.AddRange(areaRes);
	}

	public void SetAreaMacroLayer(List<List<List<IntPoint>>> areaMacroLayer)
	{
		_areaMacroLayer = areaMacroLayer.Clone();
	}

	public List<List<List<IntPoint>>> SIAForMicro
	{
		get { return siaForMicro; }
		set { siaForMicro = value; }
	}

	public List<List<List<IntPoint>>> SIA
	{
		get { return sia; }
		set { sia = value; }
	}

	/// <summary>
	/// Derived layers can override this; by default it is the area set through SetAreaMacroLayer.
	/// </summary>
	public virtual List<List<List<IntPoint>>> AreaForSolid => _areaMacroLayer;

	public int LayerIndex => layerIndex;

	public int MacroLayerIndex => macroLayerIndex;

	public int AbsoluteZUM => absoluteZum;

	public List<List<List<IntPoint>>> AreaAfterInsetP0
	{
		get { return areaAfterInsetP0; }
		private set { areaAfterInsetP0 = value; }
	}

	public ICellularInfillProducer CellularInfillProducer => cellularInfillProducer;

	public IFiberInfillProducer FiberInfillProducer => fiberInfillProducer;

	public List<List<List<IntPoint>>> AllArea
	{
		get { return allArea; }
		private set { allArea = value; }
	}

	public List<List<List<IntPoint>>> BorderInset0
	{
		get { return borderInset0; }
		private set { borderInset0 = value; }
	}

	public SessionSet SessionSet
	{
		get { return sessionSet; }
		private set { sessionSet = value; }
	}

	/// <summary>
	/// SessionSet and the helpers must be assigned before the producers are created, because both
	/// producer calls read them. fiberInfillProducer stays null when GenerateFiberInfill is false,
	/// so its users must handle null.
	/// </summary>
	protected MicroLayerBase(int absoluteZUM, int layerIndex, int macroLayerIndex, LayerEntity layerEntity, ILayerStructFactory geometryFact, SessionSet sessionSet, UtilHelpers helpers, IEntityFillerHelperWrapper entityFillerHelper, IEntityFillerFactory eff)
	{
		absoluteZum = absoluteZUM;
		this.layerIndex = layerIndex;
		this.layerEntity = layerEntity;
		this.macroLayerIndex = macroLayerIndex;
		AreaRes = new List<List<List<IntPoint>>>();
		areaInsetGaps = new List<List<List<IntPoint>>>();
		AreaAfterInsetP0 = new List<List<List<IntPoint>>>();
		_insetP0Gaps = new List<List<List<IntPoint>>>();
		_layerStructFactory = geometryFact;
		SessionSet = sessionSet;
		_helpers = helpers;
		_entityFillerHelper = entityFillerHelper;
		_entityFillerFactory = eff;
		InternalMasks = new List<InternalMask>();
		SupportBlockMasks = new List<BlockSupportMask>();
		SupportEnforceMasks = new List<EnforceSupportMask>();
		_fullMasks = new List<FullMask>();
		BorderInset0 = new List<List<List<IntPoint>>>();
		cellularInfillProducer = _entityFillerFactory.CreateCellularInfillProducer(_helpers.InfillHelperPlastic, SessionSet.Profile.InfillPCellularFillType);
		if (SessionSet.Profile.GenerateFiberInfill)
		{
			fiberInfillProducer = _entityFillerFactory.CreateFiberInfillProducer(SessionSet, _entityFillerFactory, _layerStructFactory, helpers, AbsoluteZUM, LayerIndex);
		}
	}

	public void CreateAllAreas(IEnumerable<List<List<IntPoint>>> islands, int layerIndex, int macroLayerIndex, long absoluteZUM)
	{
		List<List<List<IntPoint>>> list = new List<List<List<IntPoint>>>();
		List<ExtrusionPath> list4 = new List<ExtrusionPath>();
		// Spiral mode starts only above the solid bottom layers. Example: with
		// InfillSBottomLayerCount 3, macro layers 0–2 are filled normally and layers from 3 upward
		// use the spiral path.
		bool flag = SessionSet.Profile.IsSpiralVase && MacroLayerIndex >= SessionSet.Profile.InfillSBottomLayerCount;
		foreach (List<List<IntPoint>> island in islands)
		{
			// Absolute area is used because a polygon's signed area depends on its orientation.
			// The polygon with the largest area is taken as the outer boundary. First throws on an
			// island that has no polygons.
			List<IntPoint> outerContour = island.OrderByDescending((List<IntPoint> polygon) => Math.Abs(Clipper.Area(polygon))).First();
			// Only model entities get a spiral path. Their inner polygons are dropped, so the area
			// stored for the island is the outer contour alone.
			if (LayerEntity.HasFlag(LayerEntity.Model) && flag)
			{
				ExtrusionPath item = CreateInsetExtrusionPath(outerContour, flag, layerIndex, macroLayerIndex, absoluteZUM);
				list4.Add(item);
				list.Add(new List<List<IntPoint>> { outerContour });
				continue;
			}
			list.Add(island);
		}
		AllArea = list;
		_extrusionPaths = list4;
	}

	private ExtrusionPath CreateInsetExtrusionPath(List<IntPoint> polyline, bool sloped, int layerIndex, int macroLayerIndex, long absoluteZUM)
	{
		// The first layer uses the FL variants of the profile values. Widths in micrometres are
		// divided by 1000 to give millimetres, so 450 becomes 0.45.
		float inset0EWUM = (float)((layerIndex == 0) ? SessionSet.Profile.Inset0EWUMFL : SessionSet.Profile.Inset0EWUM) / 1000f;
		double fLThickness = SessionSet.Profile.FLThickness;
		// The inset height is the macro layer height split by the ratio. For example, a height of
		// 200 with a ratio of 2 gives 100.
		double insetThickness = (double)SessionSet.Profile.MacroLayerHeight / SessionSet.Profile.Inset0RatioToMacro;
		float thickness = (layerIndex == 0) ? (float)fLThickness : (float)insetThickness;
		double extrusionFilamentPerMM = ((layerIndex == 0) ? SessionSet.Profile.Inset0ExtrusionFilamentPerMMFL : SessionSet.Profile.Inset0ExtrusionFilamentPerMM);
		ExtrusionPath extrusionPath = new ExtrusionPath(ExtrusionRole.Inset0, extrusionFilamentPerMM, inset0EWUM, thickness, layerIndex, macroLayerIndex, absoluteZUM)
		{
			Polyline = new List<IntPoint>(polyline)
		};
		// CreateAllAreas calls this only when its spiral flag is true, so from there the result is
		// always sloped.
		if (sloped)
		{
			return CreateSlopedExtrusionPath(extrusionPath, layerIndex);
		}
		return extrusionPath;
	}

	/// <summary>
	/// The start slope's ratio ramps up over three layers above the bottom-layer count and is
	/// clamped to the range 0 to 1. With a bottom count of 3, layer 3 gives 0, layer 4 about 0.33,
	/// layer 5 about 0.67, and layer 6 and above give 1.0. Layers below the count clamp to 0, and
	/// layers above the ramp skip the calculation and keep 1.0.
	/// </summary>
	private ExtrusionPathSloped CreateSlopedExtrusionPath(ExtrusionPath extrusionPath, int layerIndex)
	{
		int bottomLayerCount = SessionSet.Profile.InfillSBottomLayerCount;
		int rampLayerCount = 3;
		double ratio = 1.0;
		if (layerIndex <= bottomLayerCount + rampLayerCount)
		{
			int layersAboveBottom = layerIndex - bottomLayerCount;
			ratio = Math.Max(0.0, Math.Min(1.0, (double)layersAboveBottom / (double)rampLayerCount));
		}
		ExtrusionPathSloped.Slope slopeStart = new ExtrusionPathSloped.Slope(-1.0, ratio, 0.0);
		ExtrusionPathSloped.Slope slopeEnd = new ExtrusionPathSloped.Slope(0.0, 1.0, 0.0);
		return new ExtrusionPathSloped(extrusionPath, slopeStart, slopeEnd);
	}

	/// <summary>
	/// AllArea is set only by CreateAllAreas, so that method must be called first. Each island
	/// produced by SplitByIslands is appended to a new print layer at this layer's Z.
	/// </summary>
	public IModelPrintLayer GetPrintLayer()
	{
		IModelPrintLayer printLayer = _layerStructFactory.CreatePrintLayer(AbsoluteZUM);
		List<IPrintIsland> list = SplitByIslands(AllArea);
		printLayer.Islands.AddRange(list);
		return printLayer;
	}

	/// <summary>
	/// Stores the three angles for the infill steps that run later; it has no effect on paths that
	/// have already been produced.
	/// </summary>
	public void SetInfillAngles(double solidInfillAngle, double microInfillAngle, double cellularInfillAngle)
	{
		_solidInfillAngle = solidInfillAngle;
		_microInfillAngle = microInfillAngle;
		_cellularInfillAngle = cellularInfillAngle;
	}
}
