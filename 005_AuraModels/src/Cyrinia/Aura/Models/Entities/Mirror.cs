/*
 * Three independent per-axis flags for X, Y and Z, held in a mutable class with get/set
 * properties. Each flag is false until set.
 */
namespace Cyrinia.Aura.Models.Entities;

public class Mirror
{
    private bool _x;
    
    private bool _y;
    
    private bool _z;

    public bool X
    {
        get => _x;
        set => _x = value;
    }

    public bool Y
    {
        get => _y;
        set => _y = value;
    }

    public bool Z
    {
        get => _z;
        set => _z = value;
    }
}
