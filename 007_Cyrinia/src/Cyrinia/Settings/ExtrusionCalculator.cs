/*
 * A stateless adapter that implements IExtrusionCalculator. Three of its methods forward to the
 * static ExtrusionUtil, and GetEWUMFL scales a width inline, so one instance can serve any number
 * of callers.
 */
namespace Cyrinia.Settings;

public class ExtrusionCalculator : IExtrusionCalculator
{
    public int GetEWPlasticUM(double coeff, int nozzleDiameterUM)
    {
        return ExtrusionUtil.GetEWPlasticUM(coeff, nozzleDiameterUM);
    }

    public int GetEWUMFL(double coeffToNormal, int ewUM)
    {
        return (int)(coeffToNormal * ewUM);
    }

    public double GetExtrusionPlasticPerMMPlasticExtruder(int ewUM, double extrusionMultiplier, int filamentDiameterUM, int layerThicknessUM)
    {
        // The arguments are reordered here because ExtrusionUtil takes layer thickness first and
        // width last.
        return ExtrusionUtil.GetExtrusionPlasticPerMMPlasticExtruder(layerThicknessUM, filamentDiameterUM, extrusionMultiplier, ewUM);
    }

    public double GetExtrusionPlasticPerMMCompositeExtruder(int layerThicknessUM, int ewUM, int fiberDiameterUM, int filamentDiameterUM, double extrusionMultiplier)
    {
       return ExtrusionUtil.GetExtrusionPlasticPerMMCompositeExtruder(layerThicknessUM, ewUM, fiberDiameterUM, filamentDiameterUM, extrusionMultiplier);
    }
}
