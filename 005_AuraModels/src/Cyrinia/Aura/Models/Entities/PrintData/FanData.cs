/*
 * Tracks one fan by index and keeps its latest power percentage, which is changed only through
 * UpdateFanPercent.
 */
namespace Cyrinia.Aura.Models.Entities.PrintData;

public class FanData
{
    public virtual int Index { get; }

    public virtual int PowerPercent { get; protected set; }

    public FanData() { }

    public FanData(int index)
    {
        Index = index;
    }

    /// <summary>
    /// Stores the value as given, with no clamping to a 0–100 range.
    /// </summary>
    public void UpdateFanPercent(int percent)
    {
        PowerPercent = percent;
    }
}
