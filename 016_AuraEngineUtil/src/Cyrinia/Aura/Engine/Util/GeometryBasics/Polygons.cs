/*
 * Lists IntPoint polygons, adding an emptiness check.
 */
using MSClipperLib;
using System.Collections.Generic;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics
{
	public class Polygons : List<List<IntPoint>>
	{
		public Polygons()
		{
		}

		/// <summary>
		/// Copies the outer references only; each inner point list stays shared with the source.
		/// </summary>
		public Polygons(IEnumerable<List<IntPoint>> polygons)
			: base(polygons)
		{
		}

		public bool IsEmpty()
		{
			return base.Count == 0;
		}

		public void Add(List<IntPoint> polygon)
		{
			base.Add(polygon);
		}
	}
}
