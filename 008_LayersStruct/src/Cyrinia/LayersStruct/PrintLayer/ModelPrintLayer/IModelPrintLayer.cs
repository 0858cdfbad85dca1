using System.Collections.Generic;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland;

namespace Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer
{
    /// <summary>
    /// Слой разбитый на островки области, к-рых печатаются последовательно друг за другом.
    /// </summary>
    public interface IModelPrintLayer
    {
        List<IPrintIsland> Islands { get; set; }

        /// <summary>
        /// An int, unlike the long AbsoluteZUM on IPrintLayer, so values must fit int range.
        /// </summary>
        int AbsoluteZUM { get; }

        bool IsEmpty();

        bool HasReinforcedInsets();

        bool HasReinforcedInfills();
    }
}
