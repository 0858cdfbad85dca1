/*
 * Pairs a start flag and segment with a target flag, segment and node, plus the segments between
 * them.
 */
using System.Collections.Generic;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper;

public class Connection
{

    public (StartFlag, Segment) From { get; set; }

    public (StartFlag, Segment, InfillNode) To { get; set; }

    public List<Segment> Segments { get; set; }
}
