/*
 * Contract for extrusion-width and filament-feed calculations. Widths come back as truncated
 * integer micrometres and feed ratios as doubles.
 */
namespace Cyrinia.Settings;
public interface IExtrusionCalculator
{
    int GetEWPlasticUM(double coeff, int nozzleDiameterUM);
    int GetEWUMFL(double coeffToNormal, int ewUM);
    double GetExtrusionPlasticPerMMPlasticExtruder(int ewUM, double extrusionMultiplier, int filamentDiameterUM, int layerThicknessUM);
    double GetExtrusionPlasticPerMMCompositeExtruder(int layerThicknessUM, int ewUM, int fiberDiameterUM, int filamentDiameterUM, double extrusionMultiplier);
}
