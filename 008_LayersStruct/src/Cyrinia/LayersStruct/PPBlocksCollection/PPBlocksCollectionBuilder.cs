/*
 * Builds an ordered list of post-processor blocks (moves, arc moves, extrusions and comments) and
 * keeps per-slot bookkeeping alongside it. The constructor builds the plastic and composite slot
 * lists from the session's profile flags and seeds three dictionaries, keyed by fan index or slot
 * index. Each Add method charges the extruded amounts to the matching slot's consumption in
 * PrinterState, asks the block factory for a block and appends it. It then records the last point,
 * the last slot and the extrusion deltas. Callers can replace the slot lists and dictionaries
 * through the Set methods and read the result with GetBlocks.
 */
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Engine.Util.PolygonOptimizer;
using Cyrinia.SettingsDB.Settings.PrintSettings;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using ArcMove = Cyrinia.Aura.Engine.PostProcessor.Blocks.ArcMove;
using ArcMoveType = Cyrinia.Aura.Engine.PostProcessor.Blocks.ArcMoveType;
using Comment = Cyrinia.Aura.Engine.PostProcessor.Blocks.Comment;
using Extrude = Cyrinia.Aura.Engine.PostProcessor.Blocks.Extrude;
using IntPoint = MSClipperLib.IntPoint;
using IntRect = MSClipperLib.IntRect;
using Move = Cyrinia.Aura.Engine.PostProcessor.Blocks.Move;
using PPBlock = Cyrinia.Aura.Engine.PostProcessor.Blocks.PPBlock;
using Cyrinia.SettingsDB.ValueGeneric;
using Cyrinia.SettingsDB.Models;
using Cyrinia.LayersStruct.BlockFactory;
using Cyrinia.Aura.Engine.PostProcessor;

namespace Cyrinia.LayersStruct.PPBlocksCollection
{
    public sealed partial class PPBlocksCollectionBuilder : IPPBlocksCollectionBuilder
    {
        #region Fields

        private readonly IGetAllYouNeedFromBuilder allYouNeedFromBuilder;

        private readonly PolygonOptimizer polygonOptimizer;

        private IExtrusionPathProvider extrusionPathProvider;
        private IPPBlocksBuilderHelperWrapper helperWrapper;
        /// <summary>
        /// Output list, filled in call order by AddBlock and InsertComment.
        /// </summary>
        private readonly List<PPBlock> blocks;
        private readonly bool hasReinforcedInfills;
        private readonly bool hasReinforcedInsets;
        private int currentLayer;
        private long currentZum;
        /// <summary>
        /// Last plastic delta per slot index. The constructor seeds it with 0 for plastic slots and
        /// with a negative tool-change retraction for composite-only slots.
        /// </summary>
        private Dictionary<int, double> lastExtrudePlastic;
        /// <summary>
        /// Last fiber delta per composite slot index, seeded with -1.
        /// </summary>
        private Dictionary<int, double> lastExtruderFiber;
        /// <summary>
        /// Fan percentage keyed by fan index, seeded with 0 for every fan found on a used extruder.
        /// </summary>
        private Dictionary<int, int> fanPercents;
        /// <summary>
        /// End point of the most recent move or arc move; the next straight move starts here.
        /// </summary>
        private IntPoint lastPoint;
        private ISEMPP lastSlot;
        private readonly IBlockFactory blockFactory;
        private PrinterState? printerState;
        private readonly SessionSet? session;
        private List<ISEMPPPlastic> plasticSlots;
        private List<ISEMPPComposite> compositeSlots;
        private readonly List<MicroLayerContours>? layerContours;
        private const double Tolerance = 1e-6;

        #endregion Fields

        #region Constructor

        public PolygonOptimizer PolygonOptimizer => polygonOptimizer;

        public void SetExtrusionPathProvider(IExtrusionPathProvider provider) =>
    this.extrusionPathProvider = provider;

        [ExcludeFromCodeCoverage]
        public void SetPPHelper(IPPBlocksBuilderHelperWrapper helper) =>
    this.helperWrapper = helper;

        public bool HasReinforcedInfills => hasReinforcedInfills;

        public bool HasReinforcedInsets => hasReinforcedInsets;

        public int CurrentLayer
        {
            get => currentLayer;
            set => currentLayer = value;
        }

