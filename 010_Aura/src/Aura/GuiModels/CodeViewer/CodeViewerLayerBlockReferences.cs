/*
 * Wraps a list of Eyeshot BlockReference objects that is created on the first read of
 * BlockReferenceList, so the property never returns null.
 */
using System.Collections.Generic;
using devDept.Eyeshot.Entities;

namespace Aura.GuiModels.CodeViewer;

public class CodeViewerLayerBlockReferences
{
    private List<BlockReference> _eyeshotEntity;
    public List<BlockReference> BlockReferenceList => _eyeshotEntity ??= new List<BlockReference>();
}
