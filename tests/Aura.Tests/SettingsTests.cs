using System.Data.SQLite;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using Aura.CLI;
using Cyrinia.LM.Enums;
using Cyrinia.SettingsDB;
using Cyrinia.SettingsDB.DataBase;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Factory;
using Cyrinia.SettingsDB.Helpers;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.Profile;
using Cyrinia.SettingsDB.Settings.ProjectSettings;
using Cyrinia.SettingsDB.StoreManager;
using Cyrinia.SettingsDB.ValueGeneric;
using Microsoft.Extensions.Logging.Abstractions;
using SettingsJson;
using Xunit;
using Settings = Cyrinia.SettingsDB.Settings;

namespace Aura.Tests;

// The settings database and project files (009), and session JSON (014).
[Collection("licence edition")]
public class SettingsTests
{
    // a session from the settings' defaults: one plastic and one composite slot
    internal sealed class Session
    {
        public PrinterSettings Printer = new(false);
        public ProfileSettings Profile = new(false);
        public ExtruderPSettings ExtP;
        public ExtruderCSettings ExtC;
        public SlotSettings SlotP, SlotC;
        public PlasticSettings Plastic = new(false);
        public CompositeSettings Composite = new(false);
        public SlotExtruderMaterialSetting SemP, SemC;
        public SessionSettings SessionSettings;
        public List<ISEMModel> Sems;

        public Session()
        {
            ExtP = new ExtruderPSettings(Printer.GUID, false);
            ExtC = new ExtruderCSettings(Printer.GUID, false);
            SlotP = new SlotSettings(Printer.GUID, false);
            SlotC = new SlotSettings(Printer.GUID, false);
            SlotC.SlotIndex.Total = 1;
            SlotC.SlotType.Total = SlotType.Composite;
            SlotC.FixChanges();
            SemP = new SlotExtruderMaterialSetting(SlotP.GUID, false);
            SemC = new SlotExtruderMaterialSetting(SlotC.GUID, false);
            Sems = new List<ISEMModel>
            {
                new SEMModel(SemP, SlotP, null, null) { Extruder = ExtP, Material = Plastic },
                new SEMModel(SemC, SlotC, null, null) { Extruder = ExtC, Material = Composite },
            };
            SessionSettings = new SessionSettings(false)
            {
                PrinterGuid = Printer.GUID, ProfileGuid = Profile.GUID,
                Inset0SlotGuid = SemP.GUID, InsetPlasticSlotGuid = SemP.GUID, InfillSolidSlotGuid = SemP.GUID,
                InfillPlasticCellularSlotGuid = SemP.GUID, SupportSlotGuid = SemP.GUID, InterfaceSupportSlotGuid = SemP.GUID,
                BrimSlotGuid = SemP.GUID, SkirtSlotGuid = SemP.GUID, InsetFiberSlotGuid = SemC.GUID, InfillFiberSlotGuid = SemC.GUID,
            };
        }

        public SessionModel Model() => new(SessionSettings, Printer, Profile, Sems);
    }

    internal static string GzipBase64(string text)
    {
        using var packed = new MemoryStream();
        using (var gzip = new GZipStream(packed, CompressionLevel.Optimal)) gzip.Write(Encoding.ASCII.GetBytes(text));
        return Convert.ToBase64String(packed.ToArray());
    }

    private static void Failed(object sender, Exception e) => throw new Exception("Failed to open project file: " + e.Message);

    private static IList<T> Import<T>(string path) where T : class, IBaseSettings
    {
        using var adapter = (IDisposable)new AdapterFactory(true, Failed).GetAdapter<T>(path);
        return ((IDataBaseAdapter<T>)adapter).GetAll();
    }

    // writes a project file with the project's own schema and export code
    internal static string WriteProject(Session s, params IBaseSettings[] more)
    {
        string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".auprojx");
        InitialDataBase.CreateExportDB<SessionSettings>(path);
        var helper = new ExportImportHelper(new AdapterFactory(true, Failed));
        helper.Export(new[] { s.Printer }, path);
        helper.Export(new[] { s.ExtP }, path);
        helper.Export(new[] { s.ExtC }, path);
        helper.Export(new[] { s.SlotP, s.SlotC }, path);
        helper.Export(new[] { s.SemP, s.SemC }, path);
        helper.Export(new[] { s.Plastic }, path);
        helper.Export(new[] { s.Composite }, path);
        helper.Export(new[] { s.Profile }, path);
        helper.Export(new[] { s.SessionSettings }, path);
        foreach (IBaseSettings item in more)
        {
            typeof(ExportImportHelper).GetMethod(nameof(ExportImportHelper.Export))!.MakeGenericMethod(item.GetType())
                .Invoke(helper, new object[] { Array.CreateInstance(item.GetType(), 1).Also(a => a.SetValue(item, 0)), path });
        }

