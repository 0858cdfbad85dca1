/*
 * Keeps a set of segments together with two kinds of links between segment endpoints: inner
 * connections, which join two of this node's own segments and are keyed by a
 * SegmentPairConnection, and connections, which lead from one of its segments to a segment of
 * another InfillNode. Each link carries a list of segments. Every mutator first changes the
 * private list or dictionary and then reassigns the matching read-only property, so callers only
 * change state through these methods.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper;

public class InfillNode
{
    private readonly List<Segment> lines;
    private ReadOnlyCollection<Segment> linesView;
    private readonly List<Connection> connections;
    private ReadOnlyCollection<Connection> connectionsView;
    private readonly Dictionary<SegmentPairConnection, List<Segment>> innerConnections;
    private ReadOnlyDictionary<SegmentPairConnection, List<Segment>> innerConnectionsView;
    /// <summary>
    /// Read and written only through LengthUM; no other member here uses or updates it.
    /// </summary>
    private int lengthUM;


    public ReadOnlyCollection<Segment> Lines
    {
        get
        {
            return linesView;
        }
        private set
        {
            linesView = value;
        }
    }

    public ReadOnlyCollection<Connection> Connections
    {
        get
        {
            return connectionsView;
        }
        private set
        {
            connectionsView = value;
        }
    }
    public ReadOnlyDictionary<SegmentPairConnection, List<Segment>> InnerConnection
    {
        get
        {
            return innerConnectionsView;
        }
        private set
        {
            innerConnectionsView = value;
        }
    }

    public int LengthUM
    {
        get
        {
            return lengthUM;
        }
        set
        {
            lengthUM = value;
        }
    }


    public InfillNode()
    {
        lines = new();
        innerConnections = new();
        connections = new();

        Lines = new(lines);
        InnerConnection = new(innerConnections);
        Connections = new(connections);
    }

    public void AddLine(Segment line)
    {
        lines.Add(line);
        Lines = new(lines);
    }

    public void RemoveLine(Segment line)
    {
        lines.Remove(line);
        Lines = new(lines);
    }

    /// <summary>
    /// Both endpoints are tagged START. Dictionary.Add throws if an equal key is already present,
    /// and equality comes from SegmentPairConnection's Equals and GetHashCode, so the same from/to
    /// pair can be added only once per flag.
    /// </summary>
    public void AddInnerConnectionToStart(Segment from, Segment to, List<Segment> segmentsForStart)
    {
        innerConnections.Add(new()
        {
            From = (from, StartFlag.START),
            To = (to, StartFlag.START),
        }, segmentsForStart);
        InnerConnection = new(innerConnections);
    }

    /// <summary>
    /// Same as AddInnerConnectionToStart but tags both endpoints END; a START pair and an END pair
    /// over the same two segments are distinct keys.
    /// </summary>
    public void AddInnerConnectionToEnd(Segment from, Segment to, List<Segment> segmentsForEnd)
    {
        innerConnections.Add(new()
        {
            From = (from, StartFlag.END),
            To = (to, StartFlag.END),
        }, segmentsForEnd);

        InnerConnection = new(innerConnections);
    }

    public void RemoveInnerConnection(SegmentPairConnection segmentPairConnection)
    {
        // When nothing matches, FirstOrDefault yields a default pair whose key has null segments,
        // so IsEmpty returns true and the method exits without touching the dictionary.
        var (from, to) = innerConnections.FirstOrDefault(x => x.Key.Equals(segmentPairConnection));
        if (from.IsEmpty()) return;
        innerConnections.Remove(from);
        InnerConnection = new(innerConnections);
    }

    /// <summary>
    /// Unlike the ForStart and ForEnd variants, the caller sets each flag, so a link can join the
    /// START of one segment to the END of another.
    /// </summary>
    public void AddConnection((StartFlag flag, Segment) from, (StartFlag flag, Segment, InfillNode) to, List<Segment> segments)
    {
        var connection = new Connection()
        {
            From = from,
            To = to,
            Segments = segments
        };

        connections.Add(connection);
        Connections = new(connections);
    }

    public void AddConnectionForStart(Segment from, Segment to, InfillNode nodeTo, List<Segment> segments)
    {
        var connection = new Connection()
        {
            From = (StartFlag.START, from),
            To = (StartFlag.START, to, nodeTo),
            Segments = segments,
        };

        connections.Add(connection);
        Connections = new(connections);
    }

    public void AddConnectionForEnd(Segment from, Segment to, InfillNode nodeTo, List<Segment> segments)
    {
        var connection = new Connection()
        {
            From = (StartFlag.END, from),
            To = (StartFlag.END, to, nodeTo),
            Segments = segments,
        };

        connections.Add(connection);
        Connections = new(connections);
    }

    public void RemoveConnection(Connection connection)
    {
        // A null result means nothing compared equal under ==, and the list is left as it was.
        var connectionToRemove = connections.FirstOrDefault(x => x == connection);

        if (connectionToRemove == null) return;
        connections.Remove(connectionToRemove);

        Connections = new(connections);
    }
}
