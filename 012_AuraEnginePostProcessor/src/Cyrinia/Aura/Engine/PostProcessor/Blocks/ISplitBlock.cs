namespace Cyrinia.Aura.Engine.PostProcessor.Blocks
{
    /// <summary>
    /// A motion block that can be split at a ratio of its length (BlockHelper.SplitBlock)
    /// </summary>
    public interface ISplitBlock
    {
        /// <summary>Length of the path in mm</summary>
        double GetBlockLength();
    }
}
