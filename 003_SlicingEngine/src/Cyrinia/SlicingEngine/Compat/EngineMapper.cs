/*
 * Converts the slicing engine's layer structures and postprocessor blocks into DTO counterparts,
 * with one static Map overload per source type. The overloads call each other top-down. A
 * PrintLayerMacro maps its print layers. Each layer maps its model and support collections, each
 * model layer its islands, and each island its inset and infill groups, down to segments and
 * polygon fibers. Nested collections go through Select, so nesting and element order are kept, and
 * the work is deferred until the resulting sequences are enumerated.
 */
using System;
using Cyrinia.Aura.Engine.PostProcessor.Blocks;
using Cyrinia.Aura.Models.DTO.Engine;
using Cyrinia.LayersStruct.PrintLayerFirst;
using System.Linq;
using Cyrinia.LayersStruct;
using Cyrinia.LayersStruct.PrintLayer;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Infill;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Inset;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.SupportIsland;
using BlockTypeDiscriminator = Cyrinia.Aura.Models.DTO.Engine.BlockTypeDiscriminator;

namespace Cyrinia.SlicingEngine.Compat
{
    /// <summary>
    /// The overloads share the name Map so that method groups such as Select(Map) bind to the right
    /// overload by element type at compile time. A source type with no matching overload therefore
    /// fails to compile rather than failing at runtime.
    /// </summary>
    public static class EngineMapper
    {
        /// <summary>
        /// Tags the block with a discriminator matching its runtime type and passes the same block
        /// instance along with it; the block itself is not copied or converted here.
        /// </summary>
        public static PPBlockDTO Map(PPBlock block)
        {
            // Arms are tested top to bottom and the first matching type wins, so a block type that
            // derives from another listed type must come before its base. A null block matches no
            // type pattern and reaches the discard arm, which throws.
            return block switch
            {
                Acceleration                  => new PPBlockDTO(BlockTypeDiscriminator.Acceleration, block),
                BedHeatupSlow                 => new PPBlockDTO(BlockTypeDiscriminator.BedHeatupSlow, block),
                BedHeatupFast                 => new PPBlockDTO(BlockTypeDiscriminator.BedHeatupFast, block),
                ChamberHeatupSlow             => new PPBlockDTO(BlockTypeDiscriminator.ChamberHeatupSlow, block),
                ChamberHeatupFast             => new PPBlockDTO(BlockTypeDiscriminator.ChamberHeatupFast, block),
                ChangeExtruder                => new PPBlockDTO(BlockTypeDiscriminator.ChangeExtruder, block),
                Comment                       => new PPBlockDTO(BlockTypeDiscriminator.Comment, block),
                CurrentEntityType             => new PPBlockDTO(BlockTypeDiscriminator.CurrentEntityType, block),
                CurrentLayer                  => new PPBlockDTO(BlockTypeDiscriminator.CurrentLayer, block),
                CurrentMacroLayer             => new PPBlockDTO(BlockTypeDiscriminator.CurrentMacroLayer, block),
                CustomText                    => new PPBlockDTO(BlockTypeDiscriminator.CustomText, block),
                Cut                           => new PPBlockDTO(BlockTypeDiscriminator.Cut, block),
                Delay                         => new PPBlockDTO(BlockTypeDiscriminator.Delay, block),
                EndReinforcedPolygon          => new PPBlockDTO(BlockTypeDiscriminator.EndReinforcedPolygon, block),
                Extrude                       => new PPBlockDTO(BlockTypeDiscriminator.Extrude, block),
                ExtruderHeatupSlow            => new PPBlockDTO(BlockTypeDiscriminator.ExtruderHeatupSlow, block),
                ExtruderHeatupFast            => new PPBlockDTO(BlockTypeDiscriminator.ExtruderHeatupFast, block),
                FanOn                         => new PPBlockDTO(BlockTypeDiscriminator.FanOn, block),
                Home                          => new PPBlockDTO(BlockTypeDiscriminator.Home, block),
                Jerk                          => new PPBlockDTO(BlockTypeDiscriminator.Jerk, block),
                LayersCount                   => new PPBlockDTO(BlockTypeDiscriminator.LayersCount, block),
                Move                          => new PPBlockDTO(BlockTypeDiscriminator.Move, block),
                Parking                       => new PPBlockDTO(BlockTypeDiscriminator.Parking, block),
                ResetExtrusion                => new PPBlockDTO(BlockTypeDiscriminator.ResetExtrusion, block),
                Retract                       => new PPBlockDTO(BlockTypeDiscriminator.Retract, block),
                SetAbsolutePositioning        => new PPBlockDTO(BlockTypeDiscriminator.SetAbsolutePositioning, block),
                SetExtruderMode               => new PPBlockDTO(BlockTypeDiscriminator.SetExtruderMode, block),
                SetUnitsToMM                  => new PPBlockDTO(BlockTypeDiscriminator.SetUnitsToMM, block),
                StartReinforcedPolygon        => new PPBlockDTO(BlockTypeDiscriminator.StartReinforcedPolygon, block),
                SynchronizeMotions            => new PPBlockDTO(BlockTypeDiscriminator.SynchronizeMotions, block),
                Travel                        => new PPBlockDTO(BlockTypeDiscriminator.Travel, block),
                Unparking                     => new PPBlockDTO(BlockTypeDiscriminator.Unparking, block),
                CustomizedCodeBlock           => new PPBlockDTO(BlockTypeDiscriminator.CustomizedCodeBlock, block),
                ArcMove                       => new PPBlockDTO(BlockTypeDiscriminator.ArcMove, block),
                _ => throw new Exception($"Unknown postprocessor block: {block}"),
            };
        }
        
