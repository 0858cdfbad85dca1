/*
 * Declares the builder that accumulates post-processor blocks into a list read through GetBlocks,
 * while tracking printer state, current layer, Z height, last point, acceleration and jerk. Most
 * Add methods come in two overloads: one for plastic slots (ISEMPPPlastic) and one for composite
 * slots (ISEMPPComposite), which also carries fiber amounts. Setters such as SetAllSlotsP,
 * SetAllSlotsC, SetLastFanSpeed and SetExtrusionPathProvider supply the configuration that later
 * Add calls read.
 */
using System.Collections.Generic;
using Cyrinia.Aura.Engine.PostProcessor;
using Cyrinia.Aura.Engine.PostProcessor.Blocks;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Settings.PrintSettings;
using MSClipperLib;
using Cyrinia.LayersStruct.PrintLayer;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland;
using Cyrinia.LayersStruct.BlockFactory;
using Cyrinia.Aura.Engine.Util.PolygonOptimizer;

namespace Cyrinia.LayersStruct.PPBlocksCollection
{
    public interface IPPBlocksCollectionBuilder
    {
        /// <summary>
        /// Returns a mutable List of PPBlock, the same list type the helper wrapper's split and
        /// search methods take.
        /// </summary>
        List<PPBlock> GetBlocks();

        PrinterState PrinterState { get; set; }

        int CurrentLayer { get; set; }

        /// <summary>
        /// The height is a long in integer units, matching the integer coordinates of IntPoint.
        /// </summary>
        long CurrentZUM { get; set; }

        bool HasReinforcedInfills { get; }

        bool HasReinforcedInsets { get; }

        PolygonOptimizer PolygonOptimizer { get; }

        /// <summary>
        /// Takes an explicit position in the block list, unlike AddComment.
        /// </summary>
        void InsertComment(string text, int index);

        void AddExtrusionP(ISEMPPPlastic slotP, int speed, double extrusionDeltaPlastic);

        void AddExtrusionPF(ISEMPPComposite slotC, double extrusionDeltaPlastic, double extrusionDeltaFiber, int speed);

        /// <summary>
        /// timeCorrection defaults to 0, so callers pass it only when the move's computed time must
        /// be adjusted.
        /// </summary>
        void AddMove(ISEMPPPlastic slotP, IntPoint endPoint, double extrusionDeltaPlastic, int speed, double timeCorrection = 0);

        void AddMove(ISEMPPComposite slotC, IntPoint endPoint, double extrusionDeltaPlastic, double extrusionDeltaFiber, int speed, double timeCorrection = 0);

        void AddRetract(ISEMPP slot, double retractDeltaPlastic, int speed);

        void AddExtruderHeatupSlow(ISEMPPPlastic slotP, int temperature);

        void AddExtruderHeatupSlow(ISEMPPComposite slotC, int temperature);

        void AddCut(ISEMPPComposite slotC);

        /// <summary>
        /// Z-hop is off unless requested, and a null travelSpeedXY leaves the speed choice to the
        /// builder.
        /// </summary>
        void AddTravel(ISEMPP slot, IntPoint endPoint, bool doZHop = false, int? travelSpeedXY = null);

        /// <summary>
        /// Takes a precomputed segment path plus a destination Z, rather than a single end point.
        /// </summary>
        void AddTravelAvoidCrossing(ISEMPPPlastic slotP, List<Segment> path, bool doZHop, long destinationZ);

        void SetExtrusionPathProvider(IExtrusionPathProvider provider);

        /// <summary>
        /// extrusionPath is optional and defaults to null.
        /// </summary>
        void AddMovePolygon(ISEMPPPlastic slotP, List<Segment> polygon, double filamentPerMM, int moveSpeed, ExtrusionPath extrusionPath = null);

        /// <summary>
        /// The composite overload takes a tail and a speed coefficient instead of an absolute int
        /// speed.
        /// </summary>
        void AddMovePolygon(ISEMPPComposite slotC, List<Segment> polygon, List<Segment> tail, double filamentPerMM, double fiberPerMM, double speedCoeff);

        void AddMovePolygons(ISEMPPPlastic slotP, List<List<Segment>> polygons, double filamentPerMM, int moveSpeed);

        /// <summary>
        /// A separate entry point for wipe tower polygons, with the same parameters as
        /// AddMovePolygons.
        /// </summary>
        void AddMovePolygonsForWipeTower(ISEMPPPlastic slotP, List<List<Segment>> polygons, double filamentPerMM, int moveSpeed);

        void AddMovePolygons(ISEMPPComposite slotC, List<PolygonFiber> polygons, double filamentPerMM, double fiberPerMM, double speedCoeff);

        void AddStartPreparation();

        void AddEndPreparation();

        void AddHome();

        /// <summary>
        /// The wipe tower argument defaults to null, so callers may omit it.
        /// </summary>
        void AddChangeExtruder(ISEMPP newSlot, IWipeTower wt = null);

        void ExtruderUp(ISEMPP slot);

        /// <summary>
        /// The inactive variant names a slot, while the active variant takes only the percentage.
        /// </summary>
        void AddFanOnInactive(int percent, ISEMPP slot);

        void AddFanOnActive(int percent);

        void AddResetExtrusionP(ISEMPPPlastic data);

        void AddResetExtrusionP(ISEMPPComposite data);

        void AddResetExtrusionF(ISEMPPComposite data);

        void AddComment(string comment);

        void AddCurrentEntityType(EntityType entityType);

        ISEMPP GetLastSlot();

        /// <summary>
        /// Read-only, so the last position can only be changed through the Add methods.
        /// </summary>
        IntPoint LastPoint { get; }

        int CurrentAcceleration { get; }

        int CurrentJerk { get; }

        /// <summary>
        /// Returns a time estimate for one polygon at an int move speed; the overload below sums
        /// over several polygons.
        /// </summary>
        double GetTimeForSegments(List<Segment> polygon, int moveSpeed);

        double GetTimeForSegments(
            List<List<Segment>> polygons,
            int moveSpeed);

        void AddActiveExtruderHeatupFast();

        void AddBedHeatupFast();

        void AddChamberHeatupFast();

        void AddSetAcceleration(int value);

        void AddSetJerk(int value);

        void AddLayerCount(int layerCounts);

        void AddCurrentLayer(int layerNumber);

        void AddCurrentMacroLayer(int layerNumber);

        /// <summary>
        /// Maps int keys to int fan speeds; the builder receives the whole dictionary at once
        /// rather than entries one by one.
        /// </summary>
        void SetLastFanSpeed(Dictionary<int, int> lastFanSpeed);

        void SetAllSlotsC(List<ISEMPPComposite> allSlotsC);

        void SetAllSlotsP(List<ISEMPPPlastic> allSlotsP);

        void AddParking();

        void AddUnparking();
    }
}
