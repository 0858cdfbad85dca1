/*
 * Reworks a run of post-processor blocks in the builder's shared blocks list, starting at a given
 * index. It can split a fiber move at a set distance, rebuild moves with start and end offsets and
 * connectors (lifting in Z after a cut when the profile asks), and assign per-move fiber speeds
 * from turn angles, start/normal/finish phases, slow zones and tension splits. The passes walk
 * blocks by index and splice in the blocks made from a move through blocks.Replace, so the index
 * arithmetic after each splice decides which blocks are visited next. Two public methods feed
 * lists of segment polygons to single-polygon adders.
 */
using System.Diagnostics.CodeAnalysis;
using Cyrinia.Aura.Engine.PostProcessor.Blocks;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Engine.Util.GeometryBasics;

namespace Cyrinia.LayersStruct.PPBlocksCollection;

public sealed partial class PPBlocksCollectionBuilder: IPPBlocksCollectionBuilder
{
    /// <summary>
    /// Finds the move in which a distance measured from startIndex runs out and splits it there,
    /// replacing it with its non-null parts. Example: distance 5000 over moves of 3000 and 4000
    /// leaves 2000 after the first and -2000 after the second, so the second is split 4000 +
    /// (-2000) = 2000 into it. A distance ending exactly on a move boundary, or longer than all
    /// moves, splits nothing.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private void SplitBlocksByDistance(int startIndex, double distance)
    {
        (Move, Move) split = default;
        // The distance is truncated to whole units before it is compared with LengthUM.
        var remaining = (int)distance;
        var index = startIndex;

        while (index < blocks.Count)
        {
            var move = blocks[index] as Move;

            remaining -= move.Segment.LengthUM;

            // Zero or more left means the distance reaches at least the end of this move, so no
            // split happens here.
            if(remaining >= 0)
            {
                index++;
                continue;
            }

            split = helperWrapper.ConvertMoveIntoTwoFiber(index, move.Segment.LengthUM+remaining, true, true, allYouNeedFromBuilder);
            var parts = new List<PPBlock>{split.Item1,split.Item2}.Where(static part => part != null).ToList();

            blocks.Replace(index , parts);
            // Only the first crossing is split; the loop stops after one replacement.
            break;
        }
    }

    /// <summary>
    /// Rebuilds each move so that it starts offset along its segment and ends offset from its end,
    /// inserting a connector from the previous end to the new start. After a Cut the offset
    /// switches to cutOffset until recoveryDistance of move length has passed. Retract blocks are
    /// passed over, and any other block type throws.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private void GenerateTravelMoves(int startIndex, int startOffset, int cutOffset, int recoveryLength, bool hasCustomSpeed, double defaultSpeed, double extrusionPerMm)
    {
        var moveParameters = new MoveParameters
        {
            HasCustomSpeed = hasCustomSpeed,
            DefaultSpeed = defaultSpeed,
            ExtrusionPerMm = extrusionPerMm,
            Owner = this
        };

        // The first move's start point seeds current, so the walk must begin on a Move.
        if(!(blocks[startIndex] is Move firstMove))
            throw new(ln("w/nBmaZJ/j//FjQYNCv0/7db8gMawcQ5vB4/hIaT/wLl3vGQ3Kx8GJP"));

        var current = firstMove.Segment.StartPoint;
        var offset = startOffset;
        // Equals the squared third side of a triangle whose sides startOffset and cutOffset meet
        // at 60 degrees, e.g. 2 and 1 give 4 + 1 - 2 = 3; gaps at least this long get a Z hop.
        var hopDistanceSquared = startOffset * startOffset + cutOffset * cutOffset - cutOffset * startOffset;
        var zHop = false;
        // Raise applied to Z for a hop, in the same units as the point coordinates.
        var zHopHeight = 1000;
        // Both cut offsets are taken off the recovery length, e.g. 10000 - 1500 - 1500 = 7000.
        var recoveryDistance = recoveryLength - cutOffset - cutOffset;
        var distanceSinceCut = 0;
        var afterCut = false;
        var index = startIndex;

        while(index < blocks.Count)
        {
            var block = blocks[index];

            switch(block)
            {
                case Move move:
                    var newBlocks = new List<PPBlock>();
                    var start = move.Segment.GetPointFromStartByDist(offset);

                    if(current != start)
                    {
                        // The hop is used only once a Cut has enabled zHop and the gap is long
                        // enough; nothing in this loop clears zHop again.
                        if(zHop && current.LengthSquared(start) >= hopDistanceSquared)
                        {
                            var raisedCurrent = current;

                            raisedCurrent.Z+=zHopHeight;

                            var raisedStart = start;

                            raisedStart.Z+=zHopHeight;

                            // Up, across at the raised height, then down, with both vertical legs
                            // at the printer's Z travel speed.
                            var travelUp = blockFactory.CreateTravel(current, raisedCurrent, session.Printer.TravelSpeedZ.Total);
                            var hopSegment = CreateSegmentBlock(raisedCurrent, raisedStart, move.RequiredSpeed, ref moveParameters);
                            var travelDown = blockFactory.CreateTravel(raisedStart, start, session.Printer.TravelSpeedZ.Total);

                            newBlocks.Add(travelUp);
                            newBlocks.Add(hopSegment);
                            newBlocks.Add(travelDown);
                        }
                        else
                        {
                            // The connector for the first move is built as an extrusion move from
                            // that move; later connectors are plain segment blocks at the move's
                            // required speed.
                            var connector = index == startIndex ? CreateExtrusionMove(current, start, move, ref moveParameters) : CreateSegmentBlock(current, start, move.RequiredSpeed, ref moveParameters);

                            newBlocks.Add(connector);
                        }
                    }

                    if(afterCut)
                    {
                        distanceSinceCut += move.Segment.LengthUM;

                        // Once enough length has been laid since the cut, later moves use
                        // startOffset again.
                        if(distanceSinceCut >= recoveryDistance)
                        {
                            offset = startOffset;
                            afterCut = false;
                        }
                    }

                    // The check runs before Replace, so it tests whether this move is the last
                    // block in the list as it stands; the last move keeps its true end point, and
                    // others take their end from GetPointFromEndByDist with the negated offset.
                    var end = index == blocks.Count - 1 ? move.Segment.EndPoint : move.Segment.GetPointFromEndByDist(-offset);
                    // The new move copies the plastic and fiber extrusion deltas and required
                    // speed from the original.
                    var extrusion = blockFactory.CreateMove(start, end, move.ExtrusionDeltaPlastic, move.ExtrusionDeltaFiber, move.RequiredSpeed);

                    newBlocks.Add(extrusion);

                    blocks.Replace(index, newBlocks);
                    // Skips over every block just inserted, including the new move, so none is
                    // processed twice.
                    index+=newBlocks.Count;

                    current = end;
                    // LastPoint tracks the end of the latest rebuilt move for the rest of the
                    // builder.
                    LastPoint = end;
                    break;
                case Cut:
                    offset = cutOffset;
                    zHop = session.Profile.FiberDoZHopAfterCut;
                    afterCut = true;
                    index++;
                    break;
                case Retract:
                    index++;
                    break;
                default:
                    throw new(ln("w/nBmaZJ/j//FjQYNCv0/7db8gMawcQ5vB4/hIaT/wLl3vGQ3Kx8GJP"));
            }
        }
    }

