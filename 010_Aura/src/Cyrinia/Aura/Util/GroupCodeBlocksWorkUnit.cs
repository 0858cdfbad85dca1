/*
 * Builds layer visual data from a sequence of post-processor blocks on a background worker. DoWork
 * walks the blocks in list order and hands each one to GCodeUtil.SetCodeBlocks. Running state is
 * passed by ref, so the current macro and micro layer, slot type, preview temperature, last
 * position and iteration count carry over from one block to the next, which makes block order
 * matter.
 */
using Aura.GuiModels.CodeViewer;
using Cyrinia.Aura.Engine.PostProcessor.Blocks;
using Cyrinia.Aura.Engine.PostProcessor;
using Cyrinia.Aura.Models.Enums;
using devDept;
using MSClipperLib;
using System.Collections.Generic;
using System.ComponentModel;

namespace Cyrinia.Aura.Util
{
    internal class GroupCodeBlocksWorkUnit : WorkUnit
    {
        /// <summary>
        /// Holds the caller's list itself, not a copy.
        /// </summary>
        private readonly List<PPBlock> _codeBlocks;
        public List<MacroLayerVisualData> MacroLayerVisualData;

        public GroupCodeBlocksWorkUnit(List<PPBlock> blocks)
        {
            _codeBlocks = blocks;
            MacroLayerVisualData = new List<MacroLayerVisualData>();
        }

        public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            int totalBlocks = _codeBlocks.Count;
            SlotType slotType = SlotType.Plastic;
            int processedBlocksCount = 0;

            string progressContextLabel = "Preparing Rendering Data...";

            int previewTemperature = 0;
            IntPoint lastPositionReached = default;
            int iterationsBeforeStartingWindow = 0;

            MacroLayerVisualData? macroLayerVisualData = null;
            MicroLayerVisualData? microLayerVisualData = null;

            // Progress is counted from 1, so the last block reports totalBlocks of totalBlocks. On
            // cancellation the method returns at once and leaves MacroLayerVisualData partly
            // built. An empty block list leaves it empty.
            foreach (var block in _codeBlocks)
            {
                // Update progress and check cancellation
                if (!UpdateProgressAndCheckCancelled(
                    ++processedBlocksCount,
                    totalBlocks,
                    progressContextLabel,
                    worker,
                    doWorkEventArgs))
                    return;

                GCodeUtil.SetCodeBlocks(
                    block,
                    MacroLayerVisualData,
                    ref macroLayerVisualData,
                    ref microLayerVisualData,
                    ref slotType,
                    ref previewTemperature,
                    ref lastPositionReached,
                    ref iterationsBeforeStartingWindow);
            }
        }
    }
}
