/*
 * Loads STL, STEP or OBJ model files into Eyeshot entities and moves them into place. LoadEntity
 * checks the file through IFileService, picks an IEntityLoaderService reader by the lowercased
 * extension and rejects empty results. LoadEntitiesAsync runs LoadEntity for each path on the
 * thread pool. TransformEntities applies mirror, rotation, scale and translation in that fixed
 * order, and CenterEntity places one entity on a build plate.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using EyeshotUtils.Services;
using Models = Cyrinia.Aura.Models.Entities;

namespace EyeshotUtils.Helpers;

public class EntityHelper : IEntityHelper
{
    private readonly IFileService _fileService;
    private readonly IEntityLoaderService _entityLoaderService;
    
    public EntityHelper(IFileService fileService, IEntityLoaderService entityLoaderService)
    {
        _fileService = fileService;
        _entityLoaderService = entityLoaderService;
    }

    /// <summary>
    /// Returns the path alongside the entities so batch results can be told apart. A missing file
    /// throws FileNotFoundException before the extension is looked at. An unknown extension, or a
    /// reader that yields null or no entities, throws FileFormatException.
    /// </summary>
    public (string path, Entity[] entities) LoadEntity(string modelPath)
    {
        if (!_fileService.FileExists(modelPath))
        {
            throw new FileNotFoundException($"Invalid path to model file: {modelPath}");
        }
        
        // Lowercasing lets names such as part.STL or part.Stp match; a path without an extension
        // gives an empty string and falls to default.
        var extension = Path.GetExtension(modelPath)?.ToLower();
        Entity[] entities;
        
        switch (extension)
        {
            case ".stl":
                entities = _entityLoaderService.LoadSTL(modelPath);
                break;
            case ".step":
            case ".stp":
                entities = _entityLoaderService.LoadSTEP(modelPath);
                break;
            case ".obj":
                entities = _entityLoaderService.LoadOBJ(modelPath);
                break;
            default:
                throw new FileFormatException($"Invalid model file format (use STL, STEP or OBJ): {modelPath}");
        }
        
        if (entities == null || entities.Length == 0)
        {
            throw new FileFormatException($"Can't load entities from model file: {modelPath}");
        }
        
        return (modelPath, entities);
    }

    /// <summary>
    /// Each step changes every entity in place, and the steps run as mirror, rotation, scale,
    /// translation, so the translation is neither scaled nor rotated. A null argument skips its
    /// step, and the rotation is also skipped when its axis is null.
    /// </summary>
    public void TransformEntities(Entity[] entities, Models.Mirror mirror, Models.Rotation rotation, Models.Point3D scale, Models.Point3D translation)
    {
        // Apply mirror transformation
        if (mirror != null)
        {
            // The flags combine into one transformation; with every flag false it stays identity,
            // and the entities are still transformed by it.
            Transformation mirrorTransformation = Transformation.CreateIdentity();
        
            if (mirror.X)
            {
                // Mirroring in the YZ plane flips X coordinates, so the X flag negates X; Y and Z
                // follow the same pattern.
                mirrorTransformation *= new Mirror(Plane.YZ);
            }
        
            if (mirror.Y)
            {
                mirrorTransformation *= new Mirror(Plane.XZ);
            }
        
            if (mirror.Z)
            {
                mirrorTransformation *= new Mirror(Plane.XY);
            }
        
            foreach (var entity in entities)
            {
                entity.TransformBy(mirrorTransformation);
            }
        }
        
        // Apply rotation
        if (rotation != null && rotation.AxisVector != null)
        {
            Vector3D rotationAxis = new Vector3D(rotation.AxisVector.X, rotation.AxisVector.Y, rotation.AxisVector.Z);
            
            foreach (var entity in entities)
            {
                entity.Rotate(rotation.AngleRadians, rotationAxis);
            }
        }
        
        // Apply scale
        if (scale != null)
        {
            foreach (var entity in entities)
            {
                entity.Scale(scale.X, scale.Y, scale.Z);
            }
        }
        
        // Apply translation
        if (translation != null)
        {
            Vector3D translationVector = new Vector3D(translation.X, translation.Y, translation.Z);
            
            foreach (var entity in entities)
            {
                entity.Translate(translationVector);
            }
        }
    }
    
    // Loads multiple entities asynchronously
    public async Task<List<(string path, Entity[] entities)>> LoadEntitiesAsync(List<string> modelPaths)
    {
        var loadTasks = new List<Task<(string path, Entity[] entities)>>();
        
        foreach (var modelPath in modelPaths)
        {
            // Each path loads on its own thread-pool task, so the readers may run concurrently.
            var task = Task.Run(() => LoadEntity(modelPath));
            loadTasks.Add(task);
        }
        
        // The results keep the order of modelPaths; if any load throws, awaiting rethrows that
        // failure and no list is returned.
        var results = await Task.WhenAll(loadTasks);
        return results.ToList();
    }
    
    // Method to center an entity in the build plate
    public void CenterEntity(Entity entity, double buildPlateWidth, double buildPlateDepth)
    {
        if (entity == null)
        {
            return;
        }
        
        // Regenerate the entity to ensure we have accurate dimensions
        entity.Regen(0.01);
            
        // Get the center point of the entity's bounding box
        entity.UpdateBoundingBox(new TraversalParams());
        // Example: a box from (0,0,5) to (10,20,15) gives (5,10,5), with Z kept at 5. On a 200 by
        // 100 plate the target is (100,50,0), so the move is (95,40,-5), which centres X and Y and
        // puts the bottom at Z 0.
        Point3D entityCenter = (entity.BoxMax + entity.BoxMin) / 2;
        entityCenter.Z = entity.BoxMin.Z; // Keep Z at the bottom of the object
            
        // Calculate the center of the build plate
        Point3D buildPlateCenter = new Point3D(buildPlateWidth / 2, buildPlateDepth / 2, 0);
            
        // Create a translation transformation to move the entity
        Transformation translation = Transformation.CreateTranslation(new Vector3D(entityCenter, buildPlateCenter));
            
        // Apply the transformation
        entity.TransformBy(translation);
    }
}
