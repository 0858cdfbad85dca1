/*
 * Builds one fixed priming line, plus a short tail, for the composite slot. It is emitted and
 * timed only when the builder reports reinforced infills or insets. The line is placed at the
 * middle of the printer's X size, at the slot's priming height, and never changes after
 * construction.
 */
namespace Cyrinia.LayersStruct.PrintLayerFirst;

using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Engine.Util.Services;
using Cyrinia.LayersStruct.PPBlocksCollection;
using Cyrinia.SettingsDB.ValueGeneric;
using System.Diagnostics.CodeAnalysis;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings.PrintSettings;
using MSClipperLib;

public class FiberPreparation : IFiberPreparation, IGenerateBlocks
{
	private readonly Segment _segment;
	public Segment Segment => _segment;

	private readonly Segment _tail;

	public Segment Tail => _tail;

	private readonly ISEMPPComposite _slotC;
	private readonly SessionSet _sessionSet;

	public FiberPreparation(ISEMPPComposite slotC, SessionSet sessionSet)
	{
		_sessionSet = sessionSet;

		// A Reprap postprocessor puts the line at Y = -2000; every other postprocessor uses Y = 0.
		int primFloor = (_sessionSet.Printer.PostprocessorType.Total is Cyrinia.Aura.Models.Enums.PostprocessorType.Reprap ? -2000 : 0);
		// This is half the area size times 1000. For example, an AreaSizeX of 300 gives 150000, so
		// the line runs from X = 75000 to X = 225000.
		int primSizeX = (int)(_sessionSet.Printer.AreaSizeX.Total * 1000 / 2);
		int primZUM = slotC.Composite.PrimingLineHeight.Total.ToUM();

		_slotC = slotC;
		_segment = new Segment(new IntPoint(primSizeX - 75000, primFloor, primZUM), new IntPoint(primSizeX + 75000, primFloor, primZUM)) { ExtrusionWidthCorrection = 1.4 };
		// The tail continues from the line's end by 10 * 1000 in X, keeping the same Y and Z.
		_tail = new Segment(Segment.EndPoint, new IntPoint(Segment.EndPoint.X + 10 * 1000, Segment.EndPoint.Y, Segment.EndPoint.Z));
	}

	[ExcludeFromCodeCoverage]
	public void GenerateBlocksToCollection(ref IPPBlocksCollectionBuilder collectionBuilder,
		double timeCoefficient = 1,
		GenerationService? generationData = null,
		CancellationToken token = default)
	{
		// This matches the check in Prepare, so a skipped line adds neither blocks nor time.
		if (collectionBuilder.HasReinforcedInfills is false && collectionBuilder.HasReinforcedInsets is false)
			return;

		var lines = new List<Segment> {Segment};
		collectionBuilder.AddComment(ResourceStrings.pn(30661));
		collectionBuilder.AddMovePolygon(
			_slotC,
			lines,
			new List<Segment> { Tail },
			_sessionSet.Profile.InsetXFExtrusionFilamentPerMMFL,
			_sessionSet.Profile.InsetXFExtrusionFiberPerMM,
			1);
		collectionBuilder.AddComment(ResourceStrings.pn(30711));
	}

	public double Prepare(IPPBlocksCollectionBuilder collectionBuilder, ref IntPoint lastPointRef, CancellationToken cancellationToken = default)
	{
		if (collectionBuilder.HasReinforcedInfills || collectionBuilder.HasReinforcedInsets)
		{
			// The next element starts planning from the line's end point, not from where the tail
			// finishes.
			lastPointRef = Segment.EndPoint;
			// The time uses the fiber maximum speed and the line's length only; the tail's length
			// is not included.
			return Segment.Length / _sessionSet.Profile.FiberNormalMaxSpeed;
		}
		return 0;
	}

	public bool NeedOverrideFanSpeed()
	{
		return false;
	}

	public int GetFanSpeed()
	{
		return 0;
	}
}
