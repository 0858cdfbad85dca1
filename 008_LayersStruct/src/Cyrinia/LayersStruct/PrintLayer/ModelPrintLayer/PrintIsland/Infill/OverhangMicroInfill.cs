/*
 * Collects the overhang micro-infill segment polygons of one layer and turns them into printer
 * blocks, using the Inset0 slot and Inset0 extrusion values. Polygons can be split off by area
 * into a fresh instance. Prepare then orders them, joins them into snakes, stamps the layer Z and
 * returns a time estimate. GenerateBlocksToCollection must follow Prepare, because it emits only
 * the snakes Prepare stored.
 */
namespace Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Infill
{
    using MSClipperLib;
    using SettingsDB.Models;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Threading;
    using Cyrinia.Aura.Engine.Util.GeometryBasics;
    using Cyrinia.Aura.Engine.Util.Services;
    using Cyrinia.LayersStruct.PPBlocksCollection;
    using SettingsDB.Settings.PrintSettings;
    using Cyrinia.Aura.Engine.Util;
    using Cyrinia.Aura.Engine.Util.PolygonOptimizer;

    public class OverhangMicroInfill : IOverhangMicroInfill, IGenerateBlocks
    {
        private readonly SessionSet _sessionSet;
        private readonly PolygonOptimizer _polygonOptimizer;

        /// <summary>
        /// Assigned only by Prepare, and only when there is at least one segment polygon; until
        /// then it stays null.
        /// </summary>
        private List<List<Segment>>? _snakePolygons;
        private readonly List<List<Segment>> _segmentPolygons;
        private readonly List<List<List<IntPoint>>> _areaOccupied;
        public List<List<Segment>> SegmentPolygons => _segmentPolygons;

        public List<List<List<IntPoint>>> AreaOccupied => _areaOccupied;
        private readonly ISEMPPPlastic _slotP;
        public ISEMPPPlastic SlotP => _slotP;

        [ExcludeFromCodeCoverage]
        public long AbsoluteZUM { get; private set; }
        public int LayerIndex { get; private set; }

        public OverhangMicroInfill(SessionSet sessionSet, PolygonOptimizer polygonOptimizerWrapper, long absoluteZUM, int layerIndex)
        {
            _sessionSet = sessionSet;
            _polygonOptimizer = polygonOptimizerWrapper;
            LayerIndex = layerIndex;
            _segmentPolygons = new List<List<Segment>>();
            _slotP = _sessionSet.Inset0Slot;
            _areaOccupied = new List<List<List<IntPoint>>>();
            AbsoluteZUM = absoluteZUM;
        }

        public void GenerateBlocksToCollection(ref IPPBlocksCollectionBuilder collectionBuilder, double timeCoefficient = 1, GenerationService generationData = null, CancellationToken token = default)
        {
            if (!_snakePolygons.TrueAny())
            {
                return;
            }
            // Filament per millimetre is the Inset0 rate times the overhang multiplier, e.g. 0.05
            // × 0.8 = 0.04.
            double extrusion = _sessionSet.Profile.Inset0ExtrusionFilamentPerMM * _sessionSet.Profile.OverhangInfillPExtrusionMult;

            int speed = _sessionSet.Profile.OverhangInfillPSpeed;
            // Scaled by the time coefficient and truncated, e.g. 45 × 0.9 = 40.5 becomes 40; the
            // estimate from Prepare uses the unscaled speed.
            speed = (int)(speed * timeCoefficient);

            // Retracts by the travel retraction plus the printer's additional retract, then parks
            // and slowly heats to the slot temperature plus the shift. It re-extrudes that same
            // length before unparking, so the filament is primed again.
            void RetractExtrusion(ref IPPBlocksCollectionBuilder p, int shiftTemperature)
            {
                p.AddRetract(_slotP, _slotP.Plastic.RetractionLengthOnTravel.Total + _sessionSet.Printer.AdditionalRetract.Total, _slotP.Plastic.RetractionSpeed.Total);
                p.AddParking();
                p.AddExtruderHeatupSlow(_slotP, _slotP.Temperature + shiftTemperature);
                p.AddExtrusionP(_slotP, this._slotP.Plastic.ExtrusionSpeedP.Total, this._slotP.Plastic.RetractionLengthOnTravel.Total + _sessionSet.Printer.AdditionalRetract.Total);
                p.AddUnparking();
            }

            // A zero shift skips both temperature changes; otherwise the later call passes the
            // negated shift once the snakes are printed.
            if (_sessionSet.Profile.OverhangInfillTemperatureShift != 0)
            {
                RetractExtrusion(ref collectionBuilder, _sessionSet.Profile.OverhangInfillTemperatureShift);
            }
            collectionBuilder.AddMovePolygons(_slotP, _snakePolygons, extrusion, speed);

            if (_sessionSet.Profile.OverhangInfillTemperatureShift != 0)
            {
                RetractExtrusion(ref collectionBuilder, -_sessionSet.Profile.OverhangInfillTemperatureShift);
            }
        }

