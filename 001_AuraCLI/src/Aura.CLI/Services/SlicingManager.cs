/*
 * Turns either a session file with model inputs, or a project database, into a session model plus
 * a list of parts, slices them and writes the resulting G-code text to the output path.
 * GenerateAsync checks the options, then takes the session branch (JSON container with a format
 * version check, parts loaded from Input or from the model list placed in the printer area) or the
 * project branch (version check, migration, then LoadProject). LoadProject reads each settings
 * table through Import and links slots, extruders and materials by GUID. The engine is either
 * passed in or created on the first GenerateAsync call.
 */
using Cyrinia.Aura.Engine.Util.Services;
using Cyrinia.Aura.Models.Entities;
using Cyrinia.LM;
using Cyrinia.LM.Enums;
using Cyrinia.SettingsDB.DataBase;
using Cyrinia.SettingsDB.Factory;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.ValueGeneric;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.Profile;
using Settings = Cyrinia.SettingsDB.Settings;
using Cyrinia.SlicingEngine;
using SettingsJson;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SessionSettings = Cyrinia.SettingsDB.Settings.SessionSettings;

namespace Aura.CLI
{
  public class SlicingManager
  {
    #region Fields

    private readonly LicenseManager _licenseManager;
    private readonly IFileService _fileService;
    private readonly IJsonService _jsonService;
    private readonly IPartHelper _partHelper;
    /// <summary>
    /// Not readonly because the four-argument constructor leaves it null and GenerateAsync then
    /// assigns a default SlicingEngine.
    /// </summary>
    private ISlicingEngine _slicingEngine;

    #endregion

    #region Constructor

    public SlicingManager(LicenseManager licenseManager, IPartHelper partHelper, IFileService fileService, IJsonService jsonService)
    {
      _licenseManager = licenseManager;
      _partHelper = partHelper;
      _fileService = fileService;
      _jsonService = jsonService;
    }

    public SlicingManager(LicenseManager licenseManager, IPartHelper partHelper, IFileService fileService, IJsonService jsonService, ISlicingEngine slicingEngine)
    {
      _licenseManager = licenseManager;
      _partHelper = partHelper;
      _fileService = fileService;
      _jsonService = jsonService;

      _slicingEngine = slicingEngine;
    }

    #endregion

    #region Public methods

    public async Task GenerateAsync(Program.Options options, Edition edition, GenerationService generationData, CancellationToken ct)
    {
      // If both are given, the session branch below wins because it is tested first.
      if (string.IsNullOrEmpty(options.Session) && string.IsNullOrEmpty(options.Project))
        throw new FileNotFoundException("One of --session or --project is required");

      // Without Force an existing output file aborts before anything is loaded; with Force,
      // File.CreateText later overwrites it.
      if (!options.Force && _fileService.FileExists(options.Output))
        throw new Exception($"Output file already exists: {options.Output}");

      // Load session
      ISessionModel session = null;
      var parts = new List<Part>();

      // Only session
      if (!string.IsNullOrEmpty(options.Session))
      {
        if (!_fileService.FileExists(options.Session))
          throw new FileNotFoundException("Invalid path to session file: " + options.Session);

        var json = _jsonService.DeserializeObject<SessionContainer>(options.Session);

        // Both versions are parsed as integers, so a non-numeric version throws FormatException;
        // only older files are rejected, e.g. if the current version were 14, a file at 13 throws
        // while 15 passes.
        if (int.Parse(json.FormatVersion) < int.Parse(Cyrinia.SettingsDB.Global.AuraCurrentDbVersion))
          throw new Exception($"Old session file format. File format version: {json.FormatVersion}, current format version: {Cyrinia.SettingsDB.Global.AuraCurrentDbVersion}");

        session = json.Session;

        // load parts
        if (options.Input != null)
        {
          // Parts come from Input alone; otherwise the model list is loaded with Center and the
          // printer's total X and Y area, which is why session must be assigned first.
          parts = await _partHelper.LoadPartsAsync(options.Input);
        }
        else
        {
          // load parts from options
          parts = await _partHelper.LoadPartsAsync(options.Models.ToList(), options.Center, session.Printer.AreaSizeX.Total, session.Printer.AreaSizeY.Total);
        }

      }
      else
      {
        // Project
        if (!_fileService.FileExists(options.Project))
          throw new FileNotFoundException("Invalid path to project file: " + options.Project);

        // Files newer than 14 are refused; older ones must pass CheckMigration toward 14, and a
        // false result aborts.
        const int ExpectedVersion = 14;
        var version = InitialDataBase.GetVersion(options.Project);
        if (version > ExpectedVersion)
          throw new Exception($"Project file {options.Project} version {version} is newer than supported by this tool: {ExpectedVersion}");
        if (!InitialDataBase.CheckMigration(options.Project, ExpectedVersion))
          throw new Exception("Migration failed");

        (var sessionModel, var p) = LoadProject(options.Project);
        session = sessionModel;
        parts = p;
      }

      // Session is non-null here on both branches, since each either assigns it or throws.
      var slicingParams = new SessionSet(session, edition);

      if (_slicingEngine == null)
      {
        _slicingEngine = new SlicingEngine();
      }

      // Slice
      var (result, exception) = await _slicingEngine.GenerateAsync(slicingParams, parts, generationData, ct);
      if (exception != null)
        throw exception;

      // save gcode
      using var f = File.CreateText(options.Output);
      f.Write(result.GCode);
    }

