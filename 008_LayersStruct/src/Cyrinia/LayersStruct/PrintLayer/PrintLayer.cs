/*
 * Holds one print layer's content (model layers, skirt, brim, three support groups, wipe tower
 * segments and an optional fiber preparation) and turns it into blocks for an
 * IPPBlocksCollectionBuilder. Prepare must run first. It orders each part, moves the wipe tower
 * segments to this layer's Z, rebuilds ExtrudersEntities through HandleFiberBlock and
 * HandlePlasticBlock according to FiberPrintOrder, and sums the estimated time into PrintTime.
 * GenerateBlocksToCollection then writes blocks in a fixed order: layer markers and heatups,
 * first-layer fiber, skirt and brim, the wipe tower, the supports, and finally each extruder
 * group's entities.
 */
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Engine.Util.Localization;
using Cyrinia.Aura.Engine.Util.Services;
using Cyrinia.LayersStruct.BlockFactory;
using Cyrinia.LayersStruct.PPBlocksCollection;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Infill;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Inset;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.SupportIsland;
using Cyrinia.LayersStruct.PrintLayerFirst;
using Cyrinia.SettingsDB;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings.PrintSettings;
using Cyrinia.SettingsDB.ValueGeneric;

using MSClipperLib;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;

namespace Cyrinia.LayersStruct.PrintLayer
{
    public partial class PrintLayer : IPrintLayer
    {
        /// <summary>
        /// Only created when Profile.AllowGenerateFiber is set, so it stays null otherwise and
        /// every use checks for null first.
        /// </summary>
        private readonly IFiberPreparation? fiberPreparation;
        private readonly IPPBlocksBuilderHelperWrapper blocksBuilderHelper;
        /// <summary>
        /// Optional; when null, Prepare skips the HasInset0 scan and the wipe tower segments, and
        /// GenerateBlocksToCollection prints no tower.
        /// </summary>
        private readonly IWipeTower? wipeTower;
        private readonly SessionSet sessionSet;
        /// <summary>
        /// The three support fields start as empty lists in the constructor, and Prepare replaces
        /// them with the reordered lists returned by PrepareEntities.
        /// </summary>
        private IEnumerable<ISupportIsland> supportThin;
        private IEnumerable<ISupportIsland> supportThick;
        private List<ISupportIsland> supportInterface;

        /// <summary>
        /// Casts on every access, so a session profile that is not a ProfileTotal throws
        /// InvalidCastException on the first use.
        /// </summary>
        private ProfileTotal Profile => (ProfileTotal)sessionSet.Profile;

        public long AbsoluteZUM { get; }
        public int LayerIndex { get; }
        public int MacroLayerIndex { get; }
        private int FirstLayerThicknessUM => Profile.FLThicknessUM;
        public bool IsLayerEntityMacro { get; }
        /// <summary>
        /// Wipe tower segments with their Z set to AbsoluteZUM; Prepare rebuilds this list each
        /// time it runs.
        /// </summary>
        public List<List<Segment>> WTPrintPolygons { get; private set; }
        /// <summary>
        /// Filled only when Prepare runs on layer 0; on any other layer it keeps the empty list
        /// from the constructor.
        /// </summary>
        public List<List<Segment>> WTPrintPolygonsBrim { get; private set; }
        /// <summary>
        /// Prepare sets this to true only when a wipe tower exists and some island has an inset-0
        /// outer or inner path; otherwise Prepare leaves it false.
        /// </summary>
        public bool HasInset0 { get; set; }
        public IReadOnlyCollection<ISupportIsland> SupportThin
        {
            get
            {
                // ToList makes a snapshot, so later SetSupportThin calls or Prepare reassignments
                // do not show in a collection already returned.
                return supportThin.ToList().AsReadOnly();
            }
        }
        /// <summary>
        /// Stores the given list reference as is; a null argument makes the SupportThin getter
        /// throw, because ToList rejects a null source.
        /// </summary>
        public void SetSupportThin(List<ISupportIsland> thins)
        {
            supportThin = thins;
        }
        public IReadOnlyCollection<ISupportIsland> SupportThick
        {
            get
            {
                return supportThick.ToList().AsReadOnly();
            }
        }
        public void SetSupportThick(List<ISupportIsland> thicks)
        {
            supportThick = thicks;
        }
        public IReadOnlyCollection<ISupportIsland> SupportInterface
        {
            get
            {
                // Unlike the thin and thick getters, this wraps the live list without copying, so
                // changes made to the list passed to SetSupportInterfaces show through.
                return supportInterface.AsReadOnly();
            }
        }
        public void SetSupportInterfaces(List<ISupportIsland> interfaces)
        {
            supportInterface = interfaces;
        }