    /// <summary>
    /// Sets the required speed of each fiber move from startIndex onward. Each move gets a target
    /// speed from the current phase (start length, normal, or finishing after a Cut) and from its
    /// turn angle. Drops in speed apply at once and open a slow zone of slowLength; rises wait
    /// until that zone is used up, at which point the move is split. Long normal moves get tension
    /// and release thirds.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private void AdjustFiberSpeeds(int startIndex, double speedFactor)
    {
        // Max and min speeds scale with speedFactor; the min-limit speeds and the radius do not.
        var startMinSpeed = session.Profile.FiberStartMinSpeed * speedFactor;
        var startMinLimitSpeed = session.Profile.FiberStartMinLimitSpeed;
        var normalMaxSpeed = session.Profile.FiberNormalMaxSpeed * speedFactor;
        var normalMinSpeed = session.Profile.FiberNormalMinSpeed * speedFactor;
        var normalMinLimitSpeed = session.Profile.FiberNormalMinLimitSpeed;
        var finishMaxSpeed = session.Profile.FiberFinishMaxSpeed * speedFactor;
        var finishMinSpeed = session.Profile.FiberFinishMinSpeed * speedFactor;
        var finishMinLimitSpeed = session.Profile.FiberFinishMinLimitSpeed;
        var minRadius = session.Profile.FiberMinRadius;
        // Multiplying by 1000 puts profile lengths in the same units as LengthUM, which the code
        // treats as 1000 times Length.
        var maxArcSegmentLengthUM = session.Profile.FiberMaxArcSegmentLength * 1000d;
        var maxArcSegmentLength = session.Profile.FiberMaxArcSegmentLength;
        var startMaxSpeed = session.Profile.FiberStartMaxSpeed * speedFactor;
        var startLength = session.Profile.FiberStartLength * 1000d;
        var tensionLength = (int)(session.Profile.FiberTensionLength * 1000d);
        var slowLength = (int)(session.Profile.FiberSlowLength * 1000d);
        // One degree in radians; smaller turns count as straight and get the phase's max speed.
        var minTurnAngle = Math.PI/180;
        var currentSpeed = double.MaxValue;
        Move? previousMove = null;
        var slowRemaining = 0;
        // The extra 1 keeps a move ending exactly at startLength in the start phase, e.g.
        // startLength 5000 and one 5000 move leave 1.
        var startRemaining = startLength + 1d;
        var finishing = false;

        for(var index=startIndex;index<blocks.Count;index++)
        {
            var block = blocks[index];

            if(block is Move move)
            {
                var moveLength = move.Segment.LengthUM;
            
                startRemaining-=moveLength;

                if(previousMove == null)
                {
                    // The first move has no previous move to measure a turn against, so it gets
                    // startMaxSpeed; currentSpeed stays at double.MaxValue, so the next move's
                    // target always counts as a drop.
                    move.UpdateRequiredSpeed(startMaxSpeed);

                    previousMove = move;
                }
                else
                {
                    var previousStart = previousMove.Segment.StartPoint;
                    var start = move.Segment.StartPoint;
                    var end = move.Segment.EndPoint;
                    // The turn is measured from the previous move's start through this move's
                    // start to its end.
                    var turnAngle = Math.Abs(previousStart.GetTurnAmount(start, end));
                    // Turn angle divided by an arc length capped at maxArcSegmentLength gives the
                    // turn rate passed to ComputeFlowRate with the phase's limits.
                    var targetSpeed = startRemaining >= 0 ? (turnAngle < minTurnAngle ? startMaxSpeed : ComputeFlowRate(turnAngle / ( moveLength < maxArcSegmentLengthUM ? move.Segment.Length : maxArcSegmentLength), startMaxSpeed, startMinSpeed, minRadius, startMinLimitSpeed)) : (turnAngle < minTurnAngle ? normalMaxSpeed : ComputeFlowRate(turnAngle / ( moveLength < maxArcSegmentLengthUM ? move.Segment.Length : maxArcSegmentLength), normalMaxSpeed, normalMinSpeed, minRadius, normalMinLimitSpeed));
                    var appliedSpeed = currentSpeed;
                    var arcLength = moveLength < maxArcSegmentLengthUM ? move.Segment.Length : maxArcSegmentLength;

                    if(finishing)
                    {
                        targetSpeed = turnAngle < minTurnAngle ? finishMaxSpeed : ComputeFlowRate(turnAngle / arcLength, finishMaxSpeed, finishMinSpeed, minRadius, finishMinLimitSpeed);
                    }

                    // Only drops take effect here, and only on segments longer than .1; otherwise
                    // appliedSpeed keeps the current speed.
                    if(targetSpeed <= currentSpeed)
                    {
                        if(move.Segment.Length > .1)
                        {
                            appliedSpeed = targetSpeed;

                            // A real turn restarts the slow zone, during which the speed cannot
                            // rise.
                            if(turnAngle > minTurnAngle)
                                slowRemaining = slowLength;
                        }
                    }

                    if(slowRemaining > 0)
                    {
                        slowRemaining-=moveLength;

                        // The slow zone ends inside this move, so the move may be split where it
                        // ends.
                        if(slowRemaining < 0)
                        {
                            if(Math.Abs(currentSpeed-targetSpeed) > .0001)
                            {
                                // The first part runs the remaining slow distance at the held
                                // speed; the second part is the next block in the loop and gets
                                // its own speed there.
                                var split = helperWrapper.ConvertMoveIntoTwoFiber(index, moveLength+slowRemaining, true, true, allYouNeedFromBuilder);
                                var firstPart = split.Item1;
                                var secondPart = split.Item2;

                                if(firstPart!=null)
                                    firstPart.UpdateRequiredSpeed(appliedSpeed);
                            
                                var parts = new List<PPBlock>(){firstPart,secondPart}.Where(static part => part != null).ToList();

                                blocks.Replace(index, parts);

                                currentSpeed = targetSpeed;

                                if(turnAngle> minTurnAngle)
                                {
                                    if(firstPart!=null)
                                    {
                                        slowRemaining=slowLength-firstPart.Segment.LengthUM;

                                        // Remainders under 10 are dropped rather than carried as a
                                        // tiny slow zone.
                                        if(slowRemaining < 10)
                                            slowRemaining=0;
                                    }
                                    else
                                        slowRemaining=slowLength;
                                }
                                else
                                    slowRemaining=0;
                            }
                            else
                            {
                                move.UpdateRequiredSpeed(appliedSpeed);

                                if(turnAngle> minTurnAngle)
                                {
                                    slowRemaining=slowLength;

                                    if(slowRemaining < move.Segment.LengthUM)
                                    {
                                        startRemaining+=moveLength;
                                        // The same move is evaluated again on the next iteration;
                                        // startRemaining gets its length back so it is not counted
                                        // twice.
                                        index--;
                                    }
                                    else
                                        slowRemaining-=move.Segment.LengthUM;
                                }
                                else
                                    slowRemaining=0;
                            }
                        }
                        else
                        {
                            // Still inside the slow zone: keep the held speed.
                            move.UpdateRequiredSpeed(appliedSpeed);
                            currentSpeed=appliedSpeed;
                        }
                    }
                    else
                    {
                        currentSpeed=targetSpeed;
                        move.UpdateRequiredSpeed(currentSpeed);

                        // Only outside the finishing phase and for moves longer than two tension
                        // lengths plus 5000, e.g. tensionLength 2000 needs more than 9000.
                        if(!finishing && tensionLength > 0 && move.Segment.LengthUM > 2*tensionLength+5000)
                        {
                            var thirds = helperWrapper.ConvertMoveIntoThree(index, tensionLength, tensionLength, true, true, true, allYouNeedFromBuilder);
                            var tensionPart = thirds.Item1;
                            var middlePart = thirds.Item2;
                            var releasePart = thirds.Item3;

                            if(tensionPart!=null && middlePart!=null && releasePart!=null)
                            {
                                // The tension third feeds FiberTensionFFeedrate percent of its
                                // fiber; FiberTensionReleaseFraction percent of what is withheld
                                // goes to the release third. Example: 10 fiber at 80 gives 8,
                                // withholds 2, and 50 adds 1 to the release part.
                                var tensionFiber = tensionPart.ExtrusionDeltaFiber * session.Profile.FiberTensionFFeedrate / 100d;
                                var withheldFiber=tensionPart.ExtrusionDeltaFiber-tensionFiber;
                                var releaseFiber = releasePart.ExtrusionDeltaFiber  + withheldFiber * session.Profile.FiberTensionReleaseFraction / 100d;

                                if(tensionPart!=null)
                                    tensionPart.UpdateExtrusionDeltaFiber(tensionFiber);

                                if(releasePart!=null)
                                    releasePart.UpdateExtrusionDeltaFiber(releaseFiber);
                            
                                var parts = new List<PPBlock>{tensionPart,middlePart,releasePart}.Where(static part => part != null).ToList();

                                blocks.Replace(index, parts);

                                // Moves the index onto the release part so the loop's increment
                                // steps past all three.
                                index+=parts.Count-1;
                            }
                        }
                    }

                    previousMove = move;
                }
            }
            else
            {
                switch(block)
                {
                    case Cut:
                        finishing=true;
                        // A cut enters the finishing phase at the finish min-limit speed rounded
                        // to a whole number and opens a full slow zone, so speeds only fall until
                        // it is used up.
                        currentSpeed=(int)Math.Round((double)finishMinLimitSpeed);
                        slowRemaining=slowLength;
                        break;
                    case Retract:
                        break;
                    default:
                        throw new(ln("w/nBmaZJ/j//AQ4PCcoBHRO/nQFMKNqUr9cLyvLomsd86Y3/GrgrD//x86MJbC8mfTzN6OpUZCUp"));
                }
            }
        }
    }

