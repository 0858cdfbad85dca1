/*
 * Mutable struct that records one step of a path through InfillNodes: the node, the (StartFlag,
 * Segment) endpoint where the path enters and the one where it leaves, plus an IsIndifferent flag.
 * None of these values are checked or computed here.
 */
namespace Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper;

/// <summary>
/// As a struct it is copied on assignment, so setting a property on a copy read out of a list
/// leaves the stored element unchanged.
/// </summary>
public struct PathNode
{
    private InfillNode infillNode;
    private (StartFlag, Segment) enter;
    private (StartFlag, Segment) exit;
    private bool isIndifferent;


    public InfillNode InfillNode
    {
        readonly get
        {
            return infillNode;
        }
        set
        {
            infillNode = value;
        }
    }

    public (StartFlag, Segment) Enter
    {
        readonly get
        {
            return enter;
        }
        set
        {
            enter = value;
        }
    }

    public (StartFlag, Segment) Exit
    {
        readonly get
        {
            return exit;
        }
        set
        {
            exit = value;
        }
    }

    public bool IsIndifferent
    {
        readonly get
        {
            return isIndifferent;
        }
        set
        {
            isIndifferent = value;
        }
    }
}
