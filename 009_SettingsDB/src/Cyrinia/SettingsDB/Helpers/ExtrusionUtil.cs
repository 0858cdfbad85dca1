using System;

namespace Cyrinia.SettingsDB.Helpers
{
    public static class ExtrusionUtil
    {
        public static int GetEWPlasticUM(double coeff, int nozzleDiameterUM)
        {
            return (int)(coeff * nozzleDiameterUM);
        }

        /*Коэфициент экструзии нити на mm
            * 
            * формула расчета:
            * 
            * Π = 3,141592653589793238462643383279502884197169399375105
d1 - диаметр нити
n - коэф

            S = Π * d1² / 4
            E = EW * LayerThış * n / S
formlab:
Площадь ÷(ΠD2/4)
Extrusion per mm = ExtW × LayerTh × extMul / ÷S
EPRUM = (LayerTh*ULTIMAKERWIDTH) / ((3.1415/4) * (FILAMENTDIAM * FILAMENTDIAM))   
        */
        public static double GetExtrusionPlasticPerMMPlasticExtruder(int layerThicknessUM, int filamentDiameterUM, double extrusionMultiplier, int ewUM)
        {
            double squareFilament = Math.PI * filamentDiameterUM * filamentDiameterUM/4.0;
         double e = ewUM* layerThicknessUM * extrusionMultiplier/squareFilament;
            return e;
        }


        /*
        extrusion width*layer height*extrusion multiplier/area
    Пример: LayerTh = 150, зx = 210, coefEW = 1.4, diam = 1.75, FibDiam = 250
    Правильный результат получается по формуле (LayerTh*ЗX - PI*FibDiam²/4)/(PI/4 * diam²) * coefEW = 111.385
    LayerTh - толщина слоя
   */
        public static double GetExtrusionPlasticPerMMCompositeExtruder(int layerThicknessUM, int fiberDiameterUM, int filamentDiameterUM, double extrusionMultiplier, int ewUM)
        {
            double squareFilament = Math.PI * filamentDiameterUM * filamentDiameterUM/4.0;
            double ewtoFiber = (layerThicknessUM*(ewUM) - Math.PI*fiberDiameterUM*fiberDiameterUM/4.0)/squareFilament;
            return extrusionMultiplier*ewtoFiber;
        }
    }
}
