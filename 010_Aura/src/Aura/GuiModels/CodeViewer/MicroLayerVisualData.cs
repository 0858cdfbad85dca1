/*
 * Gathers what is drawn for one micro layer at a given Z height: one Toolpath per extrusion kind,
 * a flat Motions list, block references that are not motions, and a list of travel and move index
 * ranges. Callers record ranges by calling CreateTravelIntervalStyle for a travel and then
 * AddMoveIntervalStyle for the moves that follow it. AddMoveIntervalStyle works only on the most
 * recently added entry. Reading MotionIntervalList turns those entries into PrintSimulationMesh
 * intervals, and GetAllGeometryToolpaths returns only the per-kind toolpaths that received
 * motions.
 */
using devDept.Eyeshot.Entities;
using Cyrinia.Aura.Models.Enums;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

namespace Aura.GuiModels.CodeViewer;

public class MicroLayerVisualData
{
    /// <summary>
    /// Each backing field stays null until its property is first read; that read builds an empty
    /// toolpath for the field's EntityType.
    /// </summary>
    private CodeViewerGeometryEntity _inset0EntityList;
    private CodeViewerGeometryEntity _microInfillPlasticEntityList;
    private CodeViewerGeometryEntity _overhangMicroInfillEntityList;
    private CodeViewerGeometryEntity _overhangSolidInfillEntityList;
    private CodeViewerGeometryEntity _insetXpEntityList;
    private CodeViewerGeometryEntity _infillSolidPlasticEntityList;
    private CodeViewerGeometryEntity _infillCellularPlasticEntityList;
    private CodeViewerGeometryEntity _infillInsetXfEntityList;
    private CodeViewerGeometryEntity _infillFiberEntityList;
    private CodeViewerGeometryEntity _brimEntityList;
    private CodeViewerGeometryEntity _skirtEntityList;
    private CodeViewerGeometryEntity _supportThickEntityList;
    private CodeViewerGeometryEntity _supportInterfaceEntityList;
    private CodeViewerGeometryEntity _wipeTowerEntityList;
    public double ZHeightInMm { get; set; }

    public int MicroLayerIndex { get; set; }
    
    /// <summary>
    /// Each of these properties returns the same instance on every read, and any read creates the
    /// instance if it is absent, including the reads made by GetAllGeometryToolpaths.
    /// </summary>
    public CodeViewerGeometryEntity Inset0EntityList => _inset0EntityList ??=
        new CodeViewerGeometryEntity(EntityType.INSET_0);

    public CodeViewerGeometryEntity MicroInfillPlasticEntityList =>
        _microInfillPlasticEntityList ??= new CodeViewerGeometryEntity(EntityType.MICROINFILL_PLASTIC);
    
    public CodeViewerGeometryEntity OverhangMicroInfillEntityList =>
        _overhangMicroInfillEntityList ??= new CodeViewerGeometryEntity(EntityType.OVERHANG_MICROINFILL);
    
    public CodeViewerGeometryEntity OverhangSolidInfillEntityList =>
        _overhangSolidInfillEntityList ??= new CodeViewerGeometryEntity(EntityType.OVERHANG_SOLIDINFILL);

    public CodeViewerGeometryEntity InsetXpEntityList =>
        _insetXpEntityList ??= new CodeViewerGeometryEntity(EntityType.INSET_XP);

    public CodeViewerGeometryEntity InfillSolidPlasticEntityList =>
        _infillSolidPlasticEntityList ??= new CodeViewerGeometryEntity(EntityType.INFILL_SOLID_PLASTIC);

    public CodeViewerGeometryEntity InfillCellularPlasticEntityList => _infillCellularPlasticEntityList ??=
        new CodeViewerGeometryEntity(EntityType.INFILL_CELLULAR_PLASTIC);

    public CodeViewerGeometryEntity InfillInsetXfEntityList =>
        _infillInsetXfEntityList ??= new CodeViewerGeometryEntity(EntityType.INFILL_XF);

