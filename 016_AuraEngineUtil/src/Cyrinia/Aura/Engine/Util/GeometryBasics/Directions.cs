/*
 * Bit flags for three axes; Left, Right and HorizontalDirty reuse the same three bits.
 */
using System;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics;

[Flags]
public enum Directions
{
    None = 0,
    OX = 1,
    OY = 2,
    OZ = 4,
    Left = OX,
    Right = OY,
    HorizontalDirty = OZ,
}
