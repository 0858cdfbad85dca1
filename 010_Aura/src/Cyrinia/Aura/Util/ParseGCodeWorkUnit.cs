/*
 * Reads a G-code file line by line on a background worker. It collects the raw text into
 * GCodeString and turns recognised lines into post-processor blocks in CodeBlocks: layer markers,
 * extruder switches, retracts, cut starts, and moves or travels with absolute end points and
 * speeds in mm/s. The constructor counts the file's lines first, so DoWork can report progress and
 * check for cancellation on every line. A PRINTINFO comment supplies PrintJobInfo from its JSON
 * and ends the scan; after a SESSION comment, the remaining lines are neither collected nor
 * parsed. Position and feed rate carry from line to line, and motion and comment blocks are only
 * emitted once the first layer comment has been seen.
 */
using Aura.GuiModels.CodeViewer;
using Cyrinia.Aura.Engine.PostProcessor.Blocks;
using Cyrinia.Aura.Engine.PostProcessor;
using Cyrinia.Aura.Models.Enums;
using devDept;
using MSClipperLib;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Cyrinia.Aura.Util
{
    internal class ParseGCodeWorkUnit : WorkUnit
    {
        private readonly string _filePath;
        /// <summary>
        /// Counted once in the constructor and used by DoWork as the progress total, so the file is
        /// read twice: once here and once while parsing.
        /// </summary>
        private readonly int _totalLines;

        /// <summary>
        /// Filled in file order by DoWork, and not cleared between runs. Blocks built from one line
        /// get start and end indexes equal to that line's 1-based number.
        /// </summary>
        public List<PPBlock> CodeBlocks;
        /// <summary>
        /// Assigned only after DoWork leaves its loop; a cancelled run returns before this is set.
        /// </summary>
        public string GCodeString;
        /// <summary>
        /// Stays null unless a PRINTINFO line with a colon and valid JSON is reached.
        /// </summary>
        public PrintJobInfo? PrintJobInfo { get; private set; }
        public ParseGCodeWorkUnit(string filePath)
        {
            _filePath = filePath;
            _totalLines = File.ReadLines(_filePath).Count();
            CodeBlocks = new List<PPBlock>();
        }

        public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            const string progressContextLabel = "Loading G-Code File";

            StringBuilder? gCodeStringBuilder = new StringBuilder();
            int lineNum = 0;

            IntPoint currentPoint = new IntPoint(0, 0, 0);
            double currentSpeedMmPerS = 0;

            // Stays true until the first layer comment. Before that, motion lines only set the
            // feed and move currentPoint, so the first block after it starts from the position the
            // header left.
            bool startDetected = true;
            bool isSessionDetected = false;
            using (StreamReader sr = new StreamReader(_filePath))
            {
                // lineNum is post-incremented inside the progress call, so after it lineNum is the
                // 1-based number of the line about to be read. For example, the first line is
                // recorded as 1.
                while (true)
                {
                    // Report Progress
                    if (!UpdateProgressAndCheckCancelled(
                        lineNum++,
                        _totalLines,
                        progressContextLabel,
                        worker,
                        doWorkEventArgs))
                        return;

                    // Read lines
                    string? line = sr.ReadLine();
                    if (line == null)
                        break;

                    // Every branch below ends the whole scan, so the PRINTINFO line and all later
                    // lines are neither appended to GCodeString nor parsed. For "; PRINTINFO:
                    // {...}", the JSON text is everything after the first colon.
                    if (Regex.IsMatch(line, @"^\s*;\s*PRINTINFO\b"))
                    {
                        // 1. Find first colon ':' and take legitimate index of PrintJobInfo
                        int firstColonIndex = line.IndexOf(':');

                        // With no colon there is no payload, so PrintJobInfo keeps its current
                        // value.
                        if (firstColonIndex < 0)
                        {
                            // No separator found
                            break;
                        }

                        // 2. Separate string from PrintJobInfo
                        string json = line.Substring(firstColonIndex + 1).Trim();

                        // 3. Deserialize
                        try
                        {
                            PrintJobInfo = JsonConvert.DeserializeObject<PrintJobInfo>(json);
                            break; // Found, no needed following processing
                        }
                        catch (JsonException)
                        {
                            // Invalid JSON: treat as parse error
                            PrintJobInfo = null;
                            break;
                        }
                    }

                    // Later lines are skipped here but still read, because the PRINTINFO check
                    // above runs first and can still end the scan.
                    if (isSessionDetected)
                        continue;


                    // Get Gcode string
                    gCodeStringBuilder.AppendLine(line);

                    // _session_
                    if (Regex.IsMatch(line, @"^\s*;\s*SESSION\b"))
                    {
                        // The SESSION line has already been appended, so it is the last line kept
                        // in GCodeString.
                        isSessionDetected = true;
                    }
                    // _layer_
                    else if (GCodeUtil.TryParseLayerComment(line,
                        out bool isMacroLayer,
                        out int layerNum,
                        out double? layerHeight))
                    {
                        // Here a layer marker spans only its own line, and the first one also ends
                        // the start section.
                        if (isMacroLayer)
                            CodeBlocks.Add(new CurrentMacroLayer(layerNum)
                                .SetCodeLinesIndexes(lineNum, lineNum));
                        else
                            CodeBlocks.Add(new CurrentLayer(layerNum, layerHeight)
                                .SetCodeLinesIndexes(lineNum, lineNum));

                        startDetected = false;
                    }
                    // switch extruder type
                    else if(Regex.IsMatch(line, @"; switch extruder type to:"))
                    {
                        // The regex guarantees a colon, so index 1 is the text after the first
                        // colon, up to any second colon.
                        string? extruderType = line.Split(':')[1].Trim();

                        if (extruderType == null)
#pragma warning disable CA2201 // Do not raise reserved exception types
                            throw new Exception("Invalid value in line: " + line);
#pragma warning restore CA2201

                        // Compared with the enum's name; any other text is taken as Volumetric.
                        // Both cases record a switch from slot 1 to slot 0 without forcing it.
                        if (extruderType == FeederType.Pneumatic.ToString())
                        {
                            CodeBlocks.Add(new ChangeExtruder(
                                newSlotIndex: 0,
                                currentFeederType: FeederType.Pneumatic,
                                oldSlotIndex: 1,
                                forceSwitch: false)
                                .SetCodeLinesIndexes(lineNum, lineNum));
                        }
                        else
                        {
                            CodeBlocks.Add(new ChangeExtruder(
                                newSlotIndex: 0,
                                currentFeederType: FeederType.Volumetric,
                                oldSlotIndex: 1,
                                forceSwitch: false)
                                .SetCodeLinesIndexes(lineNum, lineNum));
                        }
                    }
                    else
                    {
                        // Parse motion + assume absolute in aura GCode export
                        bool isLinearMotion = GCodeUtil.TryGetLinearMotionCode(line,
                            out int motionCode);

                        // Parse feed in F (expected mm/min) → mm/s
                        if (isLinearMotion && GCodeUtil.TryGetParameterValue(line, "F",
                            out double feedMmPerMin))
                        {
                            if (feedMmPerMin <= 0)
                                throw new FormatException($"Feed rate must be positive at line {lineNum}: {line}");
                            // Converted once and kept for later lines; for example, F1200 gives 20
                            // mm/s. An F value is read only on linear-motion lines.
                            currentSpeedMmPerS = (feedMmPerMin / 60.0);
                        }

                        if (startDetected)
                        {
                            if (isLinearMotion)
                                currentPoint = GCodeUtil.GetPointFromCommandString(line, currentPoint);
                            continue;
                        }
                        else // check needed before retract/cut/extrude commands
                        {
                            // These comment checks come before the motion check. A motion line
                            // that also contains "; Retract" or "; Start to cut" therefore yields
                            // only that block and leaves currentPoint unchanged.
                            if (Regex.IsMatch(line, @"; Retract")) // _retract_
                            {
                                Retract retract = new Retract(0,
                                    0.0, 0);
                                CodeBlocks.Add(retract);
                            }
                            else if (Regex.IsMatch(line, @"; Start to cut")) // _start_cut_
                            {
                                Cut cut = new Cut(line);
                                cut.SetCodeLinesIndexes(lineNum, lineNum);
                                CodeBlocks.Add(cut);
                            }
                            else if (isLinearMotion)
                            {
                                // Validate speed
                                if (currentSpeedMmPerS <= 0)
                                    throw new FormatException($"No feed rate has been defined before motion at line {lineNum}: {line}");

                                // Compute end point (absolute coordinates)
                                var endPoint = GCodeUtil.GetPointFromCommandString(line, currentPoint);

                                // Travel vs printing
                                // Start to cut always happens after a Retract block, so don't worry for ignoring a possible extrusion
                                if (motionCode == 1 && GCodeUtil.HasExtrusionParameter(line))
                                {
                                    // Only G1 lines with an extrusion parameter become Move
                                    // blocks; G0 lines and G1 lines without extrusion become
                                    // Travel blocks below.
                                    Move move = new Move(currentPoint, endPoint, currentSpeedMmPerS, 0, 0);
                                    move.SetCodeLinesIndexes(lineNum, lineNum);
                                    CodeBlocks.Add(move);
                                    currentPoint = endPoint;
                                }
                                else
                                {
                                    Travel travel = new Travel(currentPoint, endPoint, currentSpeedMmPerS);
                                    travel.SetCodeLinesIndexes(lineNum, lineNum);
                                    CodeBlocks.Add(travel);
                                    // Both branches advance currentPoint, so each motion block
                                    // starts where the previous one ended.
                                    currentPoint = endPoint;
                                }
                            }
                        }
                    }
                }

                // Finish GCode String
                GCodeString = gCodeStringBuilder.ToString();

                // Sets progress to the full total, including when a PRINTINFO line ended the loop
                // early.
                UpdateProgress(_totalLines, _totalLines, progressContextLabel, worker);
            }
        }



        private void UpdateMacroLayerInfo(int currentLineNum, int macroLayerNum)
        {
            // End the previous block
            CurrentMacroLayer? layer = CodeBlocks.OfType<CurrentMacroLayer>().FirstOrDefault(block => block.MacroLayerNumber == macroLayerNum - 1);
            layer?.SetCodeLinesIndexes(layer.CodeLineStartIndex, currentLineNum - 1);

            // Insert the new start index block
            CurrentMacroLayer? macroLayerBlock = new CurrentMacroLayer(macroLayerNum);
            macroLayerBlock.SetCodeLinesIndexes(currentLineNum, macroLayerBlock.CodeLineEndIndex);
            CodeBlocks.Add(macroLayerBlock);

            CurrentLayer? microLayerBlock = CodeBlocks.OfType<CurrentLayer>().LastOrDefault();
            microLayerBlock?.SetCodeLinesIndexes(microLayerBlock.CodeLineStartIndex, currentLineNum);
        }


        /// <summary>
        /// Same pattern for micro layers, but the previous layer is closed only while its end index
        /// is still -1, so a range that is already closed is kept. The new layer is created with no
        /// height.
        /// </summary>
        private void UpdateMicroLayerInfo(int currentLineNum, int microLayerNum)
        {
            // End the previous block
            CurrentLayer? layer = CodeBlocks.OfType<CurrentLayer>().FirstOrDefault(block => block.LayerNumber == microLayerNum - 1);
            if (layer?.CodeLineEndIndex == -1)
                layer?.SetCodeLinesIndexes(layer.CodeLineStartIndex, currentLineNum - 1);

            // Insert the new blocks with the start indexes
            CurrentLayer? microLayerBlock = new CurrentLayer(microLayerNum, null);
            microLayerBlock.SetCodeLinesIndexes(currentLineNum, microLayerBlock.CodeLineEndIndex);
            CodeBlocks.Add(microLayerBlock);
        }
    }
}