        public long CurrentZUM
        {
            get => currentZum;
            set => currentZum = value;
        }

        /// <summary>
        /// Stores the caller's dictionary itself rather than a copy, so later writes by this
        /// builder are visible to the caller and the reverse.
        /// </summary>
        public void SetLastExtrudePlastic(Dictionary<int, double> lastExtrudePlastic) =>
    this.lastExtrudePlastic = lastExtrudePlastic;

        public void SetLastExtruderFiber(Dictionary<int, double> lastExtrudeFiber) =>
    this.lastExtruderFiber = lastExtrudeFiber;

        public void SetLastFanSpeed(Dictionary<int, int> lastFanSpeed) =>
    this.fanPercents = lastFanSpeed;

        public IntPoint LastPoint { get => lastPoint; private set => lastPoint = value; }

        public int CurrentAcceleration => PrinterState.Acceleration;

        public int CurrentJerk => PrinterState.Jerk;

        public PrinterState PrinterState
        {
            get => printerState;
            set => printerState = value;
        }

        public void SetAllSlotsP(List<ISEMPPPlastic> allSlotsP) =>
    this.plasticSlots = allSlotsP;

        public void SetAllSlotsC(List<ISEMPPComposite> allSlotsC) =>
    this.compositeSlots = allSlotsC;

        public PPBlocksCollectionBuilder(
            IBlockFactory factory,
            IPPBlocksBuilderHelperWrapper helper,
            SessionSet? sessionSet,
            List<MicroLayerContours>? microLayerContours,
            bool hasReinforcedInsets,
            bool hasReinforcedInfills)
        {
            allYouNeedFromBuilder = new BuilderAccessor(this);

            this.hasReinforcedInsets = hasReinforcedInsets;
            this.hasReinforcedInfills = hasReinforcedInfills;            
            helperWrapper = helper;
            blockFactory = factory;
            session = sessionSet;
            this.PrinterState = PPBlocksBuilderHelper.CompatCreatePrinterState(session);
            polygonOptimizer = new PolygonOptimizer();
            layerContours = microLayerContours;

            // A null session ends construction here with an exception carrying a numeric code; the
            // slot gathering below dereferences session throughout.
            if (session == null) throw new Exception("2001042");
            blocks = [];
            lastExtruderFiber = [];
            lastExtrudePlastic = [];
            fanPercents = [];

            // Brim and skirt slots are taken only when their profile flag is on; the other plastic
            // slots are taken whenever they are present.
            var l = new List<ISEMPPPlastic>();

            if (session.Profile.GenerateBrim)
            {
                if (session.BrimSlot != null)
                    l.Add(session.BrimSlot);
            }

            if (session.Profile.GenerateSkirt)
            {
                if (session.SkirtSlot != null)
                    l.Add(session.SkirtSlot);
            }

            if (session.Inset0Slot != null)
                l.Add(session.Inset0Slot);

            if (session.InsetPlasticSlot != null)
                l.Add(session.InsetPlasticSlot);

            if (session.InfillSolidSlot != null)
                l.Add(session.InfillSolidSlot);

            if (session.InfillPlasticCellularSlot != null)
                l.Add(session.InfillPlasticCellularSlot);

            if (session.Profile.GenerateSupport)
                l.Add(session.SupportSlot);

            // Deduplicated with ExtruderComparer, so several roles printed by the same extruder
            // collapse into one entry. Distinct keeps the first match in the order added above:
            // brim, skirt, inset0, inset, solid infill, cellular infill, support.
            plasticSlots = l.Distinct(SEMPPPlastic.ExtruderComparer).ToList();

            // Fiber slots are considered only when the profile allows fiber, and each one only if
            // its reinforcement flag was passed to the constructor.
            var cl = new List<ISEMPPComposite>();
            if (session.Profile.AllowGenerateFiber)
            {
                if (this.HasReinforcedInfills)
                    cl.Add(session.InfillFiberSlot);
                if (this.HasReinforcedInsets)
                    cl.Add(session.InsetFiberSlot);
            }

            compositeSlots = cl.Distinct(SEMPPComposite.SlotPFComparer).ToList();

            // Fan entries are keyed by fan index rather than by slot, and the ContainsKey check
            // lets several extruders share one fan without a duplicate-key exception.
            foreach (var c in plasticSlots)
            {
                if (c.Extruder.HasFan.Total)
                {
                    if (!fanPercents.ContainsKey(c.Extruder.FanIndex.Total))
                        fanPercents.Add(c.Extruder.FanIndex.Total, 0);
                }
            }
            foreach (var c in compositeSlots)
            {
                if (c.ExtruderC.HasFan.Total)
                {
                    if (!fanPercents.ContainsKey(c.ExtruderC.FanIndex.Total))
                        fanPercents.Add(c.ExtruderC.FanIndex.Total, 0);
                }
            }

            // Dictionary.Add throws on a repeated key, so this relies on the deduplicated plastic
            // slots having distinct SlotIndex values.
            foreach (var slot in plasticSlots)
            {
                lastExtrudePlastic.Add(slot.SlotIndex, 0);
            }

            if (session.Profile.AllowGenerateFiber &&
                (this.HasReinforcedInfills || this.HasReinforcedInsets)
                )
            {
                foreach (var slot in compositeSlots)
                {
                    // A composite slot whose index already belongs to a plastic slot keeps its 0.
                    // Otherwise it starts at minus the tool-change retraction: a retraction of 2.0
                    // with an additional retract of 0.5 gives -2.5, and a retraction of 0 or less
                    // gives 0 with no additional amount.
                    if (!lastExtrudePlastic.ContainsKey(slot.SlotIndex))
                    {
                        double retract = slot.Composite.RetractionLengthOnToolChange.Total > 0 ?
                            slot.Composite.RetractionLengthOnToolChange.Total + session.Printer.AdditionalRetract.Total :
                            0;

                        // в связи с добавлением запуска экструзии точно в начале линии печати, мы перенесем ретракт
                        // второго экструдера в пред. линию печати
                        lastExtrudePlastic.Add(slot.SlotIndex, -retract);
                    }

                    // Every composite slot starts with -1 as its last fiber delta; a repeated
                    // SlotIndex here would make Add throw.
                    lastExtruderFiber.Add(slot.SlotIndex, -1);
                }
            }

            currentLayer = 0;
        }