    public CodeViewerGeometryEntity InfillFiberEntityList =>
        _infillFiberEntityList ??= new CodeViewerGeometryEntity(EntityType.INFILL_FIBER);

    public CodeViewerGeometryEntity BrimEntityList => _brimEntityList ??=
        new CodeViewerGeometryEntity(EntityType.BRIM);

    public CodeViewerGeometryEntity SkirtEntityList =>
        _skirtEntityList ??= new CodeViewerGeometryEntity(EntityType.SKIRT);

    public CodeViewerGeometryEntity SupportThickEntityList =>
        _supportThickEntityList ??= new CodeViewerGeometryEntity(EntityType.SUPPORT_THICK);

    public CodeViewerGeometryEntity SupportInterfaceEntityList =>
        _supportInterfaceEntityList ??= new CodeViewerGeometryEntity(EntityType.SUPPORT_INTERFACE);

    public CodeViewerGeometryEntity WipeTowerEntityList =>
        _wipeTowerEntityList ??= new CodeViewerGeometryEntity(EntityType.WIPE_TOWER);

    /// <summary>
    /// Computed anew on every read, so each access builds a fresh list from the current
    /// MotionIntervalStyles.
    /// </summary>
    public List<PrintSimulationMesh.MotionInterval> MotionIntervalList => GetStyleRanges();
    
    public List<Toolpath.Motion> Motions { get; }
    public CodeViewerLayerBlockReferences CodeBlockNonMotionList { get; }

    public List<CodeViewerLayerMotions> MotionIntervalStyles { get; }

    public MicroLayerVisualData(int layerIndex, double zHeightInMm)
    {
        ZHeightInMm = zHeightInMm;
        MicroLayerIndex = layerIndex;
        Motions = new List<Toolpath.Motion>();
        MotionIntervalStyles = new List<CodeViewerLayerMotions>();
        CodeBlockNonMotionList = new CodeViewerLayerBlockReferences();
    }
    
    /// <summary>
    /// Starts a new entry whose travel range covers only the given index; its move range stays null
    /// until AddMoveIntervalStyle fills it.
    /// </summary>
    public void CreateTravelIntervalStyle(int index,string type)
    {
        MotionIntervalStyles.Add(new CodeViewerLayerMotions { TravelStyleRange = new MotionStyleRange { StartIndex = index, EndIndex = index, BlockType = type} });
    }
    
    public void AddMoveIntervalStyle(int start, int end, string type)
    {
        // Only the latest entry is changed; if no entry exists yet, the call is ignored and the
        // range is lost.
        var traveRange = MotionIntervalStyles.LastOrDefault();
        if (traveRange == null)
        {
            return;
        }
        
        // The first call on an entry sets start, end and type. Later calls on the same entry only
        // overwrite EndIndex, so the first move's start and type are kept; e.g. calls (10,12) and
        // then (13,20) give a move range of 10 to 20.
        if (traveRange.MoveStyleRange == null)
        {
            traveRange.MoveStyleRange = new MotionStyleRange{ StartIndex = start, EndIndex = end, BlockType = type };
        }
        else
        {
            traveRange.MoveStyleRange.EndIndex = end;    
        }
    }

