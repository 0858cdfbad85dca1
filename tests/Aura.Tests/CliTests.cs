using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;
using Aura.CLI;
using Cyrinia.Aura.Engine.Util.Services;
using Cyrinia.LM;
using Cyrinia.SettingsDB;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.DataBase;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.ProjectSettings;
using SettingsJson;
using Xunit;
using LmEdition = Cyrinia.LM.Enums.Edition;
using Options = Aura.CLI.Program.Options;
using PostprocessorType = Cyrinia.Aura.Models.Enums.PostprocessorType;

namespace Aura.Tests;

// Aura.CLI. The licence check from the program's start; slicing behind it, with
// SlicingManager wired as SlicingProcessor wires it.
[Collection("licence edition")]
public class CliTests
{
    private static readonly string Examples = Path.Combine(AppContext.BaseDirectory, "examples");

    // an ASCII STL box
    internal static string Box(string dir, string name, double x0, double y0, double z0, double sx, double sy, double sz)
    {
        var c = Enumerable.Range(0, 8).Select(k => (x0 + (k & 1) * sx, y0 + ((k >> 1) & 1) * sy, z0 + ((k >> 2) & 1) * sz)).ToArray();
        int[][] quads = { new[] { 0, 2, 3, 1 }, new[] { 4, 5, 7, 6 }, new[] { 0, 1, 5, 4 }, new[] { 2, 6, 7, 3 }, new[] { 0, 4, 6, 2 }, new[] { 1, 3, 7, 5 } };
        var text = new System.Text.StringBuilder("solid box\n");
        foreach (int[] q in quads)
        foreach (int[] t in new[] { new[] { q[0], q[1], q[2] }, new[] { q[0], q[2], q[3] } })
        {
            text.Append("facet normal 0 0 0\nouter loop\n");
            foreach (int i in t) text.Append(FormattableString.Invariant($"vertex {c[i].Item1} {c[i].Item2} {c[i].Item3}\n"));
            text.Append("endloop\nendfacet\n");
        }

        string path = Path.Combine(dir, name);
        File.WriteAllText(path, text.Append("endsolid box\n").ToString());
        return path;
    }

    private static string TempDir() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

    private static Options Options(IEnumerable<string> models = null, string input = null, string session = null, string project = null,
        string output = null, bool center = false, bool force = true) =>
        new(models ?? new List<string>(), input, session, project ?? "", output, center, force);

    // slicing behind the licence check, as SlicingProcessor wires SlicingManager
    private static string Slice(Options options)
    {
        var files = new FileService();
        var json = new JsonService();
        var manager = new SlicingManager(new LicenseManager(), new PartHelper(new MeshService(), files, json), files, json);
        // behind the check: the settings are read as under the OPEN licence that the check requires
        Cyrinia.LM.License.Edition = LmEdition.OPEN;
        manager.GenerateAsync(options, LmEdition.OPEN, new GenerationService(), CancellationToken.None).GetAwaiter().GetResult();
        return File.ReadAllText(options.Output);
    }

    private static string Session(string dir, Action<SessionContainer> change)
    {
        Cyrinia.LM.License.Edition = LmEdition.OPEN;
        var container = SettingsSerializer.ImportFromFile<SessionContainer>(Path.Combine(Examples, "settings.aus.json"));
        change(container);
        string path = Path.Combine(dir, "session.aus.json");
        SettingsSerializer.ExportToFile(container, path);
        return path;
    }

    private static int Count(string gcode, string pattern) => Regex.Matches(gcode, pattern, RegexOptions.Multiline).Count;

