using System.Collections.Generic;

namespace Cyrinia.LayersStruct.PrintLayer
{
	/// <summary>
	/// Groups the print layers that share one index and Z level. ZLevelUM and HeightUM multiply by
	/// 1000 and drop the fraction, so a ZLevel of 1.2345 gives 1234.
	/// </summary>
	public class PrintLayerMacro
	{
		/// <summary> <para>Порядковый номер слоя (уровня)</para></summary>
		public int Index { get; protected set; }

		/// <summary><para>Высота слоя</para>
		/// <para>Это координата Z</para></summary>
		public double ZLevel { get; protected set; }

		/// <inheritdoc cref="ZLevel"/>
		public long ZLevelUM => (long)(ZLevel * 1000);

		/// <summary> <para>Толщина слоя или на сколько он выше предыдущего</para></summary>
		public double Height { get; protected set; }

		/// <inheritdoc cref="Height"/>
		public long HeightUM => (long)(Height * 1000);

		/// <summary>Список с печатными объектами, относящимися к одному слою</summary>
		public List<IPrintLayer> PrintLayers { get; protected set; }

		/// <summary><para>Стандартный печатный слой</para></summary>
		public PrintLayerMacro(int layerIndex, double height, double zLevel, List<IPrintLayer> printLayers) 
		{ 
			Index = layerIndex;
            Height = height;
            ZLevel = zLevel;
            PrintLayers = printLayers;
        }
	}
}