        /// <summary>
        /// Sum of the time estimates from Prepare; GenerateBlocksToCollection divides it in place
        /// by the slow coefficient before using it for fan decisions.
        /// </summary>
        public double PrintTime { get; private set; }

        /// <summary>
        /// Rebuilt as an empty list in Prepare before the fiber and plastic passes run;
        /// GenerateBlocksToCollection skips it when it is null or empty.
        /// </summary>
        public List<ExtruderEntities> ExtrudersEntities { get; set; }

        public List<IModelPrintLayer> Models { get; set; }

        public IModelBrim ModelBrim { get; set; }
        public IModelSkirt ModelSkirt { get; set; }


        /// <summary>
        /// Starts with no models, empty support and wipe tower lists, and the fiber preparation
        /// only if the profile allows fiber.
        /// </summary>
        public PrintLayer(long absoluteZUM, int layerIndex, int macroLayerIndex, bool isLayerEntityMacro, SessionSet sessionSet, IPPBlocksBuilderHelperWrapper blocksBuilderHelper, ILayerStructFactory layerStructFactory, IWipeTower? wipeTower = null)
        {
            AbsoluteZUM = absoluteZUM;
            LayerIndex = layerIndex;
            MacroLayerIndex = macroLayerIndex;
            this.sessionSet = sessionSet;
            IsLayerEntityMacro = isLayerEntityMacro;
            Models = new List<IModelPrintLayer>();
            this.blocksBuilderHelper = blocksBuilderHelper;
            WTPrintPolygons = new List<List<Segment>>();
            this.wipeTower = wipeTower;
            if (Profile.AllowGenerateFiber)
                fiberPreparation = layerStructFactory.CreateFiberPreparation(sessionSet.InsetFiberSlot, sessionSet);
            supportInterface = new List<ISupportIsland>();
            supportThick = new List<ISupportIsland>();
            supportThin = new List<ISupportIsland>();
            this.WTPrintPolygonsBrim = new();
        }




