/*
 * Holds the print islands at one absolute Z height and answers layer-wide queries by asking each
 * island.
 */
using System.Collections.Generic;
using System.Linq;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland;

namespace Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer
{
    public sealed class ModelPrintLayer : IModelPrintLayer
	{
		public List<IPrintIsland> Islands { get; set; }
		public int AbsoluteZUM { get; private set; }

		public ModelPrintLayer(int absoluteZUM)
		{
			Islands = new List<IPrintIsland>();
			AbsoluteZUM = absoluteZUM;
		}

		/// <summary>
		/// Empty unless some island reports itself non-empty; a list of only empty islands still
		/// counts as empty.
		/// </summary>
		public bool IsEmpty() => !Islands.TrueAny() || Islands.Count(p => !p.IsEmpty()) == 0;

		public bool HasReinforcedInsets() => Islands.TrueAny() && Islands.Count(p => p.HasReinforcedInsets()) > 0;

		public bool HasReinforcedInfills() => Islands.TrueAny() && Islands.Count(p => p.HasReinforcedInfills()) > 0;
	}
}