        /// <summary>
        /// Copies the four segment values one to one, with no unit conversion or rounding.
        /// </summary>
        public static SegmentDTO Map(Cyrinia.Aura.Engine.Util.GeometryBasics.Segment segment)
        {
            return new SegmentDTO(
                segment.StartPoint,
                segment.EndPoint,
                segment.ExtrusionWidthCorrection,
                segment.Speed
            );
        }
        
        /// <summary>
        /// Polygon and Tail are mapped as two separate sequences, each in its original order. For
        /// example, a fiber with 4 polygon elements and 1 tail element yields a DTO whose sequences
        /// hold 4 and 1 mapped elements.
        /// </summary>
        public static PolygonFiberDTO Map(Cyrinia.Aura.Engine.Util.GeometryBasics.PolygonFiber polygonFiber)
        {
            return new PolygonFiberDTO(
                polygonFiber.Polygon.Select(Map),
                polygonFiber.Tail.Select(Map)
            );
        }
        
        /// <summary>
        /// SegmentPolygons is a sequence of sequences: the outer grouping is kept and each inner
        /// element is mapped. AbsoluteZUM and LayerIndex pass through unchanged. The micro,
        /// overhang micro, overhang solid and solid infill overloads below follow the same shape.
        /// </summary>
        public static Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.PrintIsland.CellularInfillDTO Map(ICellularInfill cellularInfill)
        {
            return new Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.PrintIsland.CellularInfillDTO(
                cellularInfill.SegmentPolygons.Select(x => x.Select(Map)),
                cellularInfill.AbsoluteZUM,
                cellularInfill.LayerIndex
            );
        }
        
        /// <summary>
        /// Polygons is flat here, unlike the segment-polygon infills, so each element is mapped
        /// directly with no inner grouping.
        /// </summary>
        public static Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.PrintIsland.FiberInfillDTO Map(IFiberInfill fiberInfill)
        {
            return new Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.PrintIsland.FiberInfillDTO(
                fiberInfill.Polygons.Select(Map),
                fiberInfill.AbsoluteZUM,
                fiberInfill.LayerIndex
            );
        }
        
        /// <summary>
        /// Outers and Inners each keep three levels of nesting, and only the innermost elements are
        /// converted, by whichever Map overload fits their type. A null Outers or Inners makes
        /// Select throw ArgumentNullException.
        /// </summary>
        public static Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.PrintIsland.Inset0PlasticDTO Map(IInset0Plastic inset0Plastic)
        {
            return new Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.PrintIsland.Inset0PlasticDTO(
                inset0Plastic.Outers.Select(x => x.Select(y => y.Select(Map))),
                inset0Plastic.Inners.Select(x => x.Select(y => y.Select(Map))),
                inset0Plastic.AbsoluteZUM,
                inset0Plastic.LayerIndex
            );
        }
        