        /// <summary>
        /// Writes this layer's blocks in a fixed order: markers, heatups, first-layer extras, wipe
        /// tower, supports from thick to thin to interface, then extruder groups. An empty layer
        /// stops after the wipe tower with a single travel. Prepare should have run first, because
        /// PrintTime, the wipe tower segments and ExtrudersEntities come from it.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public void GenerateBlocksToCollection(ref IPPBlocksCollectionBuilder collectionBuilder, bool isEmptyLayer = false,
            GenerationService? generationData = null, CancellationToken token = default)
        {
            // Set before any block is added, so every block that follows carries this layer's Z
            // and index.
            collectionBuilder.CurrentZUM = AbsoluteZUM;
            collectionBuilder.CurrentLayer = LayerIndex;

            // The markers are 1-based: MacroLayerIndex 0 and LayerIndex 0 are written as 1.
            collectionBuilder.AddCurrentMacroLayer(MacroLayerIndex + 1);
            collectionBuilder.AddCurrentLayer(LayerIndex + 1);

            collectionBuilder.AddActiveExtruderHeatupFast();
            collectionBuilder.AddBedHeatupFast();
            collectionBuilder.AddChamberHeatupFast();

            // The coefficient comes from the profile's minimum layer time and the Prepare
            // estimate. For example, a PrintTime of 12 with a coefficient of 1.5 becomes 8. The
            // same coefficient is passed to every entity's GenerateBlocksToCollection.
            double slowCoeficient = blocksBuilderHelper.GetSlowCoefficient(Profile.MinLayerTimeForSlowing, PrintTime);
            PrintTime /= slowCoeficient;

            // The first layer alone prints the fiber preparation (only when the builder reports
            // reinforced infills or insets), then the skirt, then the brim. Each gets its own
            // entity type, extruder and fan speed.
            if (LayerIndex == 0)
            {
                if (fiberPreparation is not null && (collectionBuilder.HasReinforcedInfills || collectionBuilder.HasReinforcedInsets))
                {
                    collectionBuilder.AddCurrentEntityType(EntityType.ReinforcementFiber);
                    blocksBuilderHelper.ChangeExtruderIfNeed(sessionSet.InsetFiberSlot, collectionBuilder: collectionBuilder);
                    blocksBuilderHelper.ChangeFanSpeedIfNeed(sessionSet.InsetFiberSlot, collectionBuilder, fiberPreparation, AbsoluteZUM, PrintTime);
                    fiberPreparation.GenerateBlocksToCollection(ref collectionBuilder, 1, null);
                }

                if (ModelSkirt is not null)
                {
                    collectionBuilder.AddCurrentEntityType(EntityType.Skirt);
                    blocksBuilderHelper.ChangeExtruderIfNeed(sessionSet.SkirtSlot, collectionBuilder: collectionBuilder);
                    blocksBuilderHelper.ChangeFanSpeedIfNeed(sessionSet.SkirtSlot, collectionBuilder, ModelSkirt, AbsoluteZUM, PrintTime);
                    ModelSkirt.GenerateBlocksToCollection(ref collectionBuilder, slowCoeficient, generationData);
                }
                if (ModelBrim is not null)
                {
                    collectionBuilder.AddCurrentEntityType(EntityType.Brim);
                    blocksBuilderHelper.ChangeExtruderIfNeed(sessionSet.BrimSlot, collectionBuilder: collectionBuilder);
                    blocksBuilderHelper.ChangeFanSpeedIfNeed(sessionSet.BrimSlot, collectionBuilder, ModelBrim, AbsoluteZUM, PrintTime);
                    ModelBrim.GenerateBlocksToCollection(ref collectionBuilder, slowCoeficient, generationData);
                }

                // Raises the extruder of the last used slot once the first-layer extras are done.
                collectionBuilder.ExtruderUp(collectionBuilder.GetLastSlot());
            }

            // The tower needs both a wipe tower and an Inset0Slot, since that slot's extruder and
            // extrusion rates print it.
            if (wipeTower is not null && sessionSet.Inset0Slot is not null)
            {
                collectionBuilder.AddComment(Loc.Instance["CommentWTPrinting"]);

                blocksBuilderHelper.ChangeExtruderIfNeed(sessionSet.Inset0Slot, wipeTower, collectionBuilder);
                blocksBuilderHelper.ChangeFanSpeedIfNeed(sessionSet.Inset0Slot, collectionBuilder, null, AbsoluteZUM, PrintTime);

                // With fiber perimeters or fiber infill enabled and InfillSBottomLayerCount at 0,
                // the brim uses the fiber first-layer rate; otherwise it uses the plain
                // first-layer rate. The tower segments use Inset0ExtrusionFilamentPerMM in both
                // branches. On layers above 0 the brim list is empty.
                if ((Profile.GenerateFiberPerimeters || Profile.GenerateFiberInfill) && Profile.InfillSBottomLayerCount == 0)
                {
                    collectionBuilder.AddMovePolygons(sessionSet.Inset0Slot, WTPrintPolygonsBrim, sessionSet.Profile.Inset0ExtrusionFilamentPerMMFiberFL, Profile.WipeTowerPrintSpeed);
                    collectionBuilder.AddMovePolygonsForWipeTower(sessionSet.Inset0Slot, WTPrintPolygons, sessionSet.Profile.Inset0ExtrusionFilamentPerMM, Profile.WipeTowerPrintSpeed);
                }
                else
                {
                    collectionBuilder.AddMovePolygons(sessionSet.Inset0Slot, WTPrintPolygonsBrim, sessionSet.Profile.Inset0ExtrusionFilamentPerMMFL, Profile.WipeTowerPrintSpeed);
                    collectionBuilder.AddMovePolygonsForWipeTower(sessionSet.Inset0Slot, WTPrintPolygons, sessionSet.Profile.Inset0ExtrusionFilamentPerMM, Profile.WipeTowerPrintSpeed);
                }
                collectionBuilder.AddComment(Loc.Instance["CommentWTPrintEnd"]);
            }

            // For an empty layer, the head travels to the builder's last X and Y at this layer's
            // Z, with a Z hop if the profile asks for one, and the method returns without supports
            // or entities. Any wipe tower above has already been printed.
            if (isEmptyLayer)
            {
                long x = collectionBuilder.LastPoint.X;
                long y = collectionBuilder.LastPoint.Y;
                IntPoint travelPoint = new IntPoint(x, y, AbsoluteZUM);
                collectionBuilder.AddTravel(collectionBuilder.GetLastSlot(), travelPoint, Profile.DoZHop);
                return;
            }

            // Each support group sets its entity type and extruder once for the whole group, then
            // sets the fan speed for each island before generating it.
            if (this.SupportThick is not null && this.SupportThick.Any())
            {
                collectionBuilder.AddCurrentEntityType(EntityType.SupportThickPlastic);
                blocksBuilderHelper.ChangeExtruderIfNeed(sessionSet.SupportSlot, wipeTower, collectionBuilder);
                foreach (var support in SupportThick)
                {
                    blocksBuilderHelper.ChangeFanSpeedIfNeed(sessionSet.SupportSlot, collectionBuilder, support, AbsoluteZUM, PrintTime);
                    support.GenerateBlocksToCollection(ref collectionBuilder, slowCoeficient, generationData);
                }
            }
            if (this.SupportThin is not null && this.SupportThin.Any())
            {
                collectionBuilder.AddCurrentEntityType(EntityType.SupportThinPlastic);
                blocksBuilderHelper.ChangeExtruderIfNeed(sessionSet.SupportSlot, wipeTower, collectionBuilder);
                foreach (var support in SupportThin)
                {
                    blocksBuilderHelper.ChangeFanSpeedIfNeed(sessionSet.SupportSlot, collectionBuilder, support, AbsoluteZUM, PrintTime);
                    support.GenerateBlocksToCollection(ref collectionBuilder, slowCoeficient, generationData);
                }
            }
            if (this.SupportInterface is not null && this.SupportInterface.Any())
            {
                collectionBuilder.AddCurrentEntityType(EntityType.SupportInterfacePlastic);
                blocksBuilderHelper.ChangeExtruderIfNeed(sessionSet.InterfaceSupportSlot, wipeTower, collectionBuilder);
                foreach (var support in SupportInterface)
                {
                    blocksBuilderHelper.ChangeFanSpeedIfNeed(sessionSet.InterfaceSupportSlot, collectionBuilder, support, AbsoluteZUM, PrintTime);
                    support.GenerateBlocksToCollection(ref collectionBuilder, slowCoeficient, generationData);
                }
            }

            // The extruder changes once per group, so entities within one ExtruderEntities are
            // printed back to back on the same extruder.
            if (ExtrudersEntities is not null && ExtrudersEntities.Any())
            {
                foreach (var extruderEntity in ExtrudersEntities)
                {
                    blocksBuilderHelper.ChangeExtruderIfNeed(extruderEntity.Extruder, wipeTower, collectionBuilder);

                    foreach (var emppEntity in extruderEntity.Entities)
                    {
                        // These type checks are independent ifs, so an entity that implements
                        // several of the interfaces records each matching type in this order.
                        if (emppEntity is IInset0Plastic)
                            collectionBuilder.AddCurrentEntityType(EntityType.Inset0Plastic);

                        if (emppEntity is IMicroInfill)
                            collectionBuilder.AddCurrentEntityType(EntityType.MicroInfill);

                        if (emppEntity is IOverhangMicroInfill)
                            collectionBuilder.AddCurrentEntityType(EntityType.OverhangMicroInfill);

                        if (emppEntity is IOverhangSolidInfill)
                            collectionBuilder.AddCurrentEntityType(EntityType.OverhangSolidInfill);

                        if (emppEntity is IInsetXPlastic)
                            collectionBuilder.AddCurrentEntityType(EntityType.InsetXPlastic);

                        if (emppEntity is ISolidInfill)
                            collectionBuilder.AddCurrentEntityType(EntityType.SolidInfill);

                        if (emppEntity is ICellularInfill)
                            collectionBuilder.AddCurrentEntityType(EntityType.CellularInfill);
                        
                        if (emppEntity is IInsetXFiber)
                            collectionBuilder.AddCurrentEntityType(EntityType.InsetXFibert);

                        if (emppEntity is IFiberInfill)
                            collectionBuilder.AddCurrentEntityType(EntityType.FiberInfill);

                        blocksBuilderHelper.ChangeFanSpeedIfNeed(extruderEntity.Extruder, collectionBuilder, emppEntity, AbsoluteZUM, PrintTime);

                        // Inset 0, micro infill and overhang micro infill use the Inset0
                        // acceleration and every other entity uses the regular one. A command is
                        // added only when the value differs from the builder's current
                        // acceleration, which avoids repeated commands.
                        if (sessionSet.Printer.UseAccelerations.Total)
                        {
                            if (emppEntity is IInset0Plastic || emppEntity is IMicroInfill || emppEntity is IOverhangMicroInfill)
                            {
                                if (collectionBuilder.CurrentAcceleration != sessionSet.Printer.Inset0Acceleration.Total)
                                    collectionBuilder.AddSetAcceleration(sessionSet.Printer.Inset0Acceleration.Total);
                            }
                            else
                            {
                                if (collectionBuilder.CurrentAcceleration != sessionSet.Printer.RegularAcceleration.Total)
                                    collectionBuilder.AddSetAcceleration(sessionSet.Printer.RegularAcceleration.Total);
                            }
                        }
                        // Jerk follows the same split and the same skip-if-unchanged rule as
                        // acceleration above.
                        if (sessionSet.Printer.UseJerks.Total)
                        {
                            if (emppEntity is IInset0Plastic || emppEntity is IMicroInfill || emppEntity is IOverhangMicroInfill)
                            {
                                if (collectionBuilder.CurrentJerk != sessionSet.Printer.Inset0Jerk.Total)
                                    collectionBuilder.AddSetJerk(sessionSet.Printer.Inset0Jerk.Total);
                            }
                            else
                            {
                                if (collectionBuilder.CurrentJerk != sessionSet.Printer.RegularJerk.Total)
                                    collectionBuilder.AddSetJerk(sessionSet.Printer.RegularJerk.Total);
                            }
                        }
                        emppEntity.GenerateBlocksToCollection(ref collectionBuilder, slowCoeficient, generationData);
                    }
                }
            }
        }
        /// <summary>
        /// Orders every part of the layer and estimates its time, threading lastPointRef through
        /// each step so that each part starts from where the previous one ended. The order is fiber
        /// preparation, skirt, brim, thick, thin and interface supports, wipe tower, then the fiber
        /// and plastic passes. The builder is kept in preparingBuilder.
        /// </summary>
        public void Prepare(IPPBlocksCollectionBuilder collectionBuilder, ref IntPoint lastPointRef, CancellationToken cancellationToken = default)
        {
            preparingBuilder = collectionBuilder;
            // Captured once and passed to each Handle call; the check before the final plastic
            // pass reads the builder flags again instead.
            bool needLookForRein = collectionBuilder.HasReinforcedInfills || collectionBuilder.HasReinforcedInsets;

            double time = 0;

            // Flattens the island lists of all models that have at least one island into one list
            // used by the fiber and plastic passes.
            List<IPrintIsland> islands = PolygonHelper.Flatten<IPrintIsland>(Models.Where(x => x.Islands is not null && x.Islands.Any()).Select(x => x.Islands).ToList());

            // Unlike GenerateBlocksToCollection, which prints fiber preparation only on layer 0,
            // its time is added here on every layer where it exists.
            if (fiberPreparation is not null)
                time += fiberPreparation.Prepare(collectionBuilder, ref lastPointRef, default);

            if (ModelSkirt is not null)
                time += ModelSkirt.Prepare(collectionBuilder, ref lastPointRef, default);

            if (ModelBrim is not null)
                time += ModelBrim.Prepare(collectionBuilder, ref lastPointRef, default);
            // PrepareEntities returns the parts in their new order together with their time; the
            // field is replaced with that order, which GenerateBlocksToCollection later follows.
            if (supportThick.TrueAny())
            {
                var supports = new List<IGenerateBlocks>();
                supports.AddRange(supportThick);
                var tupl = blocksBuilderHelper.PrepareEntities(collectionBuilder, supports, ref lastPointRef, cancellationToken);
                supportThick = tupl.parts.Cast<ISupportIsland>().ToList();
                time += tupl.time;
            }
            if (supportThin.TrueAny())
            {
                var supports = new List<IGenerateBlocks>();
                supports.AddRange(supportThin);
                var tupl = blocksBuilderHelper.PrepareEntities(collectionBuilder, supports, ref lastPointRef, cancellationToken);
                supportThin = tupl.parts.Cast<ISupportIsland>().ToList();
                time += tupl.time;
            }
            if (supportInterface.TrueAny())
            {
                var supports = new List<IGenerateBlocks>();
                supports.AddRange(supportInterface);
                var tupl = blocksBuilderHelper.PrepareEntities(collectionBuilder, supports, ref lastPointRef, cancellationToken);
                supportInterface = tupl.parts.Cast<ISupportIsland>().ToList();
                time += tupl.time;
            }

            HasInset0 = false;

            if (wipeTower is not null)
            {
                foreach (var model in Models)
                {
                    if (model.Islands.TrueAny())
                    {
                        // An island counts when its Insets0Plastic list exists and at least one
                        // inset in it has non-empty Outers or Inners.
                        if (model.Islands.Count(x => x.Insets0Plastic is not null
                            && (x.Insets0Plastic.Count(inset => inset.Outers.TrueAny()) > 0 || x.Insets0Plastic.Count(inset => inset.Inners.TrueAny()) > 0)) > 0)
                        {
                            HasInset0 = true;
                            break;
                        }
                    }
                }

                // On layer 0 both the tower segments and the brim are taken from the wipe tower,
                // their start and end points get this layer's Z with X and Y kept, and their time
                // is estimated at the first-layer speed. Later layers take only the tower segments
                // and estimate their time at Inset0Speed.
                if (LayerIndex == 0)
                {
                    WTPrintPolygons = wipeTower.PrintPolygons.Clone();
                    WTPrintPolygons.ForEach(x =>
                    {
                        x.ForEach(y =>
                        {
                            y.Start = new IntPoint(y.Start.X, y.Start.Y, AbsoluteZUM);
                            y.End = new IntPoint(y.End.X, y.End.Y, AbsoluteZUM);
                        });
                    });
                    WTPrintPolygonsBrim = wipeTower.Brim.Clone();
                    WTPrintPolygonsBrim.ForEach(x =>
                    {
                        x.ForEach(y =>
                        {
                            y.Start = new IntPoint(y.Start.X, y.Start.Y, AbsoluteZUM);
                            y.End = new IntPoint(y.End.X, y.End.Y, AbsoluteZUM);
                        });
                    });
                    time += collectionBuilder.GetTimeForSegments(WTPrintPolygons, Profile.FLSpeed);

                    time += collectionBuilder.GetTimeForSegments(WTPrintPolygonsBrim, Profile.FLSpeed);
                }
                else
                {
                    WTPrintPolygons = wipeTower.PrintPolygons.Clone();
                    WTPrintPolygons.ForEach(x =>
                    {
                        x.ForEach(y =>
                        {
                            y.Start = new IntPoint(y.Start.X, y.Start.Y, AbsoluteZUM);
                            y.End = new IntPoint(y.End.X, y.End.Y, AbsoluteZUM);
                        });
                    });
                    time += collectionBuilder.GetTimeForSegments(WTPrintPolygons, Profile.Inset0Speed);
                }
            }

            // Cleared before the passes below so that each Prepare builds the extruder groups from
            // scratch.
            ExtrudersEntities = new List<ExtruderEntities>();

            // With FiberFirst, the fiber pass runs before any plastic pass.
            if (needLookForRein)
            {
                if (Profile.FiberPrintOrder is FiberPrintOrder.FiberFirst)
                {
                    time += HandleFiberBlock(needLookForRein, islands, ref lastPointRef);
                }
            }

            // The inset slot goes first: Inset0Slot on layer 0 and InsetPlasticSlot on later
            // layers, followed by the other session slots in their order. For example, slots [A,
            // B, C] with InsetPlasticSlot B give [B, A, C]. Distinct then removes any repeats.
            List<ISEMPPPlastic> plasticSlots = null!;
            // Entity types for the main plastic pass; Inset0Plastic is added below depending on
            // the fiber order.
            EntityType requireEntities = EntityType.MicroInfill | EntityType.InsetXPlastic | EntityType.SolidInfill | EntityType.CellularInfill | EntityType.OverhangMicroInfill | EntityType.OverhangSolidInfill;

            if (LayerIndex == 0)
            {
                plasticSlots = sessionSet.CurrentSessionPSEMs.Where(x => !x.Equals(sessionSet.Inset0Slot)).ToList();
                plasticSlots.Insert(0, sessionSet.Inset0Slot);
            }
            else
            {
                plasticSlots = sessionSet.CurrentSessionPSEMs.Where(x => !x.Equals(sessionSet.InsetPlasticSlot)).ToList();
                plasticSlots.Insert(0, sessionSet.InsetPlasticSlot);

            }

            plasticSlots = plasticSlots.Distinct().ToList();

            // Inset 0 is left out of the main pass only when reinforcement is present and the
            // order is FiberBeforeInset0. That gives plastic without inset 0, then fiber, then a
            // separate inset 0 pass. FiberLast gives plastic then fiber, and FiberFirst gives
            // fiber then plastic. Any other order value runs no fiber pass here.
            if (needLookForRein)
            {
                if (Profile.FiberPrintOrder != FiberPrintOrder.FiberBeforeInset0)
                    requireEntities |= EntityType.Inset0Plastic;
            }
            else
                requireEntities |= EntityType.Inset0Plastic;
            time += HandlePlasticBlock(needLookForRein, plasticSlots, requireEntities, islands, ref lastPointRef);
            if (needLookForRein)
            {
                if (Profile.FiberPrintOrder == FiberPrintOrder.FiberBeforeInset0 || Profile.FiberPrintOrder == FiberPrintOrder.FiberLast)
                {
                    time += HandleFiberBlock(needLookForRein, islands, ref lastPointRef);
                }
            }
            // The trailing pass prints only Inset0Plastic, finishing the FiberBeforeInset0
            // sequence after the fiber pass.
            if (collectionBuilder.HasReinforcedInfills || collectionBuilder.HasReinforcedInsets)
            {
                if (Profile.FiberPrintOrder == FiberPrintOrder.FiberBeforeInset0)
                    time += HandlePlasticBlock(needLookForRein, plasticSlots, EntityType.Inset0Plastic, islands, ref lastPointRef);
            }

            // PrintTime is overwritten rather than added to, so running Prepare again replaces the
            // earlier estimate.
            this.PrintTime = time;
        }


