using System.Reflection;
using System.Text.RegularExpressions;
using Cyrinia.Aura.Engine.PostProcessor.Blocks;
using Cyrinia.Aura.Engine.Util.Services;
using Cyrinia.Aura.Models.DTO.Engine;
using Cyrinia.Aura.Models.DTO.Project;
using Cyrinia.Aura.Models.DTO.Settings;
using Cyrinia.Aura.Models.Entities;
using Cyrinia.LM.Enums;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.ValueGeneric;
using Cyrinia.SlicingEngine;
using Cyrinia.SlicingEngine.Compat;
using Xunit;
using EntityType = Cyrinia.Aura.Models.Enums.EntityType;
using ModelType = Cyrinia.Aura.Models.Enums.ModelType;
using SlotType = Cyrinia.Aura.Models.Enums.SlotType;

namespace Aura.Tests;

// The engine's DTO mapping (003 Compat). A project as DTOs maps to settings that the engine
// slices; ResultBuilder hands the result back as a GenerationResultDTO.
[Collection("licence edition")]
public class CompatTests
{
    // a DTO filled from settings as a server holds them: each value and its override by name, `named` for the rest
    private static T Dto<T>(object settings, params (string Name, object Value)[] named)
    {
        object Value(string name, Type type)
        {
            var given = named.Where(n => n.Name == name).ToList();
            object v = given.Count > 0 ? given[0].Value
                : name == "Id" ? ((IBaseSettings)settings).GUID
                : name == "Edition" ? settings.GetType().GetProperty("EditionPackage")!.GetValue(settings)
                : settings.GetType().GetProperty(name.EndsWith("Over") ? name[..^4] : name)?.GetValue(settings) is IValue value
                    ? value.GetType().GetProperty(name.EndsWith("Over") ? "OverrideValue" : "BaseValue")!.GetValue(value)
                    : null;
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            if (v != null && t.IsEnum) v = Enum.ToObject(t, v);
            return v ?? (type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null);
        }

        ConstructorInfo ctor = typeof(T).GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
        var dto = (T)ctor.Invoke(ctor.GetParameters().Select(p => Value(p.Name!, p.ParameterType)).ToArray());
        if (ctor.GetParameters().Length == 0)
            foreach (PropertyInfo p in typeof(T).GetProperties().Where(p => p.CanWrite))
                p.SetValue(dto, Value(p.Name, p.PropertyType));
        return dto;
    }

    private sealed class Project
    {
        public SettingsSetDTO Session;
        public PrinterDTO Printer;
        public ProfileDTO Profile;
        public List<SlotExtruderMaterialDTO> Sems;
        public List<SlotDTO> Slots;
        public List<PlasticDTO> Plastics;
        public List<CompositeDTO> Composites;
        public List<ExtruderPDTO> ExtrudersP;
        public List<ExtruderCDTO> ExtrudersC;
        public PartDTO Part;

        public Project(SettingsTests.Session s, string model)
        {
            var ss = s.SessionSettings;
            Session = new SettingsSetDTO(ss.GUID, ss.PrinterGuid, ss.ProfileGuid, ss.Inset0SlotGuid, ss.InsetPlasticSlotGuid, ss.InfillSolidSlotGuid,
                ss.InfillPlasticCellularSlotGuid, ss.SupportSlotGuid, ss.InterfaceSupportSlotGuid, ss.BrimSlotGuid, ss.SkirtSlotGuid, ss.InsetFiberSlotGuid, ss.InfillFiberSlotGuid);
            Printer = Dto<PrinterDTO>(s.Printer, ("ZLiftOnToolChange", s.Printer.ZLiftOnToolchange.Total));
            var p = s.Profile;
            Profile = Dto<ProfileDTO>(p, ("FlewCoeff", p.FLEWCoeffToNormal.Total), ("FiberFlewCoeff", p.FiberFLEWCoeffToNormal.Total), ("StartGcode", p.StartGCode.Total),
                ("FiberTensionFeedrate", p.FiberTensionFFeedrate.Total), ("InfillPSolidBottomTopLayerCount", p.InfillSTopLayerCount.Total));
            Sems = new[] { s.SemP, s.SemC }.Select(x => new SlotExtruderMaterialDTO(x.GUID, x.PrinterSlotGuid, x.ExtruderCGuid, x.ExtruderPGuid, x.PlasticGuid, x.CompositeGuid)).ToList();
            Slots = new[] { s.SlotP, s.SlotC }.Select(x => new SlotDTO(x.GUID, null, null, null, x.ParentGUID, x.SlotIndex.Total, null, (SlotType)x.SlotType.Total, null)).ToList();
            Plastics = new() { Dto<PlasticDTO>(s.Plastic, ("ZHopP", s.Plastic.ZhopP.Total)) };
            Composites = new() { Dto<CompositeDTO>(s.Composite, ("ExtrusionSpeedF", s.Composite.ExtraSpeedF.Total)) };
            ExtrudersP = new() { Dto<ExtruderPDTO>(s.ExtP, ("PrinterId", s.ExtP.ParentGUID)) };
            ExtrudersC = new() { Dto<ExtruderCDTO>(s.ExtC, ("PrinterId", s.ExtC.ParentGUID)) };
            Part = new PartDTO(Guid.NewGuid(), "box", ModelType.STL, model, new List<LayupRuleDTO>(), new List<MaskPartDTO>(), true, false, false);
        }

        public SessionModel Map() => SessionModelMapper.Map(Session, Printer, Profile, Sems, Slots, Plastics, Composites, ExtrudersP, ExtrudersC);
    }