        public double Prepare(IPPBlocksCollectionBuilder collectionBuilder, ref IntPoint lastPointRef, CancellationToken cancellationToken = default)
        {
            if (!_segmentPolygons.TrueAny())
            {
                return 0.0;
            }

            var speed = _sessionSet.Profile.OverhangInfillPSpeed;

            var ewum = _sessionSet.Profile.Inset0EWUM;
            // Orders the polygons starting near the last point; the last argument is 1.5 × the
            // extrusion width truncated to int, e.g. 400 gives 600.
            var snakesOrderedPolygons = _polygonOptimizer.Optimize(_segmentPolygons, PolygonOptimizer.GetPointByClosestPoint, ref lastPointRef, (int)(ewum * 1.5));
            // Snakes are built with the Inset0 extrusion width, then every segment gets this
            // layer's absolute Z.
            _snakePolygons = _polygonOptimizer.TryGetSnakes(snakesOrderedPolygons, ewum);
            _snakePolygons.ForEach(x => x.SetZ(AbsoluteZUM));
            return collectionBuilder.GetTimeForSegments(_snakePolygons, speed);
        }

        public IntPoint GetClosestStartPoint(IntPoint lastPoint, CancellationToken token = default)
        {
            // Reads the raw segment polygons rather than the snakes, so it does not depend on
            // Prepare having run.
            return _polygonOptimizer.GetClosestPoint(SegmentPolygons, PolygonOptimizer.GetPointByClosestPoint, lastPoint);
        }

        public bool NeedOverrideFanSpeed()
        {
            return _sessionSet.Profile.OverhangInfillPOverrideFanSpeed;
        }
        public int GetFanSpeed()
        {
            return _sessionSet.Profile.OverhangInfillPFanSpeed;
        }

        public IOverhangMicroInfill TakeOverhangMicroInfillByArea(List<List<IntPoint>> area)
        {
            // The split-off instance shares the session, optimizer, Z and layer index, but it
            // starts with no segments.
            var mf = new OverhangMicroInfill(_sessionSet, _polygonOptimizer, AbsoluteZUM, LayerIndex);

            if (SegmentPolygons.TrueAny())
            {
                // Walks backwards so that RemoveAt never shifts an index still to be visited; the
                // moved polygons land in reverse order.
                for (int i = SegmentPolygons.Count - 1; i >= 0; i--)
                {
                    // Only the midpoint of each polygon's first segment decides whether it moves;
                    // an empty inner polygon makes First throw.
                    var first = SegmentPolygons[i].First();
                    if (PolygonHelper.IsInside((first.StartPoint + first.EndPoint) / 2, area))
                    {
                        mf.SegmentPolygons.Add(SegmentPolygons[i]);
                        SegmentPolygons.RemoveAt(i);
                    }
                }
            }

            return mf;
        }
    }
}
