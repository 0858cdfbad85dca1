namespace Cyrinia.Settings.PathTypeSettings.Raft;

public interface IRaftBaseSettings
{
    int EWUM { get; }
    int InfillLineSpacingUM { get; }
    int MacroLayerHeightUM { get; }
    double Speed { get; }
    double InfillStartingAngle { get; }
}
