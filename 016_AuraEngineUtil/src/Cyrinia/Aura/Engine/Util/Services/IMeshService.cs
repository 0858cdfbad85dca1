using System.Collections.Generic;
using System.Threading.Tasks;
using g3;

namespace Cyrinia.Aura.Engine.Util.Services
{
    /// <summary>
    /// Service for loading and processing 3D meshes.
    /// </summary>
    public interface IMeshService
    {
        /// <summary>
        /// Loads meshes from file paths.
        /// </summary>
        Task<List<(string path, List<IDeformableMesh> meshes)>> LoadMeshesAsync(List<string> modelPaths);

        /// <summary>
        /// Centers a mesh on the build plate.
        /// </summary>
        void CenterMesh(IDeformableMesh mesh, double buildPlateWidth, double buildPlateDepth);
    }
}