        #endregion Constructor

        /// <summary>
        /// Returns the internal list itself, so the caller sees later additions and can change it.
        /// </summary>
        public List<PPBlock> GetBlocks() => this.blocks;

        #region Methods (sync with PPBlocksCollectionBuilder)

        public void AddBlock(PPBlock block)
        {
            // Null blocks are dropped silently, so nothing added through here puts a null into the
            // list.
            if (block != null)
                blocks.Add(block);
        }

        public void InsertComment(string text, int index)
        {
            Comment c = blockFactory.CreateComment(text);
            // index must lie between 0 and the current block count, or List.Insert throws.
            // Inserting shifts every later block by one, so indices captured earlier become stale.
            blocks.Insert(index, c);
        }

        public void AddExtrusionP(ISEMPPPlastic slotP, int speed, double extrusionDeltaPlastic)
        {
            var preSlot = (ISEMPP)slotP;

            // A zero or negative delta returns before consumption, the block list, the last delta
            // or lastSlot are touched.
            if (extrusionDeltaPlastic <= 0) return;

            var slot = PrinterState.GetSlotById(preSlot.SlotIndex);

            // Consumption is charged before the block is created, so the slot's totals include
            // every extrusion this builder emits.
            slot.Consumption.AddExtrusionAmountPlastic(extrusionDeltaPlastic);

            // Fiber is passed as 0.0 because a plastic slot extrudes no fiber.
            Extrude block = blockFactory.CreateExtrusion(preSlot.SlotIndex, speed, extrusionDeltaPlastic, 0.0);
            AddBlock(block);

            lastExtrudePlastic[preSlot.SlotIndex] = extrusionDeltaPlastic;
            lastSlot = slotP;
        }

