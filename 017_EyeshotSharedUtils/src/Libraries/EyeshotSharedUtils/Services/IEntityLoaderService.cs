/*
 * Contract for reading one model file per format into entities.
 */
using devDept.Eyeshot.Entities;

namespace EyeshotUtils.Services;

public interface IEntityLoaderService
{
    Entity[] LoadSTL(string path);
    Entity[] LoadSTEP(string path);
    Entity[] LoadOBJ(string path);
}