        /// <summary>
        /// A layer is non-empty when any model reports non-empty or any of the three support groups
        /// has an item; null Models counts as having no models.
        /// </summary>
        public bool IsEmpty()
        {
            if (Models is not null &&
                Models.Any() && Models.Count(x => !x.IsEmpty()) != 0)
                return false;
            if (SupportThick.TrueAny() || SupportInterface.TrueAny() || SupportThin.TrueAny())
                return false;

            return true;
        }
        /// <summary>
        /// True when at least one model reports reinforced insets; null or empty Models gives
        /// false.
        /// </summary>
        public bool HasReinforcedInsets()
        {
            if (Models is not null &&
                Models.Any())
            {
                return Models.Count(x => x.HasReinforcedInsets()) > 0;
            }
            return false;
        }
        /// <summary>
        /// Same rule as HasReinforcedInsets, applied to reinforced infills.
        /// </summary>
        public bool HasReinforcedInfills()
        {
            if (Models is not null &&
                Models.Any())
            {
                return Models.Count(x => x.HasReinforcedInfills()) > 0;
            }
            return false;
        }

        /// <summary>
        /// Pairs one extruder with the entities it prints, in print order;
        /// GenerateBlocksToCollection switches to Extruder once and then generates Entities in
        /// sequence. Copies of this struct share the same Entities list.
        /// </summary>
        public struct ExtruderEntities
        {
            ISEMPP _extruder;
            List<IGenerateBlocks> _entities;

            public ISEMPP Extruder { readonly get => _extruder; set => _extruder = value; }
            public List<IGenerateBlocks> Entities { readonly get => _entities; set => _entities = value; }
        }
    }
}
