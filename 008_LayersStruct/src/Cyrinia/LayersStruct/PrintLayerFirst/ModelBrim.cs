/*
 * Turns the first-layer brim loops into extruded moves for the brim slot. Prepare flattens
 * BrimLoops and has the builder's polygon optimizer order them, starting from the caller's last
 * point. It then trims each loop, stamps it with the layer's Z, keeps the result in
 * underlayingSegments and returns its time at FLSpeed. GenerateBlocksToCollection emits only those
 * stored segments, so Prepare has to run first.
 */
using System.Collections.Generic;
using System.Threading;
using MSClipperLib;
using Cyrinia.LayersStruct.PPBlocksCollection;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Engine.Util.PolygonOptimizer;
using Cyrinia.Aura.Engine.Util.Services;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings.PrintSettings;

namespace Cyrinia.LayersStruct.PrintLayerFirst
{
	public sealed class ModelBrim : IModelBrim, IGenerateBlocks
    {
		private readonly SessionSet sessionSet;
		private readonly ISEMPPPlastic _brimSlot;
		private readonly long absoluteZUM;
		
		/// <summary>
		/// Set only by Prepare. Until then it is null, and GenerateBlocksToCollection hands it to
		/// the builder as is.
		/// </summary>
		private List<List<Segment>> underlayingSegments;

		private List<List<List<Segment>>> _brimLoops;

		public List<List<List<Segment>>> BrimLoops
		{
			get => _brimLoops;
			set => _brimLoops = value;
		}

		public ModelBrim(SessionSet sessionSet, long absoluteZUM)
		{
			this.sessionSet = sessionSet;
			_brimSlot = sessionSet.BrimSlot;
			this.absoluteZUM = absoluteZUM;
			
			BrimLoops = new List<List<List<Segment>>>();
		}

		/// <summary>
		/// Speed is timeCoefficient times FLSpeed, truncated toward zero by the cast: 1.5 × 25 =
		/// 37.5 gives 37.
		/// </summary>
		public void GenerateBlocksToCollection(ref IPPBlocksCollectionBuilder collectionBuilder, double timeCoefficient = 1, GenerationService generationData = null, CancellationToken token = default(CancellationToken))
		{
            // Var
            int speed = (int)(timeCoefficient * sessionSet.Profile.FLSpeed);

            collectionBuilder.AddMovePolygons(_brimSlot, underlayingSegments, sessionSet.Profile.BrimExtrusionFilamentPerMM, speed);
        }

        public double Prepare(IPPBlocksCollectionBuilder collectionBuilder, ref IntPoint lastPointRef, CancellationToken cancellationToken = default(CancellationToken))
        {
			List<List<Segment>> all = PolygonHelper.Flatten(BrimLoops);
			// lastPointRef goes to Optimize by reference, so any change Optimize makes reaches the
			// caller. The fourth argument is 1.5 × BrimEWUM truncated, so 400 gives 600.
			underlayingSegments = collectionBuilder.PolygonOptimizer.Optimize(all, PolygonOptimizer.GetPointByClosestPoint, ref lastPointRef, (int)(sessionSet.Profile.BrimEWUM * 1.5));

	        for (int i = 0; i < underlayingSegments.Count; i++)
	        {
		        List<Segment> brimLoop = underlayingSegments[i];
		        collectionBuilder.PolygonOptimizer.TrimPolygon(ref brimLoop, sessionSet.Profile.BrimEWUM, sessionSet.Profile.TrimGapRatio);
		        // TrimPolygon takes the loop by ref and may swap in another list, so the loop is
		        // stored back before SetZ stamps the layer height on it.
		        underlayingSegments[i] = brimLoop;
		        PolygonHelper.SetZ(brimLoop, absoluteZUM);
	        }
	        
            // The estimate uses plain FLSpeed, without the timeCoefficient applied at generation.
            return collectionBuilder.GetTimeForSegments(underlayingSegments, sessionSet.Profile.FLSpeed);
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
}
