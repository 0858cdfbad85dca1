/*
 * Turns the first-layer skirt loops into extruded moves for the skirt slot, in the same two steps
 * as the brim. Prepare flattens SkirtLoops and has the builder's polygon optimizer order them from
 * the builder's own LastPoint. It trims each loop to SkirtEWUM, sets its Z, stores the result and
 * returns its time at FLSpeed. GenerateBlocksToCollection then adds the stored segments with the
 * skirt extrusion rate, so it depends on Prepare having run.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cyrinia.LayersStruct.PPBlocksCollection;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings.PrintSettings;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Engine.Util.PolygonOptimizer;
using Cyrinia.Aura.Engine.Util.Services;
using MSClipperLib;

namespace Cyrinia.LayersStruct.PrintLayerFirst
{
    public sealed class ModelSkirt : IModelSkirt, IGenerateBlocks
    {
        private readonly SessionSet sessionSet;
        private readonly ISEMPPPlastic _skirtSlot;
        private readonly long absoluteZUM;

        /// <summary>
        /// Filled by Prepare. GenerateBlocksToCollection reads it without checking for null.
        /// </summary>
        private List<List<Segment>> underlayingSegments;
        
        private List<List<List<Segment>>> _skirtLoops;

        public List<List<List<Segment>>> SkirtLoops
        {
            get => _skirtLoops;
            set => _skirtLoops = value;
        }
        
        public ModelSkirt(SessionSet sessionSet, long absoluteZUM)
        {
            this.sessionSet = sessionSet;
            this._skirtSlot = sessionSet.SkirtSlot;
            this.absoluteZUM = absoluteZUM;
            
            SkirtLoops = new List<List<List<Segment>>>();
        }

        /// <summary>
        /// Convert.ToInt32 rounds half to even rather than truncating, so 1.5 × 25 = 37.5 gives
        /// speed 38.
        /// </summary>
        public void GenerateBlocksToCollection(ref IPPBlocksCollectionBuilder collectionBuilder, double timeCoefficient = 1, GenerationService generationData = null, CancellationToken token = default(CancellationToken))
        {
            // Var
            int speed = Convert.ToInt32(timeCoefficient * sessionSet.Profile.FLSpeed);

            collectionBuilder.AddMovePolygons(_skirtSlot, underlayingSegments, sessionSet.Profile.SkirtExtrusionFilamentPerMM, speed);
        }
        
        public double Prepare(IPPBlocksCollectionBuilder collectionBuilder, ref IntPoint lastPointRef, CancellationToken cancellationToken = default(CancellationToken))
        {
	        // Optimize starts from a copy of the builder's LastPoint, not from lastPointRef. The
	        // caller's lastPointRef is not used here and keeps its value.
	        IntPoint lastPoint = new IntPoint(collectionBuilder.LastPoint);
	        
            List<List<Segment>> all = PolygonHelper.Flatten(SkirtLoops);

            // The fourth argument is 1.5 × SkirtEWUM cast to int, so 400 gives 600.
            underlayingSegments = collectionBuilder.PolygonOptimizer.Optimize(all, PolygonOptimizer.GetPointByClosestPoint, ref lastPoint, (int)(sessionSet.Profile.SkirtEWUM * 1.5));

            for (int i = 0; i < underlayingSegments.Count; i++)
            {
                List<Segment> brimLoop = underlayingSegments[i];
                collectionBuilder.PolygonOptimizer.TrimPolygon(ref brimLoop, sessionSet.Profile.SkirtEWUM, sessionSet.Profile.TrimGapRatio);
                // Written back because TrimPolygon may replace the list through ref. SetZ then
                // applies absoluteZUM to the trimmed loop.
                underlayingSegments[i] = brimLoop;
                PolygonHelper.SetZ(brimLoop, absoluteZUM);
            }
            
            // The time is computed at plain FLSpeed, while generation scales speed by
            // timeCoefficient.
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
