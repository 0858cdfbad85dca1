/*
 * Stores one layer's contours as plain mutable state: an index fixed at initialization, an
 * absolute Z value, and three island sets, each a list of islands made of IntPoint polygons.
 */
using MSClipperLib;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics
{
	[ExcludeFromCodeCoverage]
	public class MicroLayerContours
	{
		private readonly int _index;

		private int _absoluteZUM;

		/// <summary>
		/// Null until assigned; getters and setters pass references through without copying.
		/// </summary>
		private List<List<List<IntPoint>>> _islands;

		private List<List<List<IntPoint>>> _islandsExpanded;

		private List<List<List<IntPoint>>> _islandsShrinked;

		public int Index
		{
			get
			{
				return _index;
			}
			// Settable only in an object initializer or constructor.
			init
			{
				_index = value;
			}
		}

		public int AbsoluteZUM
		{
			get
			{
				return _absoluteZUM;
			}
			set
			{
				_absoluteZUM = value;
			}
		}

		public List<List<List<IntPoint>>> Islands
		{
			get
			{
				return _islands;
			}
			set
			{
				_islands = value;
			}
		}

		public List<List<List<IntPoint>>> IslandsExpanded
		{
			get
			{
				return _islandsExpanded;
			}
			set
			{
				_islandsExpanded = value;
			}
		}

		public List<List<List<IntPoint>>> IslandsShrinked
		{
			get
			{
				return _islandsShrinked;
			}
			set
			{
				_islandsShrinked = value;
			}
		}
	}
}
