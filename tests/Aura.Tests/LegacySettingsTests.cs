using System.Drawing;
using Cyrinia.Aura.Engine.Util.Services;
using Cyrinia.LM.Enums;
using Cyrinia.Settings.LayupData;
using Cyrinia.Settings.Memento;
using Cyrinia.Settings.ValidValues;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.Profile;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using SettingsConverter;
using Xunit;
using LegacyEntity = SettingsConverter.EntityWithLayupData;
using LegacyLayupRule = Cyrinia.Settings.Memento.LayupRule;
using ModelType = Cyrinia.Aura.Models.Enums.ModelType;

namespace Aura.Tests;

// Legacy settings (007 mementos) and legacy projects converted into SettingsDB settings (002).
[Collection("licence edition")]
public class LegacySettingsTests
{
    [Fact]
    public void LegacySessionConvertsIntoSettingsThatMakeASessionSet()
    {
        var session = new SessionMemento();
        session.SetDefault();

        var printer = (PrinterSettings)SettingsFactory.CreateSettings(session.Printer, null, null, false);
        var profile = (ProfileSettings)SettingsFactory.CreateSettings(session.Profile, null, null, false);
        var sems = new List<ISEMModel>();
        var semByExtruder = new Dictionary<int, Guid>();
        foreach (var extruder in session.Printer.ExtrudersP)
        {
            var ext = (ExtruderPSettings)SettingsFactory.CreateSettings(extruder, null, printer.GUID, false);
            var plastic = (PlasticSettings)SettingsFactory.CreateSettings(session.ExtrudersPMaterials.Single(m => m.Index == extruder.TrueExtruderIndex).Material, null, null, false);
            var slot = (SlotSettings)SettingsFactory.CreateSlot(printer.GUID, SlotType.Plastic, sems.Count, false);
            var sem = (SlotExtruderMaterialSetting)SettingsFactory.CreateSEM(slot.GUID, ext.GUID, null, plastic.GUID, null, false);
            sems.Add(new SEMModel(sem, slot, ext, plastic));
            semByExtruder[extruder.TrueExtruderIndex] = sem.GUID;
        }

        foreach (var extruder in session.Printer.ExtrudersPF)
        {
            var ext = (ExtruderCSettings)SettingsFactory.CreateSettings(extruder, null, printer.GUID, false);
            var pair = session.ExtrudersPFMaterials.Single(m => m.Index == extruder.TrueExtruderIndex);
            var composite = (CompositeSettings)SettingsFactory.CreateSettings(pair.MaterialF, pair.MaterialP, null, false);
            var slot = (SlotSettings)SettingsFactory.CreateSlot(printer.GUID, SlotType.Composite, sems.Count, false);
            var sem = (SlotExtruderMaterialSetting)SettingsFactory.CreateSEM(slot.GUID, null, ext.GUID, null, composite.GUID, false);
            sems.Add(new SEMModel(sem, slot, ext, composite));
            semByExtruder[extruder.TrueExtruderIndex] = sem.GUID;
        }

        Guid plasticSem = semByExtruder[session.Inset0Extruder], fibreSem = semByExtruder[session.InsetFiberExtruder!.Value];
        var sessionSettings = new SessionSettings(false)
        {
            PrinterGuid = printer.GUID, ProfileGuid = profile.GUID,
            Inset0SlotGuid = plasticSem, InsetPlasticSlotGuid = plasticSem, InfillSolidSlotGuid = plasticSem, InfillPlasticCellularSlotGuid = plasticSem,
            SupportSlotGuid = plasticSem, InterfaceSupportSlotGuid = plasticSem, BrimSlotGuid = plasticSem, SkirtSlotGuid = plasticSem,
            InsetFiberSlotGuid = fibreSem, InfillFiberSlotGuid = fibreSem,
        };

        var set = new SessionSet(new SessionModel(sessionSettings, printer, profile, sems), Edition.OPEN);

        Assert.Equal(session.Printer.Name, set.Printer.Name.Total);
        Assert.Equal(session.Profile.GlobalSettingsMemento.TrueMacroLayerHeight, set.Profile.MacroLayerHeight);
        Assert.NotNull(set.InsetFiberSlot.Composite);
        // colours go over as #AARRGGBB, which the settings read back
        Assert.Equal(session.ExtrudersPMaterials[0].Material.Color.ToArgb(), ColorTranslator.FromHtml(set.Inset0Slot.Plastic.Color.Total).ToArgb());
        // a fibre converted without a plastic keeps its fan speed
        var fibre = session.ExtrudersPFMaterials[0].MaterialF;
        fibre.FanSpeed = 80;
        Assert.Equal(80, ((CompositeSettings)SettingsFactory.CreateSettings(fibre, null, null, false)).RegularFanSpeed.Total);
        // the legacy global settings carry the fibre's first layer
        session.Profile.GlobalSettingsMemento.FiberFLThickness = 0.5;
        var global = new Cyrinia.Settings.SettingsFactory().CreateGlobalSettings(session);
        Assert.Equal((0.5, 500, SGlobal.Default.FiberFLEWCoeffToNormal, SGlobal.Default.FiberFLSpeedCoeff),
            (global.FiberFLThickness, global.FiberFLThicknessUM, global.FiberFLEWCoeffToNormal, global.FiberFLSpeedCoeff));
    }

    [Fact]
    public void LegacyProjectEntityConvertsIntoAStlModelWithItsLayupRules()
    {
        var cube = Mesh.CreateBox(10, 10, 10);
        var rule = new LegacyLayupRule();
        rule.SetDefault();
        rule.Inset0Count = 3;
        var baseRule = new LegacyLayupRule();
        baseRule.SetDefault();
        var legacy = new LegacyEntity
        {
            ModelName = "cube",
            Points = cube.Vertices.Select(p => new Point3D(p.X, p.Y, p.Z)).ToList(),
            Triangles = cube.Triangles.Select(t => new SmoothTriangle(t.V1, t.V2, t.V3, t.V1, t.V2, t.V3)).ToList(),
            TrueEnabled = true,
            TrueEnableData = true,
            LayupDatas = new List<LayupData>
            {
                new() { LayerIndex = 0, RegionData = new RegionData { StartHeightMM = 0, EndHeightMM = 4, Priority = 1, LayupRule = rule } },
                new() { LayerIndex = 0, RegionData = new RegionData { StartHeightMM = 0, EndHeightMM = 10, Priority = 2, LayupRule = baseRule } },
            },
        };

        var converted = ProjectSettingFactory.ConvertOldModels(new List<LegacyEntity> { legacy }).Single();

        Assert.Equal("STL", converted.ModelType);
        Assert.Equal(12, MeshService.ConvertStringToMesh(converted.Model, ModelType.STL).Single().TriangleCount);
        var layup = Assert.Single(converted.LayupRules);
        Assert.Equal(3, layup.Inset0Count.Total);
        Assert.Equal((0.0, 4.0), (layup.StartHeightMM, layup.EndHeightMM));
        Assert.Equal(converted.GUID, layup.ParentGUID);
    }
}
