/*
 * Extends a layer entry with the EntityType it stands for.
 */
using Cyrinia.Aura.Models.Enums;
using devDept.Eyeshot.Entities;

namespace Aura.GuiModels.CodeViewer;

public class LayerGeometryEntity : LayerEntity
{
    public EntityType Type { get; set; }
  }
