/*
 * Builds path blocks for fiber polygons and lets outside helpers reach the builder's working
 * state. AddMovePolygons hands each non-empty polygon and its tail to AddMovePolygon. The private
 * helpers create one segment block at a time through the shared block factory, either as a travel
 * or as a move whose extrusion scales with segment length. ComputeFlowRate derives a corrected
 * speed that is never lower than the previous one.
 */
using Cyrinia.Aura.Engine.PostProcessor.Blocks;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.LayersStruct.BlockFactory;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings.PrintSettings;
using MSClipperLib;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;

namespace Cyrinia.LayersStruct.PPBlocksCollection;

public sealed partial class PPBlocksCollectionBuilder : IPPBlocksCollectionBuilder
{
	/// <summary>
	/// Gives code outside the builder the builder's live block list, factory, session and
	/// last-plastic dictionary by reference, so changes made through it affect the builder itself.
	/// </summary>
	public interface IGetAllYouNeedFromBuilder
	{
		List<PPBlock> Blocks { get; }
		IBlockFactory BlockFactory { get; }
		SessionSet SessionSet { get; }
		Dictionary<int, double> LastExtrudeP { get; }
	}

	#region Private
	
	[ExcludeFromCodeCoverage]
	private sealed class BuilderAccessor : IGetAllYouNeedFromBuilder
	{
		private readonly PPBlocksCollectionBuilder _blockCollectionBuilder;

		public BuilderAccessor(PPBlocksCollectionBuilder blockCollectionBuilder)
		{
			_blockCollectionBuilder = blockCollectionBuilder;
		}

		public List<PPBlock> Blocks => _blockCollectionBuilder.blocks;
		public IBlockFactory BlockFactory => _blockCollectionBuilder.blockFactory;
		public SessionSet SessionSet => _blockCollectionBuilder.session;
		public Dictionary<int,double> LastExtrudeP => _blockCollectionBuilder.lastExtrudePlastic;
	}

	[StructLayout(LayoutKind.Auto)]
	private struct MoveParameters
	{
		public bool HasCustomSpeed;
		public double DefaultSpeed;
		public double ExtrusionPerMm;
		public PPBlocksCollectionBuilder Owner;
	}
	#endregion

	#region API

	[ExcludeFromCodeCoverage]
	public void AddMovePolygons(
		ISEMPPComposite slotC,
		List<PolygonFiber> polygons,
		double filamentPerMM,
		double fiberPerMM,
		double speedCoeff
	)
	{
		// Null or empty input adds no blocks.
		if (polygons == null || !polygons.Any())
			return;
		
		foreach (var polygonFiber in polygons)
		{
			if (polygonFiber.Polygon.Any())
				AddMovePolygon(slotC, polygonFiber.Polygon, polygonFiber.Tail, filamentPerMM, fiberPerMM, speedCoeff);
		}
	}
	#endregion

	private PPBlock CreateSegmentBlock(IntPoint p, IntPoint next, double fiberPerMM, ref MoveParameters args)
	{
		// With a custom speed, every segment uses DefaultSpeed; otherwise fiberPerMM is passed as
		// the speed argument.
		var reqValue = args.HasCustomSpeed ? args.DefaultSpeed : fiberPerMM;
		if (args.ExtrusionPerMm == 0)
		{
			return blockFactory.CreateTravel(p, next, reqValue);
		}
			
		// Extrusion scales with segment length: ExtrusionPerMm 2 over a length of 500000 gives
		// 2*500000/100000 = 10, passed as the fourth factory argument with 0 as the third.
		var ppstep = args.ExtrusionPerMm * IntPointHelper.Length(next - p) / 100000.0;
		return blockFactory.CreateMove(p, next, 0, ppstep, reqValue);
	}
	
	private PPBlock CreateExtrusionMove(IntPoint p, IntPoint next, Move bl, ref MoveParameters args)
	{
		var ld = bl.GetBlockLength();
		// Each piece takes its share of the parent move's extrusion by length ratio, divided by
		// 1000: ExtrusionDeltaFiber 4, block length 2 and piece length 1000 give 4/2*1000/1000 =
		// 2.
		var dpFiber = bl.ExtrusionDeltaFiber / ld * IntPointHelper.Length(next - p) / 1000.0;
		var dpPlastic = bl.ExtrusionDeltaPlastic / ld * IntPointHelper.Length(next - p) / 1000.0;

		return blockFactory.CreateMove(p, next, dpPlastic, dpFiber, bl.RequiredSpeed);
	}
	
	internal static double ComputeFlowRate(double fiberPerMM, double currSpeed, double fiberPerMMSingleLayer, double restExtrusionArea, double lastSpeed)
	{
		// For example, currSpeed 20, fiberPerMMSingleLayer 10 and restExtrusionArea 0.5 give
		// 0.5*(2-1) = 0.5; with fiberPerMM 2 the corrected speed is 20/(0.5*2+1) = 10.
		var decrSpeedRatio = restExtrusionArea * (currSpeed / fiberPerMMSingleLayer - 1);

		var correctedSpeed = currSpeed / (decrSpeedRatio * fiberPerMM + 1);
		
		// Clamps the result to lastSpeed, so lastSpeed 12 turns 10 into 12.
		if (correctedSpeed < lastSpeed)
			correctedSpeed = lastSpeed;

		return correctedSpeed;
	}
}
