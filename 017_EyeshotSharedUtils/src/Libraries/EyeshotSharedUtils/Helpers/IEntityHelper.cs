/*
 * Contract for loading model files into entities, moving them by mirror, rotation, scale and
 * translation, and centering them on a build plate.
 */
using Cyrinia.Aura.Models.Entities;
using devDept.Eyeshot.Entities;

namespace EyeshotUtils.Helpers;

public interface IEntityHelper
{
    (string path, Entity[] entities) LoadEntity(string modelPath);
    void TransformEntities(Entity[] entities, Mirror mirror, Rotation rotation, Point3D scale, Point3D translation);
    Task<List<(string path, Entity[] entities)>> LoadEntitiesAsync(List<string> modelPaths);
    void CenterEntity(Entity entity, double buildPlateWidth, double buildPlateDepth);
}
