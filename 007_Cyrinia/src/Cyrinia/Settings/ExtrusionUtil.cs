/*
 * Static formulas that turn nozzle size, layer height and filament diameter into integer extrusion
 * widths and filament-feed ratios, with all lengths in micrometres.
 */
namespace Cyrinia.Settings;

public static class ExtrusionUtil
{
    public static int GetEWPlasticUM(double coeff, int nozzleDiameterUM)
    {
        // The cast truncates toward zero, so a coefficient of 1.2 with a 400 µm nozzle gives 480.
        return (int)(coeff * nozzleDiameterUM);
    }

    public static int GetEWFLP(double coeffToNormal, int _ewUM)
    {
        return (int)(coeffToNormal * _ewUM);
    }

    public static double GetExtrusionPlasticPerMMPlasticExtruder(int layerThicknessUM, double filamentDiameterUM, double extrusionMultiplier, int ewUM)
    {
        var filamentAreaUM2 = Math.PI * filamentDiameterUM * filamentDiameterUM / 4; // area um*um
        // The ratio is bead cross-section over filament cross-section. For example, width 400,
        // layer 200, multiplier 1 and filament 1750 give 80000 / 2405282 ≈ 0.033.
        return ewUM * layerThicknessUM * extrusionMultiplier / filamentAreaUM2;
    }

    public static double GetExtrusionPlasticPerMMCompositeExtruder(int layerThicknessUM, int ewUM, int fiberDiameterUM, double filamentDiameterUM, double extrusionMultiplier)
    {
        var filamentAreaUM2 = Math.PI * filamentDiameterUM * filamentDiameterUM / 4; // area um*um
        // The fiber's circular cross-section is subtracted from the bead area before dividing.
        var k = (layerThicknessUM * ewUM - Math.PI * fiberDiameterUM * fiberDiameterUM / 4) / filamentAreaUM2;
        return extrusionMultiplier * k;
    }
}
