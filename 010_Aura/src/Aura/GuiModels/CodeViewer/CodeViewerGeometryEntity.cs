/*
 * Pairs an EntityType with an empty Eyeshot Toolpath whose layer name is the type's text, colored
 * by entity and drawn at line weight 1.5, so motions of one kind can be collected and drawn
 * together.
 */
using System.Collections.Generic;
using Cyrinia.Aura.Models.Enums;
using devDept.Eyeshot.Entities;

namespace Aura.GuiModels.CodeViewer;

public class CodeViewerGeometryEntity
{
    public EntityType Type { get; }
    public Toolpath ToolpathEntity { get; }

    public CodeViewerGeometryEntity(EntityType type)
    {
        Type = type;
        ToolpathEntity = new Toolpath(new List<Toolpath.Motion>(), 0)
        {
            LayerName = type.ToString(),
            ColorMethod = colorMethodType.byEntity,
            LineWeight = 1.5f
        };
    }
}
