namespace Cyrinia.Aura.Engine.PostProcessor.Time
{
    /// <summary>
    /// A block the time planner buffers as one motion: axis deltas, feeder deltas and speed
    /// </summary>
    public interface IPlannerBlock
    {
        /// <summary>Motion of X, Y, Z in mm</summary>
        (double deltaX, double deltaY, double deltaZ) GetMoveDelta();

        /// <summary>Motion of the plastic and fiber feeders in mm</summary>
        (double deltaPlastic, double deltaFiber) GetExtrusionDelta();

        /// <summary>Required speed in mm/s</summary>
        double GetSpeed();
    }
}
