namespace Aura.Controls.Primitive;

/// <summary>
/// What a typed text box accepts.
/// </summary>
public enum BoxType
{
    INTEGERS,
    DOUBLES
}
