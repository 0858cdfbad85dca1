/*
 * Turns micrometre nozzle and layer sizes into extrusion widths, and into the ratio of bead
 * cross-section to filament cross-section, which is the filament length fed per unit of path.
 */
namespace Cyrinia.Aura.Models;

public static class ExtrusionCalculator
{
    public static int GetEWPlasticUM(double coeff, int nozzleDiameterUM)
    {
        return (int)(coeff * nozzleDiameterUM);
    }

    public static double GetExtrusionPlasticPerMMPlasticExtruder(int layerThicknessUM, int filamentDiameterUM, double extrusionMultiplier, int ewUM)
    {
        double filamentSection = Math.PI * filamentDiameterUM * filamentDiameterUM / 4;
        double extrusionRateMM3 = ewUM * layerThicknessUM * extrusionMultiplier;
        // With a 400 width, a 100 layer, a multiplier of 1 and a 1750 filament, this is 40000 /
        // about 2405282, or about 0.0166.
        return extrusionRateMM3 / filamentSection;
    }

    public static double GetExtrusionPlasticPerMMCompositeExtruder(int layerThicknessUM, int fiberDiameterUM, int filamentDiameterUM, double extrusionMultiplier, int ewUM)
    {
        double filamentSection = Math.PI * filamentDiameterUM * filamentDiameterUM / 4;
        double fiberSection = Math.PI * fiberDiameterUM * fiberDiameterUM / 4;
        // The fibre's area is taken out of the bead before dividing, so plastic fills only the
        // rest.
        double extrusionRateMM3 = (layerThicknessUM * ewUM - fiberSection);
        return extrusionMultiplier * (extrusionRateMM3 / filamentSection);
    }

    public static int GetEWUMFL(double coeffToNormal, int ewUM)
    {
        // The cast truncates toward zero.
        return (int) (coeffToNormal * ewUM);
    }
}
