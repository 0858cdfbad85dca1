using Cyrinia.Aura.Models.Entities;
using Cyrinia.Aura.Models.Enums;
using g3;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;

namespace Cyrinia.Aura.Engine.Util.Services
{
    /// <summary>
    /// Service responsible for loading and manipulating mesh geometry.
    /// Uses geometry3Sharp for 3D mesh operations.
    /// </summary>
    public class MeshService : IMeshService
    {
        /// <summary>
        /// Initializes a new instance of the MeshService.
        /// </summary>
        public MeshService()
        {
        }

        /// <summary>
        /// Loads a mesh from file.
        /// </summary>
        /// <param name="modelPath">Path to the model file</param>
        /// <returns>Tuple of (path, list of mesh objects)</returns>
        /// <exception cref="FileNotFoundException">Thrown if model file doesn't exist</exception>
        /// <exception cref="Exception">Thrown if mesh loading fails</exception>
        public (string path, List<IDeformableMesh> meshes) LoadMesh(string modelPath)
        {
            if (!File.Exists(modelPath))
            {
                throw new FileNotFoundException($"Model file not found: {modelPath}");
            }

            DMesh3Builder builder = new DMesh3Builder();
            IOReadResult readResult = StandardMeshReader.ReadFile(modelPath, new ReadOptions(), builder);

            if (readResult.code != IOCode.Ok)
            {
                throw new Exception(
                    $"Mesh loading failed: Status Code: {readResult.code}, " +
                    $"Message: {readResult.message}, " +
                    $"Model Path: {modelPath}"
                );
            }

            return (modelPath, builder.Meshes.Select(a => (IDeformableMesh)a).ToList());
        }

        /// <summary>
        /// Loads a mesh from an input stream, specifying the model format.
        /// </summary>
        /// <param name="modelStream">Input stream containing mesh data</param>
        /// <param name="modelType">Format of the mesh</param>
        /// <returns>Tuple of empty path and list of mesh objects</returns>
        /// <exception cref="Exception">Thrown if mesh loading fails</exception>
        public static (string path, List<IDeformableMesh> meshes) LoadMesh(Stream modelStream, ModelType modelType)
        {
            DMesh3Builder builder = new DMesh3Builder();
            IOReadResult readResult = StandardMeshReader.ReadFile(modelStream, modelType.ToString(), new ReadOptions(), builder);

            if (readResult.code != IOCode.Ok)
            {
                throw new Exception(
                    $"Mesh loading failed: Model Type: {modelType}, " +
                    $"Message: {readResult.message}, " +
                    $"Status Code: {readResult.code}"
                );
            }

            return ("", builder.Meshes.Select(a => (IDeformableMesh)a).ToList());
        }