        /// <summary>
        /// Unlike AddExtrusionP there is no guard here: zero amounts still produce a block and are
        /// charged to consumption.
        /// </summary>
        public void AddExtrusionPF(ISEMPPComposite slotC, double extrusionDeltaPlastic, double extrusionDeltaFiber, int speed)
        {
            var preSlot = (ISEMPP)slotC;
            var slot = PrinterState.GetSlotById(preSlot.SlotIndex);
            slot.Consumption.AddExtrusionAmountPlastic(extrusionDeltaPlastic);
            slot.Consumption.AddExtrusionAmountFiber(extrusionDeltaFiber);

            Extrude block = blockFactory.CreateExtrusion(preSlot.SlotIndex, speed, extrusionDeltaPlastic, extrusionDeltaFiber);
            AddBlock(block);

            // Last deltas change only for non-zero amounts, so a plastic-only push leaves the
            // fiber value untouched, including its -1 seed, and a fiber-only push does the same
            // for plastic.
            if (extrusionDeltaPlastic != 0)
                lastExtrudePlastic[preSlot.SlotIndex] = extrusionDeltaPlastic;
            if (extrusionDeltaFiber != 0)
                lastExtruderFiber[preSlot.SlotIndex] = extrusionDeltaFiber;

            lastSlot = slotC;
        }

        /// <summary>
        /// Draws a straight move from LastPoint to endPoint, then makes endPoint the new LastPoint.
        /// The start point is copied into a new IntPoint before it is handed to the factory.
        /// </summary>
        public void AddMove(ISEMPPPlastic slotP, IntPoint endPoint, double extrusionDeltaPlastic, int speed, double timeCorrection = 0)
        {
            var preSlot = (ISEMPP)slotP;

            var slot = PrinterState.GetSlotById(preSlot.SlotIndex);
            slot.Consumption.AddExtrusionAmountPlastic(extrusionDeltaPlastic);

            IntPoint startPoint = new IntPoint(LastPoint);
            Move block = blockFactory.CreateMove(startPoint, endPoint, extrusionDeltaPlastic, 0, speed);
            AddBlock(block);

            lastPoint = endPoint;
            lastSlot = slotP;
            // Recorded even when the delta is zero or negative, unlike in AddExtrusionP.
            lastExtrudePlastic[preSlot.SlotIndex] = extrusionDeltaPlastic;
        }

        /// <summary>
        /// The arc's start point comes from the caller, not from LastPoint; only its end point
        /// updates LastPoint for the next move.
        /// </summary>
        public void AddArcMove(ISEMPPPlastic slotP, IntPoint startPoint, IntPoint endPoint, IntPoint centerPoint, ArcMoveType moveType, double extrusionDeltaPlastic, int speed)
        {
            var preSlot = (ISEMPP)slotP;
            var slot = PrinterState.GetSlotById(preSlot.SlotIndex);
            slot.Consumption.AddExtrusionAmountPlastic(extrusionDeltaPlastic);

            ArcMove block = blockFactory.CreateArcMove(startPoint, endPoint, centerPoint, moveType,
                extrusionDeltaPlastic, 0, speed);
            AddBlock(block);

            lastPoint = endPoint;
            lastSlot = slotP;
            lastExtrudePlastic[preSlot.SlotIndex] = extrusionDeltaPlastic;
        }

        /// <summary>
        /// Composite version of the straight move: plastic and fiber are both charged, and both
        /// last values are overwritten even when zero, unlike in AddExtrusionPF.
        /// </summary>
        public void AddMove(ISEMPPComposite slotC, IntPoint endPoint, double extrusionDeltaPlastic,
            double extrusionDeltaFiber, int speed, double timeCorrection = 0)
        {
            var preSlot = (ISEMPP)slotC;
            var slot = PrinterState.GetSlotById(preSlot.SlotIndex);

            slot.Consumption.AddExtrusionAmountPlastic(extrusionDeltaPlastic);
            slot.Consumption.AddExtrusionAmountFiber(extrusionDeltaFiber);

            IntPoint startPoint = new IntPoint(LastPoint);
            Move block = blockFactory.CreateMove(startPoint, endPoint, extrusionDeltaPlastic, extrusionDeltaFiber,
                speed);
            AddBlock(block);

            lastPoint = endPoint;
            lastSlot = slotC;
            lastExtrudePlastic[preSlot.SlotIndex] = extrusionDeltaPlastic;
            lastExtruderFiber[preSlot.SlotIndex] = extrusionDeltaFiber;
        }
        #endregion Methods (sync with PPBlocksCollectionBuilder)
    }
}
