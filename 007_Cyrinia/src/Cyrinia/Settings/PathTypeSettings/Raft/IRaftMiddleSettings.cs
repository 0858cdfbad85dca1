namespace Cyrinia.Settings.PathTypeSettings.Raft;

public interface IRaftMiddleSettings
{
    int ExtrusionWidthUM { get; }
    int LineSpacingUM { get; }
    int Thickness { get; }
    double Speed { get; }
    double InfillStartingAngle { get; }
}
