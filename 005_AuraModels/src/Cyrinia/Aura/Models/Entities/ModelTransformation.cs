/*
 * Groups a model's mirror flags, rotation, scale and translation into one mutable object. Its
 * properties read and write the fields directly with no checks, so a new instance holds each
 * type's default value until set.
 */
namespace Cyrinia.Aura.Models.Entities;

public class ModelTransformation
{
    private Mirror _mirror;
    
    private Rotation _rotation;

    private Point3D _scale;
    
    private Point3D _translation;
    
    public Mirror Mirror
    {
        get => _mirror;
        set => _mirror = value;
    }

    public Rotation Rotation
    {
        get => _rotation;
        set => _rotation = value;
    }

    public Point3D Scale
    {
        get => _scale;
        set => _scale = value;
    }

    public Point3D Translation
    {
        get => _translation;
        set => _translation = value;
    }
}
