/*
 * Pairs a triangle list with two Point3D values, BoxMin and BoxMax, all freely settable.
 */
using System.Collections.Generic;
using Cyrinia.Aura.Models.Entities;

namespace Cyrinia.Slicer
{
	public class Mesh
	{
		public List<Triangle> Triangles { get; set; }
		public Point3D BoxMin { get; set; }
		public Point3D BoxMax { get; set; }
	}
}
