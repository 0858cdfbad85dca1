/*
 * Represents a directed segment between two integer points, optionally labelled, and caches its
 * squared 3D length whenever either endpoint is set. The copy constructor and Clone build a new
 * rib from new IntPoint values made from the source endpoints, and keep the same labels.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using MSClipperLib;

namespace Cyrinia.Slicer
{
	public class RibInt : ICloneable
	{
		private IntPoint pStart;
		private IntPoint pFinish;
		private double lengthSquared;
		private readonly string pStartName;
		private readonly string pFinishName;

		[ExcludeFromCodeCoverage]
		public IntPoint PStart
		{
			get
			{
				return pStart;
			}

			set
			{
				pStart = value;
				LengthSquared = CalcLengthSquared(this);
			}
		}

		public IntPoint PFinish
		{
			get
			{
				return pFinish;
			}

			set
			{
				pFinish = value;
				LengthSquared = CalcLengthSquared(this);
			}
		}

		public double LengthSquared
		{
			get
			{
				return lengthSquared;
			}

			private set
			{
				lengthSquared = value;
			}

		}

		/// <summary>
		/// Sums the squared X, Y and Z differences as doubles; e.g. (0,0,0) to (3,4,0) gives 25.
		/// </summary>
		private static double CalcLengthSquared(RibInt a)
		{
			return (Math.Pow(a.PFinish.X - a.PStart.X, 2))
				 + (Math.Pow(a.PFinish.Y - a.PStart.Y, 2))
				 + (Math.Pow(a.PFinish.Z - a.PStart.Z, 2));
		}

		public RibInt(IntPoint pStart, IntPoint pFinish, string startName = null, string finishName = null)
		{
			// After PStart is set, the cached length is measured against the default finish point;
			// it becomes correct once PFinish is assigned.
			this.PStart = pStart;
			this.PFinish = pFinish;
			pStartName = startName;
			pFinishName = finishName;
			LengthSquared = CalcLengthSquared(this);
		}

		[ExcludeFromCodeCoverage]
		public override string ToString()
		{
			// Labels are shown only when both are non-empty; otherwise both endpoints print as
			// points.
			if ((!String.IsNullOrEmpty(pStartName)) && (!String.IsNullOrEmpty(pFinishName)))
				return string.Format("({0}) -> ({1})", pStartName, pFinishName);

			return String.Format("({0}) -> ({1})", PStart, PFinish);

		}

		[ExcludeFromCodeCoverage]
		public RibInt(RibInt rib)
		{
			PStart = new IntPoint(rib.PStart);
			PFinish = new IntPoint(rib.PFinish);
			LengthSquared = CalcLengthSquared(this);
			pStartName = rib.pStartName;
			pFinishName = rib.pFinishName;
		}

		[ExcludeFromCodeCoverage]
		public object Clone()
		{
			return new RibInt(this);
		}
	}
}
