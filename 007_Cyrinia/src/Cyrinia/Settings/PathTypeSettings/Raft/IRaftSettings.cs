namespace Cyrinia.Settings.PathTypeSettings.Raft;

public interface IRaftSettings
{
    bool GenerateRaft { get; set; }
    double ExtraDistanceAroundPart { get; set; }
    int ExtraDistanceAroundPartUM { get; }
    int FanSpeedPercent { get; }
    int InfillExtendIntoPerimeterUM { get; }
    double RaftAirGap { get; set; }
    int RaftAirGapUM { get; }
}
