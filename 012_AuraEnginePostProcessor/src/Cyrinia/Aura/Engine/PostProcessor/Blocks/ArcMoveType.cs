namespace Cyrinia.Aura.Engine.PostProcessor.Blocks
{
    /// <summary>
    /// Direction of an arc move: G2 (clockwise) or G3 (counterclockwise)
    /// </summary>
    public enum ArcMoveType
    {
        Clockwise,
        CounterClockwise,
        ArcMove_CW = Clockwise,
        Cw = Clockwise,
        Ccw = CounterClockwise
    }
}