        /// <summary>
        /// Same flat shape as the fiber infill overload: one Map call per polygon, with Z and layer
        /// index copied.
        /// </summary>
        public static Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.PrintIsland.InsetsXFiberDTO Map(IInsetXFiber insetsXFiber)
        {
            return new Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.PrintIsland.InsetsXFiberDTO(
                insetsXFiber.Polygons.Select(Map),
                insetsXFiber.AbsoluteZUM,
                insetsXFiber.LayerIndex
            );
        }
        
        public static Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.PrintIsland.MicroInfillDTO Map(IMicroInfill microInfill)
        {
            return new Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.PrintIsland.MicroInfillDTO(
                microInfill.SegmentPolygons.Select(x => x.Select(Map)),
                microInfill.AbsoluteZUM,
                microInfill.LayerIndex
            );
        }
        
        public static Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.PrintIsland.OverhangMicroInfillDTO Map(IOverhangMicroInfill overhangMicroInfill)
        {
            return new Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.PrintIsland.OverhangMicroInfillDTO(
                overhangMicroInfill.SegmentPolygons.Select(x => x.Select(Map)),
                overhangMicroInfill.AbsoluteZUM,
                overhangMicroInfill.LayerIndex
            );
        }
        
        public static Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.PrintIsland.OverhangSolidInfillDTO Map(IOverhangSolidInfill overhangSolidInfill)
        {
            return new Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.PrintIsland.OverhangSolidInfillDTO(
                overhangSolidInfill.SegmentPolygons.Select(x => x.Select(Map)),
                overhangSolidInfill.AbsoluteZUM,
                overhangSolidInfill.LayerIndex
            );
        }
        
        /// <summary>
        /// Mirrors the Inset0Plastic overload: both Outers and Inners keep three nesting levels,
        /// and Z and layer index are copied.
        /// </summary>
        public static Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.PrintIsland.InsetXPlasticDTO Map(IInsetXPlastic insetXPlastic)
        {
            return new Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.PrintIsland.InsetXPlasticDTO(
                insetXPlastic.Outers.Select(x => x.Select(y => y.Select(Map))),
                insetXPlastic.Inners.Select(x => x.Select(y => y.Select(Map))),
                insetXPlastic.AbsoluteZUM,
                insetXPlastic.LayerIndex
            );
        }
        
        public static Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.PrintIsland.SolidInfillDTO Map(ISolidInfill solidInfill)
        {
            return new Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.PrintIsland.SolidInfillDTO(
                solidInfill.SegmentPolygons.Select(x => x.Select(Map)),
                solidInfill.AbsoluteZUM,
                solidInfill.LayerIndex
            );
        }
        
        /// <summary>
        /// Each group uses the null-conditional operator, so a null group becomes a null argument
        /// instead of an empty sequence, and the remaining groups are still mapped. The arguments
        /// must stay in the order the DTO constructor expects, because several have the same
        /// sequence type.
        /// </summary>
        public static Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.PrintIsland.PrintIslandDTO Map(IPrintIsland printIsland)
        {
            return new Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.PrintIsland.PrintIslandDTO(
                printIsland.Insets0Plastic?.Select(Map),
                printIsland.MicroInfill?.Select(Map),
                printIsland.OverhangMicroInfill?.Select(Map),
                printIsland.OverhangSolidInfill?.Select(Map),
                printIsland.InsetsXPlastic?.Select(Map),
                printIsland.InsetsXFiber?.Select(Map),
                printIsland.SolidInfills?.Select(Map),
                printIsland.SolidMicroInfills?.Select(Map),
                printIsland.CellularInfills?.Select(Map),
                printIsland.FiberInfill?.Select(Map)
            );
        }
        
