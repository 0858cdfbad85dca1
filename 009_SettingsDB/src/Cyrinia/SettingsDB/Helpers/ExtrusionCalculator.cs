using System.Diagnostics.CodeAnalysis;

namespace Cyrinia.SettingsDB.Helpers
{
    [ExcludeFromCodeCoverage]
    public class ExtrusionCalculator : IExtrusionCalculator
    {
        public int GetEWPlasticUM(double coeff, int nozzleDiameterUM)
        {
            return ExtrusionUtil.GetEWPlasticUM(coeff, nozzleDiameterUM);
        }

        /// <summary>
        /// Scales the width and truncates toward zero: 0.85 * 400 = 340, 0.999 * 401 = 400.599
        /// becomes 400.
        /// </summary>
        public int GetEWUMFL(double coeffToNormal, int ewUM)
        {
            return (int)(coeffToNormal*ewUM);
        }


        public double GetExtrusionPlasticPerMMPlasticExtruder(int ewUM, double extrusionMultiplier, int filamentDiameterUM, int layerThicknessUM)
        {
            // The argument order differs from this method's parameters, so keep the mapping by
            // name when editing either signature.
            return ExtrusionUtil.GetExtrusionPlasticPerMMPlasticExtruder(layerThicknessUM, filamentDiameterUM, extrusionMultiplier, ewUM);
        }

        /*
       
        Данный метод используется для расчета экструзии для композита. Из толщины слоя вычитается трубка оболочки, которая является каркасом детали - таким образом обеспечивается повторяемость
        детали независимо от угла намотки. Все характеристики должны заполняться корректно, иначе получатся отверстия в детали.
         */
        public double GetExtrusionPlasticPerMMCompositeExtruder(int layerThicknessUM, int ewUM, int fiberDiameterUM, int filamentDiameterUM, double extrusionMultiplier)
        {
            // The argument order differs from this method's parameters here too.
            return ExtrusionUtil.GetExtrusionPlasticPerMMCompositeExtruder(layerThicknessUM, fiberDiameterUM, filamentDiameterUM, extrusionMultiplier, ewUM);
        }
    }
}