        return path;
    }

    // the session, as the CLI's LoadProject reads it back
    private static SessionModel ReadSession(string path)
    {
        var sessionSettings = Import<SessionSettings>(path).Single();
        var slots = Import<SlotSettings>(path);
        var extruders = Import<ExtruderPSettings>(path).Cast<Settings.IExtruder>().Concat(Import<ExtruderCSettings>(path)).ToList();
        var materials = Import<PlasticSettings>(path).Cast<IMaterial>().Concat(Import<CompositeSettings>(path)).ToList();
        var sems = Import<SlotExtruderMaterialSetting>(path).Select(a => (ISEMModel)new SEMModel(a,
            slots.Single(b => a.PrinterSlotGuid == b.GUID),
            extruders.Single(b => b.GUID == a.ExtruderCGuid || b.GUID == a.ExtruderPGuid),
            materials.Single(b => b.GUID == a.PlasticGuid || b.GUID == a.CompositeGuid))).ToList();
        return new SessionModel(sessionSettings, Import<PrinterSettings>(path).Single(), Import<ProfileSettings>(path).Single(), sems);
    }

    // every readable value of a SessionSet's profile, printer and slots, as text
    private static string Describe(SessionSet set)
    {
        var text = new StringBuilder();
        void Values(string prefix, object o)
        {
            foreach (PropertyInfo p in o?.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).OrderBy(p => p.Name) ?? Enumerable.Empty<PropertyInfo>())
            {
                if (p.GetIndexParameters().Length > 0 || p.Name is "GUID" or "EditionPackage" or "IsOverriden") continue;
                object v;
                try { v = p.GetValue(o); } catch (Exception e) { v = e.InnerException?.GetType().Name; }
                if (v is Guid) continue;
                if (v is IValue) v = v.GetType().GetProperty("Total")!.GetValue(v);
                if (v is System.Collections.IEnumerable items && v is not string) v = string.Join(",", items.Cast<object>());
                text.AppendLine($"{prefix}.{p.Name}={v}");
            }
        }

        Values("Profile", set.Profile);
        Values("Printer", set.Printer);
        foreach (var slot in new Settings.PrintSettings.ISEMPP[] { set.Inset0Slot, set.InfillPlasticCellularSlot, set.InsetFiberSlot, set.InfillFiberSlot })
        {
            text.AppendLine($"slot {slot?.SlotIndex} {slot?.Temperature}");
            Values("Extruder", slot?.Extruder);
            Values("Material", slot?.Material);
        }

        return text.ToString();
    }

    [Fact]
    public void ProjectFileKeepsTheSessionAndTheModelWithItsRules()
    {
        var s = new Session();
        s.Profile.GenerateSupport.Total = true;
        var entity = new EntityWithLayupData(Guid.NewGuid(), new List<LayupRule>(), new List<MaskRule>(), "cube", GzipBase64("solid cube\nendsolid cube\n"),
            Cyrinia.Aura.Models.Enums.ModelType.STL, true, true, false, false);
        var layup = new LayupRule(3, 1, 1.0, 2.0, s.Profile, entity.GUID, false);
        layup.InsetFOuterCount.Total = 2;
        // a rule that asks for fibre perimeters in a profile without fibre: its plastic perimeters count
        layup.GenerateFiberPerimeters.Total = true;
        layup.InsetXPCount.Total = 3;
        var mask = new MaskRule(1, 0, s.Profile, entity.GUID, false) { ModelName = "mask", ModelType = "STL", Model = GzipBase64("solid m\nendsolid m\n") };
        mask.MaskType.Total = MaskType.FULL_MASK;
        mask.Inset0Count.Total = 3;

        string path = WriteProject(s, entity, layup, mask);

        Assert.Equal(14, InitialDataBase.GetVersion(path));
        Assert.True(InitialDataBase.CheckMigration(path, 14));
        var set = new SessionSet(ReadSession(path), Edition.OPEN);
        Assert.Equal(Describe(new SessionSet(s.Model(), Edition.OPEN)), Describe(set));
        Assert.True(set.Profile.GenerateSupport);
        Assert.Equal(0, set.Inset0Slot.SlotIndex);
        Assert.Equal(2, set.InsetFiberSlot.FiberExtruderIndex);
        var readEntity = Import<EntityWithLayupData>(path).Single();
        Assert.Equal(entity.Model, readEntity.Model);
        var readLayup = Import<LayupRule>(path).Single(r => r.ParentGUID == readEntity.GUID);
        var readMask = Import<MaskRule>(path).Single(r => r.ParentGUID == readEntity.GUID);
        Assert.Equal(2, new SessionSet(set, readLayup).Profile.InsetFOuterCount);
        Assert.Equal(3, new SessionSet(set, readLayup).Profile.InsetXPCount);
        Assert.Equal(3, new SessionSet(set, readMask).Profile.Inset0Count);
    }

    [Fact]
    public void EachSlotOfAProjectTakesTheSemItsSessionNames()
    {
        var s = new Session();
        var pva = new PlasticSettings(false);
        pva.Name.Total = "PVA";
        var slot = new SlotSettings(s.Printer.GUID, false);
        slot.SlotIndex.Total = 2;
        var sem = new SlotExtruderMaterialSetting(slot.GUID, false);
        s.Sems.Add(new SEMModel(sem, slot, null, null) { Extruder = s.ExtP, Material = pva });
        s.SessionSettings.SupportSlotGuid = sem.GUID;

        var set = new SessionSet(ReadSession(WriteProject(s, slot, sem, pva)), Edition.OPEN);

        Assert.Equal((2, "PVA"), (set.SupportSlot.SlotNumber, set.SupportSlot.Plastic.Name.Total));
        Assert.Equal(0, set.Inset0Slot.SlotNumber);
    }

    private static void SetVersion(string path, int version) => Execute(path, $"UPDATE DataBaseStructureVersion SET Version = {version}");

    private static void Execute(string path, string sql)
    {
        using var connection = new SQLiteConnection($"Data Source = {path}; Version=3;");
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        command.ExecuteNonQuery();
    }

    [Fact]
    public void OlderProjectsMigrateAndNewerOnesAreRefused()
    {
        var s = new Session();
        string path = WriteProject(s);
        SetVersion(path, 13);

        Assert.True(InitialDataBase.CheckMigration(path, 14));
        Assert.Equal(14, InitialDataBase.GetVersion(path));
        Assert.Equal(Describe(new SessionSet(s.Model(), Edition.OPEN)), Describe(new SessionSet(ReadSession(path), Edition.OPEN)));

        SetVersion(path, 15);
        Assert.False(InitialDataBase.CheckMigration(path, 14));
    }

    [Fact]
    public void UserSettingsDatabaseIsCreatedAndKeepsSettings()
    {
        string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Global.BelmetoFolder);
        string userDb = Path.Combine(folder, Global.AuraFolder, Global.DatabaseUser);
        if (Directory.Exists(folder)) Directory.Delete(folder, true);

        InitialDataBase.InitDataBase();

        Assert.Equal(14, InitialDataBase.GetVersion(userDb));
        var printer = new PrinterSettings(false);
        printer.Name.Total = "My printer";
        new AdapterFactory(Failed).GetAdapter<PrinterSettings>().AddToDb(printer);
        var read = new AdapterFactory(Failed).GetAdapter<PrinterSettings>().GetAll().Single();
        Assert.Equal((printer.GUID, "My printer"), (read.GUID, read.Name.Total));
        // a copy stored under the GUID of the item it copies
        var printers = new StoreFactory(new AdapterFactory(Failed)).GetSettingStore<PrinterSettings>();
        var temp = new PrinterSettings(true);
        printers.CloneWithSameGuidAndAdd(temp, false);
        Assert.Contains(printers.GetAllFromDb(), p => p.GUID == temp.GUID);
        // printers exported with their extruders import again without conflicts (NEAT printers, as the refused licence keeps)
        Execute(userDb, $"UPDATE Printer SET EditionPackage = {(int)EditionPackage.NEAT}");
        var store = new StoreManager(new StoreFactory(new AdapterFactory(Failed)), new Cyrinia.LM.LicenseManager(), NullLogger.Instance);
        Cyrinia.LM.License.Edition = Edition.OPEN;
        store.CreateAndAddNewExtruderP(store.GetAllPrinters().First(p => p.GUID == printer.GUID));
        string export = Path.Combine(folder, "printers.db");
        store.ExportAllItemSettings<PrinterSettings>(export);
        Assert.Empty(store.ImportSettingsFromDb<PrinterSettings>(export).conflicts);
        Directory.Delete(folder, true);
    }

    // the welcome window's recent projects read the name (and thumbnails) of a project the GUI saved
    [Fact]
    public void ProjectInfoIsReadFromAProjectTheGuiSaved()
    {
        InitialDataBase.InitDataBase();
        var store = new StoreManager(new StoreFactory(new AdapterFactory(Failed)), new Cyrinia.LM.LicenseManager(), NullLogger.Instance);
        Cyrinia.LM.License.Edition = Edition.OPEN;
        string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".auprojx");

        store.ExportProject(path, new List<EntityWithLayupData>(), new ProjectInfo(Guid.NewGuid(), null, null, null, "Bracket", "", RepeatQuestion.ASK));

        Assert.Equal("Bracket", store.GetProjectInfo(path)?.ProjectName);
    }

    [Fact]
    public void SettingsOfAHigherEditionAreIgnoredUnderALowerLicence()
    {
        var s = new Session();
        var mask = new MaskRule(1, 0, s.Profile, Guid.NewGuid(), false);
        mask.MaskType.Total = MaskType.FULL_MASK;
        mask.Inset0Count.Total = 3;
        string path = WriteProject(s, mask);
        try
        {
            Cyrinia.LM.License.Edition = Edition.NEAT;
            var neat = ReadSession(path);
            var readMask = Import<MaskRule>(path).Single();

            Assert.False(readMask.Inset0Count.IsEnabled);
            Assert.Equal(1, new SessionSet(new SessionSet(neat, Edition.NEAT), readMask).Profile.Inset0Count);
            Assert.False(neat.Profile.BrimEWCoeff.IsEnabled);
            Assert.True(neat.Profile.GenerateBrim.IsEnabled);
        }
        finally
        {
            Cyrinia.LM.License.Edition = Edition.OPEN;
        }
    }

    [Fact]
    public void SessionJsonRoundTripGivesTheSameSessionSet()
    {
        var s = new Session();
        s.Profile.InfillPCellularFillDensity.Total = 30;
        s.Plastic.TemperaturePrint.Total = 215;
        s.ExtC.CutDistance.Total = 55.5;
        s.Profile.FLExtrusionMultP.Total = 1.5;
        s.Profile.InsetXPEWCoeff.Total = s.Profile.Inset0EWCoeff.Total;
        string path = Path.GetTempFileName();

        SettingsSerializer.ExportToFile(new SessionContainer(s.Model(), Global.AuraCurrentDbVersion), path);
        var back = SettingsSerializer.ImportFromFile<SessionContainer>(path);

        Assert.Equal("14", back.FormatVersion);
        Assert.IsType<ExtruderCSettings>(back.Session.InsetFiberSlot.Extruder);
        Assert.IsType<CompositeSettings>(back.Session.InsetFiberSlot.Material);
        Assert.Equal(55.5, ((ExtruderCSettings)back.Session.InsetFiberSlot.Extruder).CutDistance.Total);
        Assert.Equal(Describe(new SessionSet(s.Model(), Edition.OPEN)), Describe(new SessionSet(back.Session, Edition.OPEN)));
        // the first layer's inner perimeters take the first-layer multiplier, as its outer ones do
        var profile = new SessionSet(back.Session, Edition.OPEN).Profile;
        Assert.Equal(profile.Inset0ExtrusionFilamentPerMMFL, profile.InsetXPExtrusionFilamentPerMMFL);
        // the imported session's slots can be set as the session's own
        back.Session.InfillFiberSlot = null;
        Assert.Null(new SessionSet(back.Session, Edition.OPEN).InfillFiberSlot);
    }

    [Fact]
    public void ModelListJsonGivesRulesWithDefaultsForWhatItLeavesOut()
    {
        string path = Path.GetTempFileName();
        File.WriteAllText(path, "{\"Models\":[{\"Filepath\":\"part.stl\",\"LayupRules\":[{\"LayerIndex\":2,\"Priority\":1,\"StartHeightMM\":0.5,\"EndHeightMM\":1.5,\"InsetFOuterCount\":2}],"
            + "\"Masks\":[{\"Filepath\":\"mask.stl\",\"MaskRule\":{\"Priority\":1,\"MaskType\":0,\"Inset0Count\":3}}]}]}");

        var models = SettingsSerializer.ImportFromFile<ModelsInputData>(path);

        var layup = models.Models.Single().LayupRules.Single();
        Assert.Equal("part.stl", models.Models[0].Filepath);
        Assert.True(layup.InsetFOuterCount.IsEnabled);
        Assert.Equal(1, layup.Inset0Count.Total);
        Assert.Equal(2, new SessionSet(new SessionSet(new Session().Model(), Edition.OPEN), layup).Profile.InsetFOuterCount);
        Assert.Equal(3, models.Models[0].Masks.Single().MaskRule.Inset0Count.Total);
        Assert.Null(SettingsSerializer.ImportFromFile<ModelsInputData>(path + ".missing"));
    }
}

internal static class ObjectExtensions
{
    public static T Also<T>(this T value, Action<T> action)
    {
        action(value);
        return value;
    }
}
