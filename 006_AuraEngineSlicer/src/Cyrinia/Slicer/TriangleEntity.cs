/*
 * Builds an indexed triangle mesh from a list of triangles, merging corners that lie close
 * together into shared vertices. SetTriangles scales each coordinate by 1000 and truncates it to
 * an integer. It then looks each corner up in a hash of 30-unit grid cells and reuses a stored
 * vertex in that bucket if one is nearer than 30. Each vertex records the indices of the faces
 * that use it, which lets the loop drop repeated faces. Faces whose corners collapse onto fewer
 * than three vertices are discarded.
 */
#undef DEBUG
using System;
using System.Collections.Generic;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Models.Entities;
using MSClipperLib;

namespace Cyrinia.Slicer
{
    /// <summary>The data fields of the entity (triangles, mask, model, test geometry...)</summary>
    public class TriangleEntity : ITriangleEntity
    {
        private readonly string _name;
        private IntPoint _boxMin;
        private IntPoint _boxMax;
        /// <summary>
        /// Merge radius and hash cell size, both in the scaled integer units.
        /// </summary>
        private const int SnapVertEpsilon = 30;
        private List<OptimizedPoint3> _vertices;
        private List<OptimizedFace> _faces;

        public string Name => _name;
        public IntPoint BoxMin { get => _boxMin; private set => _boxMin = value; }
        public IntPoint BoxMax { get => _boxMax; private set => _boxMax = value; }
        public List<OptimizedPoint3> Vertices { get => _vertices; private set => _vertices = value; }
        public List<OptimizedFace> Faces { get => _faces; private set => _faces = value; }

        public TriangleEntity(string name)
        {
            _name = name;
            Vertices = new List<OptimizedPoint3>();
            Faces = new List<OptimizedFace>();
        }

        public void SetTriangles(List<Triangle> triangles, Point3D boxMin, Point3D boxMax)
        {
            // The bounding box uses the same truncating times-1000 scale as the vertices, so box
            // and vertex positions compare directly.
            BoxMin = new IntPoint((int)(boxMin.X * 1000d), (int)(boxMin.Y * 1000d), (int)(boxMin.Z * 1000d));
            BoxMax = new IntPoint((int)(boxMax.X * 1000d), (int)(boxMax.Y * 1000d), (int)(boxMax.Z * 1000d));
            Faces.Capacity = triangles.Count;
            var hashToVertMap = new Dictionary<int, List<int>>();
            // Each triangle adds at most three vertices, so this capacity is an upper bound.
            Vertices.Capacity = triangles.Count * 3; //prevent the vertex list from copy during creation

            foreach (var tri in triangles)
            {
                OptimizedFace optiTri = new OptimizedFace();

                for (int j = 0; j < 3; j++)
                {
                    int ixVertMM = (int)(tri.Vertices[j].X * 1000d);
                    int iyVertMM = (int)(tri.Vertices[j].Y * 1000d);
                    int izVertMM = (int)(tri.Vertices[j].Z * 1000d);

                    IntPoint thisPointInt = new IntPoint(ixVertMM, iyVertMM, izVertMM);
                    // Adding 15 before the integer division rounds each coordinate to its nearest
                    // 30-unit cell: X=44 gives 59/30=1 and X=45 gives 60/30=2. The Y and Z cells
                    // are shifted by 10 and 20 bits and XORed in. Different cells can share a
                    // hash, and the distance test below handles that.
                    int vertexHash = (int)((((thisPointInt.X + SnapVertEpsilon / 2) / SnapVertEpsilon))
                            ^ (((thisPointInt.Y + SnapVertEpsilon / 2) / SnapVertEpsilon) << 10)
                            ^ (((thisPointInt.Z + SnapVertEpsilon / 2) / SnapVertEpsilon) << 20));
                    int whereIsVertex = -1;
                    var newVertex = true;
                    //search the hash map for the vertex, find a vertex in the list that is near by
                    if (hashToVertMap.ContainsKey(vertexHash))
                    {
                        for (int i = 0; i < hashToVertMap[vertexHash].Count; i++)
                        {
                            // Only vertices stored under this same hash are compared, and the
                            // first one closer than SnapVertEpsilon is reused.
                            if ((Vertices[hashToVertMap[vertexHash][i]].position - thisPointInt).Length() < SnapVertEpsilon)
                            {
                                whereIsVertex = hashToVertMap[vertexHash][i];
                                newVertex = false;
                                break;
                            }
                        }
                    }
                    //add it to hash if not yet added
                    if (newVertex)
                    {
                        if (!hashToVertMap.ContainsKey(vertexHash))
                        {
                            hashToVertMap.Add(vertexHash, new List<int>());
                        }
                        // Vertices.Count read before the Add is the new vertex's index, so the
                        // bucket entry and the face corner point at the same vertex.
                        hashToVertMap[vertexHash].Add(Vertices.Count);
                        whereIsVertex = Vertices.Count;
                        Vertices.Add(new OptimizedPoint3(thisPointInt));
                    }
                    optiTri.vertexIndex[j] = whereIsVertex;
                }
                // When two corners snapped onto the same vertex the face is degenerate and is
                // skipped, but any vertices it added stay in the list.
                if (optiTri.vertexIndex[0] == optiTri.vertexIndex[1]) continue;
                if (optiTri.vertexIndex[0] == optiTri.vertexIndex[2]) continue;
                if (optiTri.vertexIndex[1] == optiTri.vertexIndex[2]) continue;

                //search for neighbors to this face
                bool theFaceIsAlreadyCreated = false;
                // If one face index appears in all three vertices' lists, a face with these three
                // vertices already exists in some order, so this one is a duplicate.
                foreach (var faceIdx0 in Vertices[optiTri.vertexIndex[0]].usedByFacesList)
                {
                    foreach (var faceIdx1 in Vertices[optiTri.vertexIndex[1]].usedByFacesList)
                    {
                        foreach (var faceIdx2 in Vertices[optiTri.vertexIndex[2]].usedByFacesList)
                        {
                            if (faceIdx0 == faceIdx1 && faceIdx0 == faceIdx2)
                            {
                                theFaceIsAlreadyCreated = true;
                            }
                        }
                    }
                }
                //tell the vertices who is using them
                if (!theFaceIsAlreadyCreated)
                {
                    // Faces.Count read before the Add is the index the new face will get.
                    Vertices[optiTri.vertexIndex[0]].usedByFacesList.Add(Faces.Count);
                    Vertices[optiTri.vertexIndex[1]].usedByFacesList.Add(Faces.Count);
                    Vertices[optiTri.vertexIndex[2]].usedByFacesList.Add(Faces.Count);
                    Faces.Add(optiTri);
                }
            }
        }
    }
}
