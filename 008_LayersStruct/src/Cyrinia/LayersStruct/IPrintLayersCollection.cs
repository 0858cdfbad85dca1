/*
 * Exposes the list of macro print layers, plus two queries for whether reinforced insets or
 * reinforced infills are present.
 */
using System.Collections.Generic;
using Cyrinia.Aura.Engine.Util.PolygonOptimizer;
using Cyrinia.LayersStruct.PrintLayer;

namespace Cyrinia.LayersStruct
{
    public interface IPrintLayersCollection
    {
        /// <summary>
        /// Список слоев
        /// </summary>
        List<PrintLayerMacro> PrintLayersMacros { get; }

        bool HasReinforcedInsets();
        bool HasReinforcedInfills();
    }
}
