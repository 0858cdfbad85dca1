/*
 * Declares one factory that builds the micro-layer objects and infill producers used in entity
 * filling. Three methods build micro-layer variants (macro, regular and first) from the same
 * argument list. Six methods build fiber infill producers, and one builds a cellular plastic
 * producer chosen by infill type. The micro-layer creators and the general fiber producer creator
 * each take an IEntityFillerFactory argument, so a factory can be passed on to the objects it
 * builds.
 */
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper;
using Cyrinia.EntityFiller.MicroLayer;
using Cyrinia.LayersStruct;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Models;
using Cyrinia.Slicer;
namespace Cyrinia.EntityFiller;

public interface IEntityFillerFactory {
  /// <summary>
  /// Here absoluteZUM is an int, while every fiber producer creator takes it as a long.
  /// </summary>
  MicroLayerMacro CreateMicroLayerMacro(int absoluteZUM, int layerIndex, int macroLayerIndex, LayerEntity layerEntity,
    ILayerStructFactory geometryFact, SessionSet sessionSet, UtilHelpers helpers, IEntityFillerHelperWrapper entityFillerHelper, IEntityFillerFactory eff);
  MicroLayerRegular CreateMicroLayerRegular(int absoluteZUM, int layerIndex, int macroLayerIndex, LayerEntity layerEntity,
    ILayerStructFactory geometryFact, SessionSet sessionSet, UtilHelpers helpers, IEntityFillerHelperWrapper entityFillerHelper, IEntityFillerFactory eff);
  MicroLayerFirst CreateMicroLayerFirst(int absoluteZUM, int layerIndex, int macroLayerIndex, LayerEntity layerEntity,
    ILayerStructFactory geometryFact, SessionSet sessionSet, UtilHelpers helpers, IEntityFillerHelperWrapper entityFillerHelper, IEntityFillerFactory eff);
  /// <summary>
  /// Unlike the five typed fiber creators below, this one takes no FiberInfillType and takes a
  /// second factory argument.
  /// </summary>
  IFiberInfillProducer CreateFiberInfillProducer(SessionSet sessionSet, IEntityFillerFactory entityFillerFactory,
    ILayerStructFactory layerStructFactory, UtilHelpers helpers, long absoluteZUM, int layerIndex);
  /// <summary>
  /// This and the next four creators share one signature and differ only in the producer kind they
  /// return, with fiberType passed through.
  /// </summary>
  IFiberInfillProducer CreateFiberInfillProducerSolid(SessionSet sessionSet, ILayerStructFactory factory,
    UtilHelpers helpers, long absoluteZUM, int layerIndex, FiberInfillType fiberType);
  IFiberInfillProducer CreateFiberInfillProducerCellularRhombic(SessionSet sessionSet, ILayerStructFactory factory,
    UtilHelpers helpers, long absoluteZUM, int layerIndex, FiberInfillType fiberType);
  IFiberInfillProducer CreateFiberInfillProducerCellularIsogrid(SessionSet sessionSet,  ILayerStructFactory factory,
    UtilHelpers helpers, long absoluteZUM, int layerIndex, FiberInfillType fiberType);
  IFiberInfillProducer CreateFiberInfillProducerCellularAnisogrid(SessionSet sessionSet, ILayerStructFactory factory,
    UtilHelpers helpers, long absoluteZUM, int layerIndex, FiberInfillType fiberType);
  IFiberInfillProducer CreateFiberInfillProducerCellularTetragrid(SessionSet sessionSet, ILayerStructFactory factory,
    UtilHelpers helpers, long absoluteZUM, int layerIndex, FiberInfillType fiberType);
  /// <summary>
  /// This is the only creator built from an InfillHelperPlastic and an InfillType rather than from
  /// session settings.
  /// </summary>
  ICellularInfillProducer CreateCellularInfillProducer(InfillHelperPlastic infillHelper, InfillType infillType);
}