        /// <summary>
        /// Decodes a base64-encoded, gzipped mesh and loads it as meshes.
        /// </summary>
        /// <param name="model">Base64-encoded mesh contents</param>
        /// <param name="modelType">Format of the mesh</param>
        /// <returns>List of mesh objects</returns>
        public static List<IDeformableMesh> ConvertStringToMesh(string model, ModelType modelType = ModelType.STL)
        {
            using MemoryStream saveStream = new MemoryStream();
            using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(model)))
            using (GZipStream decompress = new GZipStream(stream, CompressionMode.Decompress, true))
            {
                decompress.CopyTo(saveStream);
                decompress.Flush();
                saveStream.Seek(0, SeekOrigin.Begin);
                List<IDeformableMesh> meshes = LoadMesh(saveStream, modelType).meshes;
                decompress.Close();

                return meshes;
            }
        }

        /// <summary>
        /// Applies model transformations to a collection of meshes.
        /// </summary>
        /// <param name="meshes">Meshes to transform</param>
        /// <param name="mt">Transformation settings (mirror, rotation, scale, translation)</param>
        /// <exception cref="Exception">Thrown if a mirrored mesh is not a DMesh3 instance</exception>
        public static void TransformMeshes(IEnumerable<IDeformableMesh> meshes, ModelTransformation mt)
        {
            foreach (IDeformableMesh mesh in meshes)
            {
                if (mt.Mirror is not null)
                {
                    for (int i = 0, max = mesh.MaxVertexID; i < max; ++i)
                    {
                        if (!mesh.IsVertex(i))
                        {
                            continue;
                        }

                        Vector3d v = mesh.GetVertex(i);

                        if (mt.Mirror.X)
                        {
                            v.x = -v.x;
                        }

                        if (mt.Mirror.Y)
                        {
                            v.y = -v.y;
                        }

                        if (mt.Mirror.Z)
                        {
                            v.z = -v.z;
                        }

                        mesh.SetVertex(i, v);
                        if (mesh.HasVertexNormals)
                        {
                            Vector3f temp = mesh.GetVertexNormal(i);
                            if (mt.Mirror.X)
                            {
                                temp.x = -temp.x;
                            }

                            if (mt.Mirror.Y)
                            {
                                temp.y = -temp.y;
                            }

                            if (mt.Mirror.Z)
                            {
                                temp.z = -temp.z;
                            }
                            mesh.SetVertexNormal(i, temp);
                        }
                    }

                    if (mesh is DMesh3)
                    {
                        if (mt.Mirror.X ^ mt.Mirror.Y ^ mt.Mirror.Z)
                        {
                            (mesh as DMesh3).ReverseOrientation(false);
                        }
                    }
                    else
                    {
                        throw new Exception("Only DMesh instances supported.");
                    }
                }

                if (mt.Rotation is not null)
                {
                    double angle = (double)(mt.Rotation.AngleRadians * (180 / Math.PI));
                    Vector3d axis = new Vector3d(mt.Rotation.AxisVector.X, mt.Rotation.AxisVector.Y, mt.Rotation.AxisVector.Z);
                    MeshTransforms.Rotate(mesh, Vector3d.Zero, new Quaterniond(axis, angle));
                }

                if (mt.Scale is not null)
                {
                    MeshTransforms.Scale(mesh, new Vector3d(mt.Scale.X, mt.Scale.Y, mt.Scale.Z), Vector3d.Zero);
                }

                if (mt.Translation is not null)
                {
                    MeshTransforms.Translate(mesh, new Vector3d(mt.Translation.X, mt.Translation.Y, mt.Translation.Z));
                }
            }
        }

        /// <summary>
        /// Asynchronously loads multiple meshes in parallel.
        /// </summary>
        /// <param name="modelPaths">Paths to model files to load</param>
        /// <returns>List of loaded meshes with their paths</returns>
        public async Task<List<(string path, List<IDeformableMesh> meshes)>> LoadMeshesAsync(List<string> modelPaths)
        {
            List<Task<(string path, List<IDeformableMesh> meshes)>> tasks = new List<Task<(string path, List<IDeformableMesh> meshes)>>();

            foreach (string modelPath in modelPaths)
            {
                var task = Task.Run(() => LoadMesh(modelPath));
                tasks.Add(task);
            }

            var results = await Task.WhenAll(tasks);
            return results.ToList();
        }

        /// <summary>
        /// Centers a mesh on the build plate and sets it on the ground plane.
        /// </summary>
        /// <param name="mesh">Mesh to center</param>
        /// <param name="buildPlateWidth">Width of the build plate</param>
        /// <param name="buildPlateDepth">Depth of the build plate</param>
        public void CenterMesh(IDeformableMesh mesh, double buildPlateWidth, double buildPlateDepth)
        {
            if (mesh == null)
            {
                return;
            }

            AxisAlignedBox3d bounds = MeshMeasurements.Bounds(mesh, null);
            Vector3d meshCenter = (bounds.Max + bounds.Min) / 2;

            meshCenter.z = bounds.Min.z;

            Vector3d targetCenter = new Vector3d(buildPlateWidth / 2, buildPlateDepth / 2, 0);

            MeshTransforms.Translate(mesh, targetCenter - meshCenter);
        }
    }
}
