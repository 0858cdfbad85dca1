namespace Cyrinia.Settings.PathTypeSettings.Raft;

public interface IRaftSurfaceSettings
{
    int SurfaceLayersCount { get; set; }
    int ExtrusionWidthUM { get; }
    int LineSpacingUM { get; }
    int Thickness { get; }
    double Speed { get; set; }
    double InfillStartingAngle { get; }
    double InfillStepAngle { get; }
}
