namespace Cyrinia.Aura.Engine.PostProcessor.Blocks
{
    /// <summary>
    /// Direction of an arc segment found by the arc fitter
    /// </summary>
    public enum ArcDirection
    {
        Arc_Dir_unknow,
        Arc_Dir_CW,
        Arc_Dir_CCW
    }
}