        /// <summary>
        /// Perimeters and Infill are both two-level sequences, mapped element by element. No Z
        /// height or layer index is carried at this level, and a null collection makes Select
        /// throw.
        /// </summary>
        public static Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.SupportIsland.SupportIslandDTO Map(ISupportIsland supportIsland)
        {
            return new Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.SupportIsland.SupportIslandDTO(
                supportIsland.Perimeters.Select(x => x.Select(Map)),
                supportIsland.Infill.Select(x => x.Select(Map))
            );
        }
        
        /// <summary>
        /// Islands are mapped one by one through the IPrintIsland overload. The layer's AbsoluteZUM
        /// is passed alongside them unchanged.
        /// </summary>
        public static Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.PrintLayerModelDTO Map(IModelPrintLayer printLayerModel)
        {
            return new Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.PrintLayerModelDTO(
                printLayerModel.Islands.Select(Map),
                printLayerModel.AbsoluteZUM
            );
        }
        
        /// <summary>
        /// BrimLoops keeps three levels of nesting. This overload dereferences the brim directly,
        /// so callers must pass a non-null brim, as the PrintLayer overload ensures.
        /// </summary>
        public static Cyrinia.Aura.Models.DTO.Engine.PrintLayer.BrimDTO Map(IModelBrim brim)
        {
            return new Cyrinia.Aura.Models.DTO.Engine.PrintLayer.BrimDTO(
                brim.BrimLoops.Select(x => x.Select(y => y.Select(Map)))
            );
        }
        
        /// <summary>
        /// Same three-level shape as the brim overload. The skirt must be non-null, which the
        /// PrintLayer overload checks before calling.
        /// </summary>
        public static Cyrinia.Aura.Models.DTO.Engine.PrintLayer.SkirtDTO Map(IModelSkirt skirt)
        {
            return new Cyrinia.Aura.Models.DTO.Engine.PrintLayer.SkirtDTO(
                skirt.SkirtLoops.Select(x => x.Select(y => y.Select(Map)))
            );
        }
        
        /// <summary>
        /// Takes the concrete WipeTower class rather than an interface. PrintPolygons and Brim are
        /// two-level sequences mapped element by element.
        /// </summary>
        public static Cyrinia.Aura.Models.DTO.Engine.PrintLayer.WipeTowerDTO Map(WipeTower wipeTower)
        {
            return new Cyrinia.Aura.Models.DTO.Engine.PrintLayer.WipeTowerDTO(
                wipeTower.PrintPolygons.Select(x => x.Select(Map)),
                wipeTower.Brim.Select(x => x.Select(Map))
            );
        }
        
        /// <summary>
        /// Models and the three support collections are mapped lazily, and each must be non-null,
        /// since Select throws on a null source. AbsoluteZUM and MacroLayerIndex are copied as they
        /// are.
        /// </summary>
        public static Cyrinia.Aura.Models.DTO.Engine.PrintLayer.PrintLayerDTO Map(IPrintLayer printLayer)
        {
            return new Cyrinia.Aura.Models.DTO.Engine.PrintLayer.PrintLayerDTO(
                printLayer.Models.Select(Map),
                printLayer.SupportThick.Select(Map),
                printLayer.SupportThin.Select(Map),
                printLayer.SupportInterface.Select(Map),
                printLayer.AbsoluteZUM,
                printLayer.MacroLayerIndex,
                printLayer.ModelBrim is not null ? Map(printLayer.ModelBrim) : null,
                printLayer.ModelSkirt is not null ? Map(printLayer.ModelSkirt) : null,
                null
            );
        }
        
        /// <summary>
        /// Index and Height pass through unchanged. PrintLayers are mapped lazily, so the whole
        /// layer tree below this macro layer is built only when the sequence is enumerated, and
        /// again on each further enumeration.
        /// </summary>
        public static Cyrinia.Aura.Models.DTO.Engine.PrintLayerMacroDTO Map(PrintLayerMacro printLayerMacro)
        {
            return new Cyrinia.Aura.Models.DTO.Engine.PrintLayerMacroDTO(
                printLayerMacro.Index,
                printLayerMacro.Height,
                printLayerMacro.PrintLayers.Select(Map)
            );
        }
    }
}
