/*
 * Key type for InfillNode's inner connections: it names two segments together with the StartFlag
 * end of each, and it supplies the equality, the hash and the empty test that the dictionary
 * lookup and RemoveInnerConnection depend on.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper;

public struct SegmentPairConnection
{
    private (Segment, StartFlag) from;
    private (Segment, StartFlag) to;


    public (Segment, StartFlag) From
    {
        get
        {
            return from;
        }
        set
        {
            from = value;
        }
    }

    public (Segment, StartFlag) To
    {
        get
        {
            return to;
        }
        set
        {
            to = value;
        }
    }

    /// <summary>
    /// Compares all four components with Object.Equals, so two default instances, whose segments
    /// are null, are equal to each other.
    /// </summary>
    public bool Equals(SegmentPairConnection other)
    {
        return Object.Equals(this.From.Item1, other.From.Item1) 
            && Object.Equals(this.From.Item2, other.From.Item2)
            && Object.Equals(this.To.Item1, other.To.Item1)
            && Object.Equals(this.To.Item2, other.To.Item2);
    }

    [ExcludeFromCodeCoverage]
    public override bool Equals(object? obj)
    {
        if (obj is not SegmentPairConnection) return false;
        var other = (SegmentPairConnection)obj;
        return this.Equals(other);
    }

    public override int GetHashCode()
    {
        // Multiplying the two tuple hashes gives a pair and its reverse the same hash, but Equals
        // still tells them apart because From and To are compared in order.
        return this.From.GetHashCode() * this.To.GetHashCode();
    }

    /// <summary>
    /// A default instance has null segments and counts as empty; RemoveInnerConnection uses this to
    /// recognise a failed search.
    /// </summary>
    public bool IsEmpty()
    {
        if (this.From.Item1 is null || this.To.Item1 is null) return true;
        else return false;
    }
}
