using devDept.Eyeshot.Entities;
using EyeshotUtils.Helpers;
using EyeshotUtils.Services;
using Xunit;
using M = Cyrinia.Aura.Models.Entities;

namespace Aura.Tests;

// Model files as Eyeshot entities (017) over the Eyeshot stand-in.
public class EntityTests
{
    private static (double, double, double, double, double, double) Box(Entity e) =>
        (Math.Round(e.BoxMin.X, 6), Math.Round(e.BoxMin.Y, 6), Math.Round(e.BoxMin.Z, 6), Math.Round(e.BoxMax.X, 6), Math.Round(e.BoxMax.Y, 6), Math.Round(e.BoxMax.Z, 6));

    [Fact]
    public void LoadedModelIsTransformedAndCentredOnThePlate()
    {
        var helper = new EntityHelper(new FileService(), new EntityLoaderService());

        var (_, entities) = helper.LoadEntity(CliTests.Box(Path.GetTempPath(), Path.GetRandomFileName() + ".stl", 1, 2, 3, 10, 20, 30));
        Assert.Equal(12, ((Mesh)entities.Single()).Triangles.Length);
        Assert.Equal((1, 2, 3, 11, 22, 33), Box(entities[0]));

        helper.TransformEntities(entities, new M.Mirror { X = true }, null, null, null);
        Assert.Equal((-11, 2, 3, -1, 22, 33), Box(entities[0]));
        helper.TransformEntities(entities, null, new M.Rotation { AxisVector = new M.Point3D(0, 0, 1), AngleRadians = Math.PI / 2 }, null, null);
        Assert.Equal((-22, -11, 3, -2, -1, 33), Box(entities[0]));
        helper.TransformEntities(entities, null, null, new M.Point3D(2, 1, 0.5), new M.Point3D(100, 50, 10));
        Assert.Equal((56, 39, 11.5, 96, 49, 26.5), Box(entities[0]));
        helper.CenterEntity(entities[0], 300, 200);
        Assert.Equal((130, 95, 0, 170, 105, 15), Box(entities[0]));
    }

    [Fact]
    public void FormatsTheStandInCannotReadAreRefused()
    {
        var helper = new EntityHelper(new FileService(), new EntityLoaderService());
        string step = Path.GetTempFileName() + ".step";
        File.WriteAllText(step, "ISO-10303-21;\nEND-ISO-10303-21;\n");
        string other = Path.GetTempFileName() + ".3mf";
        File.WriteAllText(other, "x");

        Assert.Throws<FileFormatException>(() => helper.LoadEntity(step));
        Assert.Throws<FileFormatException>(() => helper.LoadEntity(other));
        Assert.Throws<FileNotFoundException>(() => helper.LoadEntity(step + ".missing"));
    }
}
