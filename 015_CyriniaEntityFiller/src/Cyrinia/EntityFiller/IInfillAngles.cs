/*
 * Lets a layer entity receive separate solid, micro and cellular infill angles.
 */
namespace Cyrinia.EntityFiller;

public interface IInfillAngles : ILayerEntity {
  void SetInfillAngles(double solidInfillAngle, double microInfillAngle, double cellularInfillAngle);
}