    private static IGenerationResult Slice(SessionModel session, Part part, IGenerationResultBuilder builder = null)
    {
        var (result, exception) = new SlicingEngine().GenerateAsync(new SessionSet(session, Edition.OPEN), new List<Part> { part }, new GenerationService(), CancellationToken.None, builder)
            .GetAwaiter().GetResult();
        Assert.Null(exception);
        return result;
    }

    [Fact]
    public void AProjectOfDtosSlicesToAResultDtoThatMatchesTheGCodeRun()
    {
        Cyrinia.LM.License.Edition = Edition.OPEN;
        string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        string model = SettingsTests.GzipBase64(File.ReadAllText(CliTests.Box(dir, "a.stl", 20, 20, 0, 20, 20, 3)));
        var s = new SettingsTests.Session();
        s.Profile.EnableArcFitting.Total = true;
        var project = new Project(s, model);

        SessionModel session = project.Map();
        var dto = Assert.IsType<GenerationResultDTO>(Slice(session, new PartMapper(session.Profile, project.Part), new ResultBuilder()));
        // the G-code run: the settings the DTOs came from, the part as the CLI makes it
        var run = Assert.IsType<GenerationResult>(Slice(s.Model(), new Part
        {
            Mesh = PartHelper.CreateMesh(MeshService.ConvertStringToMesh(model, ModelType.STL)[0]),
            LayupRules = new List<LayupRule>(), MaskData = new List<MaskPart>(),
        }));

        int layers = int.Parse(Regex.Match(run.GCode, @"@Layers: (\d+)").Groups[1].Value);
        Assert.True(layers > 5);
        Assert.Equal(layers, dto.PrintLayers.Sum(m => m.PrintLayers.Count()));
        Assert.Equal(run.Time, dto.Time);
        Assert.Equal(Regex.Match(run.GCode, @"@PrintTime: \d+").Value, Regex.Match(dto.GCode, @"@PrintTime: \d+").Value);
        Assert.Equal(run.GeneratedBlocks.Count, dto.GeneratedBlocks.Count());
        Assert.All(dto.GeneratedBlocks, b => Assert.Equal(b.Value.GetType().Name, b.BlockTypeDiscriminator.ToString()));
        int Extruding(IEnumerable<object> blocks) => blocks.OfType<Move>().Count(m => m.ExtrusionDeltaPlastic > 0);
        Assert.True(Extruding(dto.GeneratedBlocks.Select(b => b.Value)) > layers);
        Assert.Equal(Extruding(run.GeneratedBlocks), Extruding(dto.GeneratedBlocks.Select(b => b.Value)));
        Assert.Contains(dto.GeneratedBlocks, b => b.BlockTypeDiscriminator == BlockTypeDiscriminator.ArcMove);
        Assert.Equal(run.EntityPrintDatas.Count, dto.EntityPrintDatas.Count);
        Assert.Equal(s.Plastic.Name.Total, dto.EntityPrintDatas[EntityType.SmpInset0].MaterialDatas.Single().Name);
        Assert.Equal(run.SlotPrintDatas.Count, dto.SlotPrintDatas.Count);
        // the session and job info placeholders are filled as in the G-code run
        Assert.DoesNotContain("{SessionSet}", dto.GCode);
        Assert.Equal(Regex.Match(run.GCode, "; PRINTINFO: .*").Value, Regex.Match(dto.GCode, "; PRINTINFO: .*").Value);
    }

    [Fact]
    public void AnOverrideInTheDtoWinsOverItsBaseValue()
    {
        Cyrinia.LM.License.Edition = Edition.OPEN;
        var project = new Project(new SettingsTests.Session(), null);
        project.Profile = project.Profile with
        {
            InfillPCellularFillDensity = 20, InfillPCellularFillDensityOver = 35,
            InfillPCellularFillType = Cyrinia.Aura.Models.Enums.InfillType.LINE, InfillPCellularFillTypeOver = Cyrinia.Aura.Models.Enums.InfillType.GRID,
            BrimLoops = 4, BrimLoopsOver = null,
        };

        var profile = new SessionSet(project.Map(), Edition.OPEN).Profile;

        Assert.Equal(35, profile.InfillPCellularFillDensity);
        Assert.Equal(Cyrinia.SettingsDB.Enums.InfillType.GRID, profile.InfillPCellularFillType);
        Assert.Equal(4, profile.BrimLoops);
    }

    [Fact]
    public void EachSlotOfTheDtoSessionTakesTheSemItNames()
    {
        Cyrinia.LM.License.Edition = Edition.OPEN;
        var project = new Project(new SettingsTests.Session(), null);

        SessionModel session = project.Map();

        Assert.Equal(project.Sems.Select(x => x.Id), session.CurrentSessionSEMs.Select(x => x.GUID));
        Assert.Equal(project.Session.SupportSemId, session.SupportSlot.GUID);
    }

    [Fact]
    public void ASlotOrMaterialThatNoGuidMatchesIsRefused()
    {
        Cyrinia.LM.License.Edition = Edition.OPEN;
        var project = new Project(new SettingsTests.Session(), null);
        var plastic = project.Sems[0];

        project.Sems[0] = plastic with { PlasticId = Guid.NewGuid() };
        Assert.Throws<InvalidOperationException>(() => project.Map());
        project.Sems[0] = plastic with { SlotId = Guid.NewGuid() };
        Assert.Throws<InvalidOperationException>(() => project.Map());
    }
}
