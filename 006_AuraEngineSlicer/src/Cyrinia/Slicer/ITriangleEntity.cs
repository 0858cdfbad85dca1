/*
 * Describes a triangle mesh as vertex and face lists with integer box corners; the shown model and
 * mask interfaces both extend it.
 */
using System.Collections.Generic;
using Cyrinia.SettingsDB.Settings;
using MSClipperLib;

namespace Cyrinia.Slicer
{
    public interface ITriangleEntity
    {
        IntPoint BoxMin { get; }
        IntPoint BoxMax { get; }
        List<OptimizedPoint3> Vertices { get; }
        List<OptimizedFace> Faces { get; }
    }
}
