/*
 * Holds one slice's position: macro layer and slice indices, layer settings, session set, and Z
 * height in millimetres with an integer micrometre copy.
 */
using Cyrinia.SettingsDB.Models;
using System;
using System.Diagnostics.CodeAnalysis;
using MSClipperLib;

namespace Cyrinia.Slicer
{
	public struct LayerData
	{

		private LayerEntity layerEntity;
		private SessionSet sessionSet;
		private double absoluteZmm;
		private int absoluteZum;

		/// <summary>Index of the macro layer the slice belongs to</summary>
		public int Index { get; set; }
		/// <summary>Index of the slice within its macro layer</summary>
		public int SliceIndex { get; set; }

		public LayerEntity LayerEntity
		{
			readonly get
			{
				return layerEntity;
			}

			set
			{
				layerEntity = value;
			}
		}
		public SessionSet SessionSet
		{
			readonly get
			{
				return sessionSet;
			}

			set
			{
				sessionSet = value;
			}
		}
		public double AbsoluteZMM
		{
			get
			{
				return absoluteZmm;
			}

			set
			{
				absoluteZmm = value;
				// Convert.ToInt32 rounds to nearest, ties to even: 0.2 mm gives 200 µm, and a
				// value beyond int range throws OverflowException.
				AbsoluteZUM = Convert.ToInt32(absoluteZmm * 1000);
			}
		}
		public int AbsoluteZUM
		{
			readonly get
			{
				return absoluteZum;
			}

			// Private, so micrometres only change via AbsoluteZMM.
			private set
			{
				absoluteZum = value;
			}
		}


		[ExcludeFromCodeCoverage]
		public override string ToString()
		{
			return LayerEntity.ToString();
		}

	}
}
