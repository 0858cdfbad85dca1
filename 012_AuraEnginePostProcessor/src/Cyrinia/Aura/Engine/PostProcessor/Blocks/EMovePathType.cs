namespace Cyrinia.Aura.Engine.PostProcessor.Blocks
{
    /// <summary>
    /// Kind of a fitted path section: straight segments or an arc
    /// </summary>
    public enum EMovePathType
    {
        Linear_move,
        Arc_move_cw,
        Arc_move_ccw,
        Line = Linear_move,
        CW = Arc_move_cw,
        CCW = Arc_move_ccw
    }
}
