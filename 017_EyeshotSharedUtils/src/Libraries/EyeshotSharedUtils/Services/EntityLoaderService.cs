/*
 * Reads STL, STEP and OBJ files with the matching Eyeshot translator: each method builds the
 * reader for the path, runs DoWork synchronously and then returns its Entities.
 */
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;

namespace EyeshotUtils.Services;

public class EntityLoaderService : IEntityLoaderService
{
    public Entity[] LoadSTL(string path)
    {
        var readSTL = new ReadSTL(path);
        readSTL.DoWork();
        return readSTL.Entities;
    }

    public Entity[] LoadSTEP(string path)
    {
        var readSTEP = new ReadSTEP(path);
        readSTEP.DoWork();
        return readSTEP.Entities;
    }

    public Entity[] LoadOBJ(string path)
    {
        var readOBJ = new ReadOBJ(path);
        readOBJ.DoWork();
        return readOBJ.Entities;
    }
}