    private (SessionModel, List<Part>) LoadProject(string path)
    {
      // load session and slots
      var adapterFactory = new AdapterFactory(true, DbOpenFailedHandler);
      var slotSettings = Import<SlotSettings>(adapterFactory, path);

      // load printer extruders and printer materials
      var extruders = new List<Settings.IExtruder>();
      // Both extruder kinds share one list so each link row below can match either its C or its P
      // extruder GUID.
      extruders.AddRange(Import<ExtruderPSettings>(adapterFactory, path).Select(a => a));
      extruders.AddRange(Import<ExtruderCSettings>(adapterFactory, path).Select(a => a));

      var materials = new List<IMaterial>();
      materials.AddRange(Import<PlasticSettings>(adapterFactory, path).Select(a => a));
      materials.AddRange(Import<CompositeSettings>(adapterFactory, path).Select(a => a));

      // Only the first session row is used, and the lookups below dereference it.
      var sessionSettings = Import<SessionSettings>(adapterFactory, path).FirstOrDefault();

      // slot->extruder->material
      var semSettings = Import<SlotExtruderMaterialSetting>(adapterFactory, path);

      var semconfiguration = new List<ISEMModel>();
      // Each link row must match exactly one slot, exactly one extruder of the session's printer
      // whose GUID equals either extruder GUID, and exactly one plastic or composite material;
      // Single throws on zero or several matches, which aborts the whole load.
      semconfiguration.AddRange(semSettings.Select(a => new SEMModel(
        a,
        slotSettings.Single(b => a.PrinterSlotGuid == b.GUID),
        extruders.Single(b => b.ParentGUID == sessionSettings.PrinterGuid && (b.GUID == a.ExtruderCGuid || b.GUID == a.ExtruderPGuid)),
        materials.Single(b => b.GUID == a.PlasticGuid || b.GUID == a.CompositeGuid)
        )));

      var printerSettings = Import<PrinterSettings>(adapterFactory, path);
      var profileSettings = Import<ProfileSettings>(adapterFactory, path);

      // Printer and profile are likewise picked with Single against the session's GUIDs, so a
      // missing or duplicated row throws.
      var session = new SessionModel(
        sessionSettings,
        printerSettings.Single(a => a.GUID == sessionSettings.PrinterGuid),
        profileSettings.Single(a => a.GUID == sessionSettings.ProfileGuid),
        semconfiguration
      );

      // load entities with layupdata, create part
      var settingentities = Import<Settings.ProjectSettings.EntityWithLayupData>(adapterFactory, path);
      var layups = Import<LayupRule>(adapterFactory, path);
      var masks = Import<MaskRule>(adapterFactory, path);

      // Rules are attached to entities by ParentGUID before CreatePart runs, so parts carry them;
      // rules with no matching entity are dropped.
      foreach (var entity in settingentities)
      {
        entity.LayupRules.AddRange(layups.Where(a => entity.GUID == a.ParentGUID).ToList());
        entity.MaskRules.AddRange(masks.Where(a => entity.GUID == a.ParentGUID).ToList());
      }
      return (session, settingentities.Select(a => _partHelper.CreatePart(a)).ToList());

    }

    /// <summary>
    /// Each call opens its own adapter and disposes it after GetAll, so every table read reopens
    /// the file.
    /// </summary>
    private IList<T> Import<T>(AdapterFactory adapterFactory, string path)
      where T : class, IBaseSettings
    {
      using var adapter = adapterFactory.GetAdapter<T>(path);
      return adapter.GetAll();
    }


    #endregion

    #region Events

    /// <summary>
    /// Rethrows as a new exception carrying only the original message, not its stack.
    /// </summary>
    public static void DbOpenFailedHandler(object o, Exception e)
    {
      throw new Exception("Failed to open project file: " + e.Message);
    }

    #endregion
  }
}
