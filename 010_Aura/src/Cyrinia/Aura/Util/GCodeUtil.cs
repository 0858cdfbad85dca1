/*
 * Turns G-code text and post-processor blocks into viewer data. The regex helpers read layer
 * comments, G0/G1 codes and letter-number parameters from raw lines, ignoring anything after a
 * ';'. SetCodeBlocks is called once per block, in block order. It sorts each block into macro
 * layers and their micro layers, adding linear or circular motions and marker block references.
 * Its ref parameters carry state from one call to the next: the current layers, the active slot,
 * the last end point and the motion counters.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Aura.GuiModels.CodeViewer;
using Cyrinia.Aura.Engine.PostProcessor;
using Cyrinia.Aura.Engine.PostProcessor.Blocks;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Models.Enums;
using MSClipperLib;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using static devDept.Eyeshot.Entities.Toolpath;
using Point = devDept.Geometry.Point3D;

namespace Cyrinia.Aura.Util
{
    public static class GCodeUtil
    {
        /// <summary>
        /// Matches an optional sign, then either digits with an optional fraction or a fraction
        /// with a leading dot, then an optional exponent; "-1.5e3", ".5" and "12." all match.
        /// </summary>
        private const string NUMBER_PATTERN = @"[+-]?(?:\d+(?:\.\d*)?|\.\d+)(?:[eE][+-]?\d+)?";

        /// <summary>
        /// Matches lines such as "; LAYER: 3 [0.25]" with optional leading spaces. The index is
        /// digits only and the bracketed height is optional. IgnoreCase is not set, so the kind
        /// must be written in upper case.
        /// </summary>
        private static readonly Regex LayerCommentRegex = new(
            @"^\s*;\s*(?<kind>MACROLAYER|LAYER):\s*(?<index>\d+)(?:\s+\[(?<height>" + NUMBER_PATTERN + @")\])?",
            RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// Matches G0, G1, G00 or G01 at the start of a line, in any case. The lookahead requires a
        /// space, a letter or the end next, so "G10" and "G011" do not match.
        /// </summary>
        private static readonly Regex LinearMotionRegex = new(
            @"^\s*G0?(?<code>[01])(?=\s|[A-Za-z]|$)",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// Takes a run of letters, an optional '=' and a number, followed by a letter, a space or
        /// the end. "X10Y20" gives X=10 and Y=20, "EA=1.5" gives the name EA, and the G in "G1" is
        /// also read as a parameter.
        /// </summary>
        private static readonly Regex ParameterRegex = new(
            @"(?<name>[A-Za-z]+)=?(?<value>" + NUMBER_PATTERN + @")(?=[A-Za-z\s]|$)",
            RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// Divides each integer coordinate by 1000 and rounds to three decimals, giving
        /// millimetres; for example X=12345 becomes 12.345.
        /// </summary>
        public static Point GetPoint3D(IntPoint point)
        {
            double x = Math.Round(point.X / 1000.0, 3);//mm
            double y = Math.Round(point.Y / 1000.0, 3);//mm
            double z = Math.Round(point.Z / 1000.0, 3);//mm

            return new Point(x, y, z);
        }

        /// <summary>
        /// Joins every digit character and drops everything else, including a minus sign, so
        /// "L-12a3" gives 123. A string with no digits gives 0, and more digits than an int can
        /// hold make int.Parse throw.
        /// </summary>
        public static int GetIntFromString(string srcString)
        {
            var temp = "";
            foreach (var item in srcString)
            {
                if (char.IsDigit(item))
                {
                    temp += item;
                }
            }
            if (temp.Length != 0)
            {
                return int.Parse(temp);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// For each axis the command leaves out, the previous point's coordinate is kept by
        /// round-tripping it through its xMM/yMM/zMM value and ToUM. An axis that is present is
        /// converted from the parsed millimetre value.
        /// </summary>
        public static IntPoint GetPointFromCommandString(string command, IntPoint previousPoint)
        {
            var x = previousPoint.xMM.ToUM();
            if (TryGetParameterValue(command, "X", out var possibleX))  {
                x = possibleX.ToUM();
            }

            var y = previousPoint.yMM.ToUM();
            if (TryGetParameterValue(command, "Y", out var possibleY))
            {
                y = possibleY.ToUM();
            }

            var z = previousPoint.zMM.ToUM();
            if (TryGetParameterValue(command, "Z", out var possibleZ))
            {
                z = possibleZ.ToUM();
            }

            return new IntPoint(x, y, z);
        }

        /// <summary>
        /// Reads the F word and throws FormatException when it is missing. The cast truncates
        /// toward zero, so F1500.9 gives 1500.
        /// </summary>
        public static int GetIntFromCommandString(string command)
        {
            if (!TryGetParameterValue(command, "F", out var feedRate))
            {
                throw new FormatException("The G-code command does not contain a feed rate: " + command);
            }

            return (int)feedRate;
        }

        /// <summary>
        /// The outputs are reset first, so a false result leaves them as false, 0 and null. For
        /// example, "; MACROLAYER: 2 [1.2]" gives true, index 2 and height 1.2. Without a bracket
        /// the height stays null.
        /// </summary>
        public static bool TryParseLayerComment(string line, out bool isMacroLayer, out int layerIndex, out double? zHeightInMm)
        {
            isMacroLayer = false;
            layerIndex = 0;
            zHeightInMm = null;

            if (line == null)
            {
                return false;
            }

            Match match = LayerCommentRegex.Match(line);
            if (!match.Success)
            {
                return false;
            }

            isMacroLayer = string.Equals(match.Groups["kind"].Value, "MACROLAYER", StringComparison.OrdinalIgnoreCase);
            // The regex already limits the index to digits, so this parse fails only when the
            // number is too large for an int.
            if (!int.TryParse(match.Groups["index"].Value, NumberStyles.None, CultureInfo.InvariantCulture, out layerIndex))
            {
                return false;
            }

            if (match.Groups["height"].Success)
            {
                if (!double.TryParse(match.Groups["height"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var parsedHeight))
                {
                    return false;
                }

                zHeightInMm = parsedHeight;
            }

            return true;
        }

        /// <summary>
        /// motionCode is -1 when there is no match. For example, "G01 X1" gives 1 and "G00" gives
        /// 0.
        /// </summary>
        public static bool TryGetLinearMotionCode(string line, out int motionCode)
        {
            motionCode = -1;
            if (line == null)
            {
                return false;
            }

            Match match = LinearMotionRegex.Match(line);
            return match.Success && int.TryParse(match.Groups["code"].Value, out motionCode);
        }

        /// <summary>
        /// Text from the first ';' onward is cut off, so values inside a comment are ignored. The
        /// name must equal a whole letter run, ignoring case, so asking for "E" does not match
        /// "EA1". For "G1 X10 E0.5 ; X99", asking for "X" gives 10. Only the first matching
        /// parameter is parsed; later ones are not checked.
        /// </summary>
        public static bool TryGetParameterValue(string command, string parameterName, out double value)
        {
            value = 0;
            if (string.IsNullOrWhiteSpace(command) || string.IsNullOrWhiteSpace(parameterName))
            {
                return false;
            }

            var commandCode = command;
            var commentStart = commandCode.IndexOf(';');
            if (commentStart >= 0)
            {
                commandCode = commandCode.Substring(0, commentStart);
            }

            foreach (Match match in ParameterRegex.Matches(commandCode))
            {
                if (!string.Equals(match.Groups["name"].Value, parameterName, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                return double.TryParse(match.Groups["value"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            }

            return false;
        }

        /// <summary>
        /// Uses the same comment stripping as TryGetParameterValue. Returns true as soon as any
        /// parameter name, upper-cased, is one of the listed extrusion axes, so "G1 X1 e2" gives
        /// true.
        /// </summary>
        public static bool HasExtrusionParameter(string command)
        {
            if (string.IsNullOrWhiteSpace(command))
            {
                return false;
            }

            var commandCode = command;
            var commentStart = commandCode.IndexOf(';');
            if (commentStart >= 0)
            {
                commandCode = commandCode.Substring(0, commentStart);
            }

            foreach (Match match in ParameterRegex.Matches(commandCode))
            {
                switch (match.Groups["name"].Value.ToUpperInvariant())
                {
                    case "EA":
                    case "EB":
                    case "EC":
                    case "ED":
                    case "EE":
                    case "EF":
                    case "E":
                    case "U":
                    case "V":
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The caller must keep the ref values between calls. start is the motion index where the
        /// current print run began (set after each travel), lastPoint is the end of the last
        /// motion, and cnt is a running motion counter. The order of checks matters: layer markers
        /// and extruder changes are handled before the null check on the micro layer, so motion and
        /// marker blocks seen before any micro layer exists are dropped.
        /// </summary>
        public static void SetCodeBlocks(PPBlock block, List<MacroLayerVisualData> visualMacroLayers, ref MacroLayerVisualData currentMacroLayer, ref MicroLayerVisualData currentMicroLayer, ref SlotType slotType, ref int start, ref IntPoint lastPoint, ref int cnt)
        {
            // Only MACROLAYER comments are handled here. LAYER comments and other custom code
            // continue to the type checks below.
            if (block is CustomizedCodeBlock customizedCodeBlock &&
                TryParseLayerComment(customizedCodeBlock.CustomizedCode, out var isMacroLayer, out int currentMacroLayerIndex, out var currentZHeightInMm) &&
                isMacroLayer)
            {
                // An existing macro layer with the same index is reused, so a repeated marker does
                // not create a duplicate. A new one records the line where this block starts.
                currentMacroLayer = visualMacroLayers.FirstOrDefault(macLayer => macLayer.MacroLayerIndex == currentMacroLayerIndex);
                if (currentMacroLayer == null)
                {
                    currentMacroLayer = new MacroLayerVisualData(currentMacroLayerIndex, Convert.ToInt32(block.CodeLineStartIndex));
                    visualMacroLayers.Add(currentMacroLayer);
                }

                return;
            }

            // Add a new macrolayer, in case it does not exist
            if (block is CurrentMacroLayer)
            {
                currentMacroLayerIndex = ((CurrentMacroLayer)block).MacroLayerNumber;

                currentMacroLayer = visualMacroLayers.FirstOrDefault(macLayer => macLayer.MacroLayerIndex == currentMacroLayerIndex);

                if (currentMacroLayer == null)
                {
                    currentMacroLayer = new MacroLayerVisualData(currentMacroLayerIndex, Convert.ToInt32(block.CodeLineStartIndex));
                    visualMacroLayers.Add(currentMacroLayer);
                }

                return;
            }

            // Add a new microlayer
            if (block is CurrentLayer)
            {
                if (currentMacroLayer == null)
                {
                    // A layer block that arrives before any macro layer gets a new macro layer
                    // with the highest existing index plus one, or 1 when the list is empty;
                    // existing indexes 1 and 3 give 4.
                    var newMacroLayerIndex = visualMacroLayers.Count == 0 ? 1 : visualMacroLayers.Max(layer => layer.MacroLayerIndex) + 1;
                    currentMacroLayer = new MacroLayerVisualData(newMacroLayerIndex, Convert.ToInt32(block.CodeLineStartIndex));
                    visualMacroLayers.Add(currentMacroLayer);
                }

                var currentMicroLayerIndex = ((CurrentLayer)block).LayerNumber;

                // The micro layer is looked up only inside the current macro layer. A new one
                // takes the block's Z height, or 0 when it has none.
                currentMicroLayer = currentMacroLayer.MicroLayers.FirstOrDefault(layer => layer.MicroLayerIndex == currentMicroLayerIndex);

                if (currentMicroLayer == null)
                {
                    currentMicroLayer = new MicroLayerVisualData(currentMicroLayerIndex, ((CurrentLayer)block).ZHeightInMm ?? 0);
                    currentMacroLayer.MicroLayers.Add(currentMicroLayer);
                }


                return;
            }

            if (block is ChangeExtruder changeExtruder)
            {
                // F1 selects Slot1 and every other feeder type selects Slot2. The result is kept
                // for later extrude, move and arc blocks.
                slotType = changeExtruder.CurrentFeederType == FeederType.F1 ? SlotType.Slot1 : SlotType.Slot2;
                return;
            }
            if (currentMicroLayer == null)
            {
                return;
            }

            // Retract, cut and extrude markers are placed at lastPoint, the end of the previous
            // travel, move or arc. They do not advance cnt.
            if (block is Retract)
            {
                AddRetractBlock(lastPoint, Convert.ToInt32(block.CodeLineStartIndex), currentMicroLayer, ref cnt);
            }
            else if (block is Cut)
            {
                AddCutBlock(lastPoint, Convert.ToInt32(block.CodeLineStartIndex), currentMicroLayer, ref cnt);
            }
            else if (block is Extrude)
            {
                // Slot1 draws the ExtrudeP marker and Slot2 the ExtrudePF marker. Any other slot
                // value adds nothing.
                if (slotType == SlotType.Slot1) 
                {
                    AddExtrudePBlock(lastPoint, Convert.ToInt32(block.CodeLineStartIndex), currentMicroLayer, ref cnt);
                }
                else if (slotType == SlotType.Slot2) 
                {
                    AddExtrudePFBlock(lastPoint, Convert.ToInt32(block.CodeLineStartIndex), currentMicroLayer, ref cnt);
                }
            }
            else if (block is Travel travel)
            {
                var travelStartPoint = GetPoint3D(travel.Segment.StartPoint);
                var travelEndPoint = GetPoint3D(travel.Segment.EndPoint);
                var travelSpeed = travel.GetSpeed();
                // PrintLayer is zero-based, so micro layer 1 is drawn as print layer 0.
                var microLayerIndex = currentMicroLayer.MicroLayerIndex - 1;

                lastPoint = travel.Segment.EndPoint;

                currentMicroLayer.Motions.Add(new LinearMotion(travelStartPoint, travelEndPoint, motionType.Travel, 0, travelSpeed, Convert.ToInt32(block.CodeLineStartIndex).ToString())
                {
                    PrintLayer = microLayerIndex
                });

                // The travel uses the current counter, then start moves to the next index so the
                // print runs that follow begin after it. If cnt is 4 before a travel, the travel
                // is styled at 4, and cnt and start become 5. The next two moves then pass (5,5)
                // and (5,6).
                currentMicroLayer.CreateTravelIntervalStyle(cnt++, BlockType.Travel.ToString());
                start = cnt;
            }
            else if (block is Move move)
            {
                var moveStartPoint = GetPoint3D(move.Segment.StartPoint);
                var moveEndPoint = GetPoint3D(move.Segment.EndPoint);
                var moveSpeed = move.GetSpeed();
                var microLayerIndex = currentMicroLayer.MicroLayerIndex - 1;
                var blockType = slotType == SlotType.Slot1 ? BlockType.PrintP : BlockType.PrintF;

                lastPoint = move.Segment.EndPoint;

                // Every printed segment gets the same fixed extrusion radii, 0.2 by 0.1.
                currentMicroLayer.Motions.Add(new LinearMotion(moveStartPoint, moveEndPoint, motionType.Print, 0, moveSpeed,
                    Convert.ToInt32(block.CodeLineStartIndex).ToString())
                {
                    PrintLayer = microLayerIndex,
                    PrintExtrusionRadiusX = 0.2f,
                    PrintExtrusionRadiusY = 0.1f
                });
                currentMicroLayer.AddMoveIntervalStyle(start, cnt++, blockType.ToString());
            }
            else if (block is ArcMove)
            {
                var arcMove = (ArcMove)block;
                var moveStartPoint = GetPoint3D(arcMove.StartPoint);
                var moveEndPoint = GetPoint3D(arcMove.EndPoint);
                var moveCenterPoint = GetPoint3D(arcMove.CenterPoint);
                var moveSpeed = arcMove.GetSpeed();
                var microLayerIndex = currentMicroLayer.MicroLayerIndex - 1;
                var blockType = slotType == SlotType.Slot1 ? BlockType.PrintP : BlockType.PrintF;

                lastPoint = arcMove.EndPoint;

                var motion = arcMove.MoveType == ArcMoveType.Clockwise ? motionType.ArcCW : motionType.ArcCCW;
                // The radius and angles use only X and Y. The arc lies in a plane through the
                // centre with a Z-up normal, so the start point's Z is not used for the radius.
                var radius = Math.Sqrt(Math.Pow(moveStartPoint.X - moveCenterPoint.X, 2) + Math.Pow(moveStartPoint.Y - moveCenterPoint.Y, 2));

                var plane = new Plane(moveCenterPoint, new Vector3D(0, 0, 1));
                // Atan2 returns angles in (-π, π]. The shifts below make clockwise arcs end below
                // their start angle and counter-clockwise arcs end above it. For example, a
                // clockwise arc from 0.5 to 1.0 becomes 0.5 to 1.0−2π ≈ −5.28, a sweep of about
                // −5.78 rad.
                var startAngle = Math.Atan2(moveStartPoint.Y - moveCenterPoint.Y, moveStartPoint.X - moveCenterPoint.X);
                var endAngle = Math.Atan2(moveEndPoint.Y - moveCenterPoint.Y, moveEndPoint.X - moveCenterPoint.X);

                if (arcMove.MoveType == ArcMoveType.Clockwise && endAngle > startAngle)
                {
                    endAngle -= 2 * Math.PI;
                }
                else if (arcMove.MoveType == ArcMoveType.CounterClockwise && endAngle < startAngle)
                {
                    endAngle += 2 * Math.PI;
                }
                //Special case where the start point and the end point are the same: the arc is a full circle
                if (moveStartPoint.Equals(moveEndPoint))
                {
                    if (arcMove.MoveType == ArcMoveType.Clockwise)
                    {
                        endAngle = startAngle - 2 * Math.PI;
                    }
                    else
                    {
                        endAngle = startAngle + 2 * Math.PI;
                    }
                }
                var interval = new Interval(startAngle, endAngle);

                var motionElement = new CircularMotion(plane, radius, interval, motion, 0, moveSpeed, Convert.ToInt32(block.CodeLineStartIndex).ToString())
                {
                    PrintLayer = microLayerIndex,
                    PrintExtrusionRadiusX = 0.2f,
                    PrintExtrusionRadiusY = 0.1f
                };

                currentMicroLayer.Motions.Add(motionElement);
                currentMicroLayer.AddMoveIntervalStyle(start, cnt++, blockType.ToString());
            }
        }

        /// <summary>
        /// Places a non-selectable "ExtrudeP" reference on the Extruder layer at the point
        /// converted to millimetres. It is coloured by layer and stored in the micro layer's
        /// non-motion list rather than its motions.
        /// </summary>
        private static void AddExtrudePBlock(IntPoint extrudePLayer, int textCodeLineNumber, MicroLayerVisualData curLayer, ref int cnt)
        {
            var blockReference = new BlockReference(GetPoint3D(extrudePLayer), "ExtrudeP", 0)
            {
                LayerName = BlockType.Extruder.ToString(),
                ColorMethod = colorMethodType.byLayer,     // Definido como vai ser usado - byLayer ou byEntity
                Selectable = false
            };
            curLayer.CodeBlockNonMotionList.BlockReferenceList.Add(blockReference);
        }


        /// <summary>
        /// Same as the Slot1 marker, but it uses the "ExtrudePF" block and the ExtruderPF layer for
        /// Slot2.
        /// </summary>
        private static void AddExtrudePFBlock(IntPoint extrudePFLayer, int textCodeLineNumber, MicroLayerVisualData curLayer, ref int cnt)
        {
            var blockReference = new BlockReference(GetPoint3D(extrudePFLayer), "ExtrudePF", 0)
            {
                LayerName = BlockType.ExtruderPF.ToString(),
                ColorMethod = colorMethodType.byLayer,   // Definido como vai ser usado - byLayer ou byEntity
                Selectable = false
            };
            curLayer.CodeBlockNonMotionList.BlockReferenceList.Add(blockReference);
        }

        /// <summary>
        /// Adds a "Retract" marker on the Retract layer at the given point, stored with the other
        /// non-motion markers of the micro layer.
        /// </summary>
        private static void AddRetractBlock(IntPoint retractLayer, int textCodeLineNumber, MicroLayerVisualData curLayer, ref int cnt)
        {
            var blockReference = new BlockReference(GetPoint3D(retractLayer), "Retract", 0)
            {
                LayerName = BlockType.Retract.ToString(),
                ColorMethod = colorMethodType.byLayer,    // Definido como vai ser usado - byLayer ou byEntity
                Selectable = false
            };
            curLayer.CodeBlockNonMotionList.BlockReferenceList.Add(blockReference);
        }

        /// <summary>
        /// Adds a "Cut" marker on the Cut layer at the given point, stored with the other
        /// non-motion markers of the micro layer.
        /// </summary>
        private static void AddCutBlock(IntPoint cutLayer, int textCodeLineNumber, MicroLayerVisualData curLayer, ref int cnt)
        {
            var blockReference = new BlockReference(GetPoint3D(cutLayer), "Cut", 0)
            {
                LayerName = BlockType.Cut.ToString(),
                ColorMethod = colorMethodType.byLayer, // Definido como vai ser usado - byLayer ou byEntity
                Selectable = false
            };
            curLayer.CodeBlockNonMotionList.BlockReferenceList.Add(blockReference);
        }
    }
}
