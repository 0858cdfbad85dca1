/*
 * Links one slot to its two extruder ids and its plastic and composite material ids, as an
 * immutable value filled by the constructor. SlotId is non-nullable, while each extruder and
 * material link may be null.
 */
using Newtonsoft.Json;

namespace Cyrinia.Aura.Models.Entities.Project;

public class SlotExtruderMaterial
{
    private readonly Guid _id;
    private readonly Guid _slotId;
    private readonly Guid? _extruderCId;
    private readonly Guid? _extruderPId;
    private readonly Guid? _plasticId;
    private readonly Guid? _compositeId;

    public Guid Id => _id;
    public Guid SlotId => _slotId;
    public Guid? ExtruderCId => _extruderCId;
    public Guid? ExtruderPId => _extruderPId;
    public Guid? PlasticId => _plasticId;
    public Guid? CompositeId => _compositeId;

    /// <summary>
    /// Parameter names must match the JSON property names so that Newtonsoft.Json can fill the
    /// readonly fields.
    /// </summary>
    [JsonConstructor]
    public SlotExtruderMaterial(
        Guid id, Guid slotId, Guid? extruderCId, Guid? extruderPId, Guid? plasticId, Guid? compositeId
    )
    {
        _id = id;
        _slotId = slotId;
        _extruderCId = extruderCId;
        _extruderPId = extruderPId;
        _plasticId = plasticId;
        _compositeId = compositeId;
    }
}