    /// <summary>
    /// Adds each non-empty polygon through AddMovePolygon with a null final argument; a null or
    /// empty list adds nothing.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public void AddMovePolygons(SettingsDB.Settings.PrintSettings.ISEMPPPlastic slotP, List<List<Segment>> polygons, double filamentPerMM, int moveSpeed)
    {
        if (polygons == null || !polygons.Any())
            return;

        foreach (var polygon in polygons)
        {
            if (!polygon.Any())
                continue;

            AddMovePolygon(slotP, polygon, filamentPerMM, moveSpeed, null);
        }
    }

    /// <summary>
    /// Adds each non-empty polygon through AddMovePolygonForWipeTower. ExtruderUp on the last slot
    /// runs before the null or empty check, so it happens even when nothing is added, and it runs
    /// again after the polygons.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public void AddMovePolygonsForWipeTower(SettingsDB.Settings.PrintSettings.ISEMPPPlastic slotP, List<List<Segment>> polygons, double filamentPerMM, int moveSpeed)
    {
        ExtruderUp(GetLastSlot());

        if (polygons == null || !polygons.Any())
            return;

        foreach (var polygon in polygons)
        {
            if (!polygon.Any())
                continue;

            AddMovePolygonForWipeTower(slotP, polygon, filamentPerMM, moveSpeed);
        }

        ExtruderUp(GetLastSlot());
    }

    // the exception texts the obfuscator encrypted, by their encrypted form
    private static string ln(string id) => id switch
    {
        "w/nBmaZJ/j//FjQYNCv0/7db8gMawcQ5vB4/hIaT/wLl3vGQ3Kx8GJP" => "Unexpected block: a fiber move was expected",
        "w/nBmaZJ/j//AQ4PCcoBHRO/nQFMKNqUr9cLyvLomsd86Y3/GrgrD//x86MJbC8mfTzN6OpUZCUp" => "Unexpected block: a fiber move, cut or retract was expected",
        _ => "Unexpected block"
    };
}