    /// <summary>
    /// Checks the fourteen kinds in a fixed order and adds each toolpath that has at least one
    /// motion. The result follows that order and is empty when no kind has motions.
    /// </summary>
    public List<Toolpath> GetAllGeometryToolpaths()
    {
        var toolpaths = new List<Toolpath>();
        
        if (Inset0EntityList.ToolpathEntity.MotionList.Count > 0)
        {
            toolpaths.Add(Inset0EntityList.ToolpathEntity);
        }
        
        if (MicroInfillPlasticEntityList.ToolpathEntity.MotionList.Count > 0)
        {
            toolpaths.Add(MicroInfillPlasticEntityList.ToolpathEntity);
        }
        
        if (OverhangMicroInfillEntityList.ToolpathEntity.MotionList.Count > 0)
        {
            toolpaths.Add(OverhangMicroInfillEntityList.ToolpathEntity);
        }

        if (OverhangSolidInfillEntityList.ToolpathEntity.MotionList.Count > 0)
        {
            toolpaths.Add(OverhangSolidInfillEntityList.ToolpathEntity);
        }

        if (InsetXpEntityList.ToolpathEntity.MotionList.Count > 0)
        {
            toolpaths.Add(InsetXpEntityList.ToolpathEntity);
        }

        if (InfillSolidPlasticEntityList.ToolpathEntity.MotionList.Count > 0)
        {
            toolpaths.Add(InfillSolidPlasticEntityList.ToolpathEntity);
        }

        if (InfillCellularPlasticEntityList.ToolpathEntity.MotionList.Count > 0)
        {
            toolpaths.Add(InfillCellularPlasticEntityList.ToolpathEntity);
        }

        if (InfillInsetXfEntityList.ToolpathEntity.MotionList.Count > 0)
        {
            toolpaths.Add(InfillInsetXfEntityList.ToolpathEntity);
        }

        if (InfillFiberEntityList.ToolpathEntity.MotionList.Count > 0)
        {
            toolpaths.Add(InfillFiberEntityList.ToolpathEntity);
        }

        if (BrimEntityList.ToolpathEntity.MotionList.Count > 0)
        {
            toolpaths.Add(BrimEntityList.ToolpathEntity);
        }

        if (SkirtEntityList.ToolpathEntity.MotionList.Count > 0)
        {
            toolpaths.Add(SkirtEntityList.ToolpathEntity);
        }

        if (SupportThickEntityList.ToolpathEntity.MotionList.Count > 0)
        {
            toolpaths.Add(SupportThickEntityList.ToolpathEntity);
        }

        if (SupportInterfaceEntityList.ToolpathEntity.MotionList.Count > 0)
        {
            toolpaths.Add(SupportInterfaceEntityList.ToolpathEntity);
        }

        if (WipeTowerEntityList.ToolpathEntity.MotionList.Count > 0)
        {
            toolpaths.Add(WipeTowerEntityList.ToolpathEntity);
        }

        return toolpaths;
    }

    /// <summary>
    /// Merges each run of travel-only entries, together with the entry that carries a move, into
    /// one travel interval followed by one move interval. The first entry of a run (the first
    /// overall, or the first after a move) fixes the travel start.
    /// </summary>
    private List<PrintSimulationMesh.MotionInterval> GetStyleRanges()
    {
        List<PrintSimulationMesh.MotionInterval> motionIntervals = new List<PrintSimulationMesh.MotionInterval>();
        bool isFirstTravel = true;
        var travelStartIndex = 0;
        var travelEndIndex = 0;
        foreach (var style in MotionIntervalStyles)
        {
            if (isFirstTravel)
            {
                travelStartIndex = style.TravelStyleRange.StartIndex;
                travelEndIndex = travelStartIndex;
                isFirstTravel = false;
            }

            // An entry without a move adds one to the pending travel end. E.g. travel entries at 5
            // and 6 with no move, then travel 7 with moves 8 to 12, yield a travel interval from 5
            // to 7 and a move interval from 8 to 12.
            if (style.MoveStyleRange == null)
            {
                travelEndIndex++;
            }
            else
            {
                // The travel interval takes its block type from the entry that carries the move,
                // not from the run's first entry; travel-only entries after the last move produce
                // no interval.
                motionIntervals.Add(new PrintSimulationMesh.MotionInterval(travelStartIndex, travelEndIndex, style.TravelStyleRange.BlockType));
                motionIntervals
                    .Add(new PrintSimulationMesh.MotionInterval(style.MoveStyleRange.StartIndex, style.MoveStyleRange.EndIndex, style.MoveStyleRange.BlockType));

                // Resetting the flag makes the next entry open a fresh travel interval at its own
                // start index.
                isFirstTravel = true;
            }
        }

        return motionIntervals;
    }
}
