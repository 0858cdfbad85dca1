/*
 * Models a triangle as a normal and a vertex list that SetVertices keeps sorted, so
 * LexicographicCompare can order triangles vertex by vertex. Clone deep-copies through the private
 * constructor, cloning the normal and each vertex.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Cyrinia.Aura.Models.Entities;

namespace Cyrinia.Slicer
{
	public class Triangle
	{
		[ExcludeFromCodeCoverage]
		public Point3D Normal { get; set; }
		[ExcludeFromCodeCoverage]
		public List<Point3D> Vertices { get; private set; }

		public Triangle()
		{
			Vertices = new List<Point3D>(3);
		}

		[ExcludeFromCodeCoverage]
		private Triangle(Triangle a) : this()
		{
			Normal = a.Normal.Clone() as Point3D;

			foreach (var aVertex in a.Vertices)
				Vertices.Add(aVertex.Clone() as Point3D);

		}

		[ExcludeFromCodeCoverage]
		public bool Equals(Triangle other)
		{
			if (other == null)
				return false;

			if (!Normal.Equals(other.Normal))
				return false;

			// Vertex order is ignored here.
			foreach (var v in Vertices)
				if (!other.Vertices.Contains(v))
					return false;
			

			return true;
		}

		public void SetVertices(List<Point3D> vertices)
		{
			foreach (var vertex in vertices)
				Vertices.Add(vertex);

			// Sorting gives any vertex set one fixed order, which the index-by-index comparison in
			// LexicographicCompare depends on.
			Vertices.Sort(Point3D.LexicographicCompare);
		}

		[ExcludeFromCodeCoverage]
		public object Clone()
		{
			return new Triangle(this);
		}

		public static int LexicographicCompare(Triangle a, Triangle b)
		{
			// Both triangles need three vertices here; with fewer, the indexing throws.
			int c = Point3D.LexicographicCompare(a.Vertices[0], b.Vertices[0]);
			if (c != 0)
				return c;

			c = Point3D.LexicographicCompare(a.Vertices[1], b.Vertices[1]);
			if (c != 0)
				return c;

			return Point3D.LexicographicCompare(a.Vertices[2], b.Vertices[2]);
		}
	}
}
