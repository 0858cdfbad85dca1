/*
 * Holds one immutable group of ids that links a settings set to a printer, a profile and a
 * separate entry for each feature (insets, infill, cellular infill, support, support interface,
 * brim and skirt). Only Id is non-nullable. Any of the other links may be null when nothing is
 * assigned. Instances are built whole by the constructor, which also serves as the JSON
 * deserialization entry point, and are read only through the getters.
 */
using Newtonsoft.Json;

namespace Cyrinia.Aura.Models.Entities.Project;

public class SettingsSet
{
    /// <summary>
    /// All fields are readonly and set only in the constructor, so an instance cannot change once
    /// created. The properties below just return them.
    /// </summary>
    private readonly Guid _id;
    private readonly Guid? _printerId;
    private readonly Guid? _profileId;
    private readonly Guid? _inset0SemId;
    private readonly Guid? _insetXpSemId;
    private readonly Guid? _infillPSemId;
    private readonly Guid? _infillPCellularSemId;
    private readonly Guid? _supportSemId;
    private readonly Guid? _supportInterfaceSemId;
    private readonly Guid? _brimSemId;
    private readonly Guid? _skirtSemId;
    private readonly Guid? _insetXfSemId;
    private readonly Guid? _infillFSemId;

    public Guid Id => _id;
    public Guid? PrinterId => _printerId;
    public Guid? ProfileId => _profileId;
    public Guid? Inset0SemId => _inset0SemId;
    public Guid? InsetXpSemId => _insetXpSemId;
    public Guid? InfillPSemId => _infillPSemId;
    public Guid? InfillPCellularSemId => _infillPCellularSemId;
    public Guid? SupportSemId => _supportSemId;
    public Guid? SupportInterfaceSemId => _supportInterfaceSemId;
    public Guid? BrimSemId => _brimSemId;
    public Guid? SkirtSemId => _skirtSemId;
    public Guid? InsetXfSemId => _insetXfSemId;
    public Guid? InfillFSemId => _infillFSemId;

    /// <summary>
    /// Newtonsoft.Json calls this constructor when deserializing and matches each parameter to the
    /// JSON property of the same name, ignoring case. A new property needs a matching parameter
    /// here, or its value is never read from JSON.
    /// </summary>
    [JsonConstructor]
    public SettingsSet(
        Guid id, Guid? printerId, Guid? profileId, Guid? inset0SemId, Guid? insetXpSemId, Guid? infillPSemId,
        Guid? infillPCellularSemId, Guid? supportSemId, Guid? supportInterfaceSemId, Guid? brimSemId,
        Guid? skirtSemId, Guid? insetXfSemId, Guid? infillFSemId
    )
    {
        _id = id;
        _printerId = printerId;
        _profileId = profileId;
        _inset0SemId = inset0SemId;
        _insetXpSemId = insetXpSemId;
        _infillPSemId = infillPSemId;
        _infillPCellularSemId = infillPCellularSemId;
        _supportSemId = supportSemId;
        _supportInterfaceSemId = supportInterfaceSemId;
        _brimSemId = brimSemId;
        _skirtSemId = skirtSemId;
        _insetXfSemId = insetXfSemId;
        _infillFSemId = infillFSemId;
    }
}
