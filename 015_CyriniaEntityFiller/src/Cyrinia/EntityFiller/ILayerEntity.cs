/*
 * Exposes the slicer LayerEntity behind an object; IInfillAngles extends this interface.
 */
using Cyrinia.Slicer;
namespace Cyrinia.EntityFiller;

public interface ILayerEntity {
  LayerEntity LayerEntity { get; }
}