    // the end points of the extruding moves in the support sections
    private static List<(double X, double Y, double Z)> SupportPoints(string gcode)
    {
        var points = new List<(double, double, double)>();
        bool support = false;
        double x = 0, y = 0, z = 0;
        foreach (string line in gcode.Split('\n'))
        {
            support = line.StartsWith(";TYPE:") ? line.Contains("upport") : support;
            if (!line.StartsWith("G0 ") && !line.StartsWith("G1 "))
                continue;
            double Axis(char axis, double value)
            {
                var match = Regex.Match(line, $" {axis}(-?[0-9.]+)");
                return match.Success ? double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture) : value;
            }
            (x, y, z) = (Axis('X', x), Axis('Y', y), Axis('Z', z));
            if (support && Regex.IsMatch(line, " [XY]") && Regex.IsMatch(line, "[0-9 ]E[0-9]"))
                points.Add((x, y, z));
        }
        return points;
    }

    private static double[] ExtrudedX(string gcode) => Regex.Matches(gcode, @"^G[01] X([0-9.]+).*E", RegexOptions.Multiline)
        .Select(m => double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)).ToArray();

    [Fact]
    public void WithoutAnOpenLicenceTheProgramRefusesToSlice()
    {
        string dir = TempDir();
        var info = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Aura.CLI.dll")}\" -m \"{Path.Combine(Examples, "part.stl")}\" -s \"{Path.Combine(Examples, "settings.aus.json")}\" -o \"{Path.Combine(dir, "part.gcode")}\"")
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };

        using Process cli = Process.Start(info);
        string output = cli.StandardOutput.ReadToEnd() + cli.StandardError.ReadToEnd();
        cli.WaitForExit();

        Assert.Equal(2, cli.ExitCode);
        Assert.Matches(@"Aura\.CLI \d+\.\d+", output);
        Assert.Contains("Aura.CLI can only be used with Aura.OPEN license", output);
        Assert.False(File.Exists(Path.Combine(dir, "part.gcode")));
    }

    [Fact]
    public void ModelFilesSliceToGCodeWithEveryLayer()
    {
        string dir = TempDir();
        string first = Box(dir, "a.stl", 20, 20, 0, 30, 20, 4), second = Box(dir, "b.stl", 80, 20, 0, 20, 20, 4);

        string gcode = Slice(Options(new[] { first, second }, session: Path.Combine(Examples, "settings.aus.json"), output: Path.Combine(dir, "out.gcode")));

        int layers = int.Parse(Regex.Match(gcode, @"@Layers: (\d+)").Groups[1].Value);
        Assert.True(layers > 10);
        Assert.Equal(layers, Count(gcode, "^RALDAVO_LAYER_COUNT;"));
        Assert.True(int.Parse(Regex.Match(gcode, @"@PrintTime: (\d+)").Groups[1].Value) > 0);
        Assert.True(Count(gcode, "^;TYPE:Model-Perimeter") >= layers);
        Assert.True(Count(gcode, "^;TYPE:(Model-Infill|Top|SKIN)") > 0);
        Assert.True(Count(gcode, "^; Reinforced polygon") > 0);
        Assert.True(Count(gcode, "^G0 ") > 0);
        Assert.True(Count(gcode, ";Retract$") > 0);
        // both parts are printed where they stand
        double[] x = ExtrudedX(gcode);
        Assert.Contains(x, v => v < 50);
        Assert.Contains(x, v => v > 80);
        // a z-hopped travel around the parts comes down onto the layer, not below the plate
        string session = Session(dir, s => { s.Session.Profile.DoAvoidCrossingPerimeters.Total = true; s.Session.Profile.DoZHop.Total = true; });
        Assert.DoesNotMatch(@"(?m)^G[01] .*Z-", Slice(Options(new[] { first, second }, session: session, output: Path.Combine(dir, "hop.gcode"))));
    }

    [Fact]
    public void OptionsCentreASinglePartRefuseAnExistingOutputAndReportAMissingSession()
    {
        string dir = TempDir();
        string part = Box(dir, "a.stl", 0, 0, 0, 30, 20, 2);
        string session = Path.Combine(Examples, "settings.aus.json");
        string output = Path.Combine(dir, "out.gcode");

        double[] x = ExtrudedX(Slice(Options(new[] { part }, session: session, output: output, center: true)));
        Assert.InRange((x.Min() + x.Max()) / 2, 95, 105);

        var refused = Assert.Throws<Exception>(() => Slice(Options(new[] { part }, session: session, output: output, force: false)));
        Assert.Contains("Output file already exists", refused.Message);
        var missing = Assert.Throws<FileNotFoundException>(() => Slice(Options(new[] { part }, session: session + ".missing", output: output)));
        Assert.Contains("Invalid path to session file", missing.Message);
    }

    [Fact]
    public void AnInputFileWithLayupRulesAndMasksChangesTheToolpathsWhereTheyApply()
    {
        string dir = TempDir();
        string part = Box(dir, "a.stl", 20, 20, 0, 30, 30, 4);
        Box(dir, "mask.stl", 15, 15, -1, 20, 40, 6);
        string session = Path.Combine(Examples, "settings.aus.json");
        string Input(string models)
        {
            string path = Path.Combine(dir, Path.GetRandomFileName() + ".json");
            File.WriteAllText(path, "{\"Models\":[{\"Filepath\":\"" + part.Replace("\\", "\\\\") + "\",\"Transformation\":{}" + models + "}]}");
            return path;
        }

        string plain = Slice(Options(input: Input(""), session: session, output: Path.Combine(dir, "plain.gcode")));
        string layup = Slice(Options(input: Input(",\"LayupRules\":[{\"Priority\":1,\"StartHeightMM\":0,\"EndHeightMM\":2,\"Inset0Count\":4}]"),
            session: session, output: Path.Combine(dir, "layup.gcode")));
        string mask = Slice(Options(input: Input(",\"Masks\":[{\"Filepath\":\"" + Path.Combine(dir, "mask.stl").Replace("\\", "\\\\") + "\",\"MaskRule\":{\"Priority\":1,\"MaskType\":8,\"Inset0Count\":4}}]"),
            session: session, output: Path.Combine(dir, "mask.gcode")));

        int Perimeters(string gcode) => Count(gcode, @"^G[01] X.*E.*$");
        Assert.NotEqual(Perimeters(plain), Perimeters(layup));
        Assert.NotEqual(Perimeters(plain), Perimeters(mask));
        // the FULL mask's part (x 20 to 35) is printed on every layer, not cut away with the layer's own area
        Assert.All(mask.Split("RALDAVO_LAYER_COUNT;").Skip(1), layer => Assert.Contains(ExtrudedX(layer), x => x < 30));
        // the same model file twice, the second copy moved 60 mm along X: both copies are printed
        string twice = Path.Combine(dir, "twice.json"), path = part.Replace("\\", "\\\\");
        File.WriteAllText(twice, "{\"Models\":[{\"Filepath\":\"" + path + "\",\"Transformation\":{}},{\"Filepath\":\"" + path + "\",\"Transformation\":{\"Translation\":{\"X\":60,\"Y\":0,\"Z\":0}}}]}");
        double[] copies = ExtrudedX(Slice(Options(input: twice, session: session, output: Path.Combine(dir, "twice.gcode"))));
        Assert.Contains(copies, x => x < 50);
        Assert.Contains(copies, x => x > 80);
    }

    [Fact]
    public void AProjectFileSlicesToGCode()
    {
        string dir = TempDir();
        var session = new SettingsTests.Session();
        var entity = new EntityWithLayupData(Guid.NewGuid(), new List<LayupRule>(), new List<MaskRule>(), "box",
            SettingsTests.GzipBase64(File.ReadAllText(Box(dir, "a.stl", 20, 20, 0, 20, 20, 3))),
            Cyrinia.Aura.Models.Enums.ModelType.STL, true, true, false, false);
        string project = SettingsTests.WriteProject(session, entity);

        string gcode = Slice(Options(project: project, output: Path.Combine(dir, "out.gcode")));

        Assert.True(Count(gcode, "^;TYPE:Model-Perimeter") > 5);
        Assert.Equal(14, InitialDataBase.GetVersion(project));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void SupportsAreGeneratedUnderAnOverhang(bool bottomInterface)
    {
        string dir = TempDir();
        // one model: a 20 mm slab on a 6 mm post
        string model = Path.Combine(dir, "t.stl");
        File.WriteAllText(model, File.ReadAllText(Box(dir, "post.stl", 47, 47, 0, 6, 6, 3)) + File.ReadAllText(Box(dir, "slab.stl", 40, 40, 3, 20, 20, 1.5)));
        string session = Session(dir, s =>
        {
            s.Session.Profile.GenerateSupport.Total = true;
            s.Session.Profile.GenerateInternalSupport.Total = false;
            // with an interface at the support's foot, without air gaps
            s.Session.Profile.GenerateSupportBottomInterface.Total = bottomInterface;
            s.Session.Profile.SupportDoAirgaps.Total = !bottomInterface;
        });

        string gcode = Slice(Options(new[] { model }, session: session, output: Path.Combine(dir, "out.gcode")));

        Assert.True(Count(gcode, "^;TYPE:(SUPPORT|Support-Infill|Support-Perimeter)") > 0);
    }

    // with the default profile (internal support on) and with tree supports: a mushroom (a 6 mm stem up to z 5, a
    // 24 mm cap from z 5 to z 7) gets support under its cap, clear of the stem, and a prism beside it none
    [Theory]
    [InlineData(SupportInfillType.GRID)]
    [InlineData(SupportInfillType.TREE)]
    public void SupportsStandUnderTheCapOfAMushroomAndNowhereElse(SupportInfillType fill)
    {
        string dir = TempDir();
        string mushroom = Path.Combine(dir, "mushroom.stl");
        File.WriteAllText(mushroom, File.ReadAllText(Box(dir, "stem.stl", 47, 47, 0, 6, 6, 5)) + File.ReadAllText(Box(dir, "cap.stl", 38, 38, 5, 24, 24, 2)));
        string prism = Box(dir, "prism.stl", 100, 40, 0, 20, 20, 7);
        List<(double X, double Y, double Z)> Supports(TreeSupportStyle style)
        {
            string session = Session(dir, s =>
            {
                s.Session.Profile.GenerateSupport.Total = true;
                s.Session.Profile.SupportFillType.Total = fill;
                s.Session.Profile.CurrentTreeSupportStyle.Total = style;
            });
            var points = SupportPoints(Slice(Options(new[] { mushroom, prism }, session: session, output: Path.Combine(dir, "out.gcode"))));

            Assert.True(points.Count > 100, $"{points.Count} support points");
            // tree branches may reach their radius past the rim
            Assert.All(points, p =>
            {
                Assert.InRange(p.X, 36, 64);
                Assert.InRange(p.Y, 36, 64);
                Assert.InRange(p.Z, 0, 5);
                Assert.False(p.X > 47 && p.X < 53 && p.Y > 47 && p.Y < 53, $"support in the stem at {p}");
            });
            return points;
        }

        var slim = Supports(TreeSupportStyle.SLIM);
        // the tree styles branch apart: slim branches pull towards their neighbours, strong ones less
        if (fill == SupportInfillType.TREE)
            Assert.NotEqual(slim, Supports(TreeSupportStyle.STRONG));
    }

    [Theory]
    [InlineData(PostprocessorType.MARLIN, "G21")]
    [InlineData(PostprocessorType.PROM, "; Set absolute positioning")]
    [InlineData(PostprocessorType.NOVA, " A")]
    [InlineData(PostprocessorType.SK3, ";TIME_ELAPSED")]
    public void ThePrintersPostProcessorPicksTheDialect(PostprocessorType type, string marker)
    {
        string dir = TempDir();
        string session = Session(dir, s =>
        {
            s.Session.Printer.PostprocessorType.Total = type;
            s.Session.Profile.EnableArcFitting.Total = true;
        });
        if (type == PostprocessorType.SK3)
        {
            // the solid infill on a second plastic slot, with a 0.6 mm nozzle
            var json = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(session));
            var second = json["Session"]["Inset0Slot"].DeepClone();
            second["Slot"]["SlotIndex"] = 2;
            second["Slot"]["GUID"] = second["Extruder"]["GUID"] = Guid.NewGuid().ToString();
            second["Extruder"]["NozzleDiameter"] = 0.6;
            json["Session"]["InfillSolidSlot"] = second;
            File.WriteAllText(session, json.ToString());
        }

        string gcode = Slice(Options(new[] { Path.Combine(Examples, "part.stl") }, session: session, output: Path.Combine(dir, "out.gcode"), center: true));

        Assert.Contains($"@Postprocessor: {type}", gcode);
        Assert.Contains(marker, gcode);
        Assert.Matches(@"@PrintTime: [1-9]", gcode);
        // SK3's job info gives each extruder its own nozzle
        if (type == PostprocessorType.SK3)
            Assert.Contains("\"1\":{\"nozzle_diameter\":0.6", gcode);
    }
}
