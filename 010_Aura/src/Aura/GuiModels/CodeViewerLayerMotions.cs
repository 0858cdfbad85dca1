/*
 * Pairs a travel range with an optional move range; each range is a start and end index plus a
 * block type string.
 */
namespace Aura.GuiModels;

public class CodeViewerLayerMotions
{
    public MotionStyleRange TravelStyleRange { get; set; }
    public MotionStyleRange MoveStyleRange { get; set; }
}

public class MotionStyleRange
{
    public int StartIndex { get; set; }
    public int EndIndex { get; set; }
    public string BlockType { get; set; }
}
