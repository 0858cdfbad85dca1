/*
 * Turns an ordered list of post-processor blocks into one printer-code text, and records which
 * output line each block produced. The constructor maps each block type to a private wrapper that
 * casts the block and calls the matching virtual GetBlockCode overload. The base overloads return
 * empty text, so the actual text comes from subclass overrides. GetCode stores the printer state,
 * renders every block through that map and appends the text. A block with one line keeps its own
 * index, while multi-line text is split so each line gets its own block and index. It then returns
 * the code, the indexed blocks and the state's slots.
 */
using Cyrinia.Aura.Engine.PostProcessor.Blocks;
using Cyrinia.Aura.Models.Entities.PrintData;
using Cyrinia.Aura.Models.Enums;
using System.Text;
using System.Text.RegularExpressions;

namespace Cyrinia.Aura.Engine.PostProcessor.PostProcessors;

public abstract class PostProcessor
{
    /// <summary>
    /// Keyed by the exact runtime type, because GetCode looks up block.GetType(). A block whose
    /// concrete type has no entry, even a subclass of a listed type, makes the indexer throw
    /// KeyNotFoundException.
    /// </summary>
    private readonly Dictionary<Type, Func<PPBlock, string>> _blockCodeGetters;
    /// <summary>
    /// Virtual so a subclass can supply its own type-to-renderer map in place of the one built in
    /// the constructor.
    /// </summary>
    protected virtual Dictionary<Type, Func<PPBlock, string>> _blockTypeDictionary => _blockCodeGetters;
    private PrinterState _currentPrinterState;
    /// <summary>
    /// Set at the start of every GetCode call so overloads can read the current state while
    /// rendering. Two overlapping GetCode calls on one instance would share this value.
    /// </summary>
    protected virtual PrinterState _printerState
    {
        get => _currentPrinterState; set => _currentPrinterState = value;
    }

    public PostProcessor()
    {
        // The delegates are bound to this instance, so a call through them reaches the subclass's
        // overrides of GetBlockCode.
        _blockCodeGetters = new Dictionary<Type, Func<PPBlock, string>>
        {
            { typeof(Acceleration), GetBlockCodeAcceleration },
            { typeof(BedHeatupFast), GetBlockCodeBedHeatupFast },
            { typeof(BedHeatupSlow), GetBlockCodeBedHeatupSlow },
            { typeof(ChamberHeatupFast), GetBlockCodeChamberHeatupFast },
            { typeof(ChamberHeatupSlow), GetBlockCodeChamberHeatupSlow },
            { typeof(ChangeExtruder), GetBlockCodeChangeExtruder },
            { typeof(Comment), GetBlockCodeComment },
            { typeof(CustomText), GetBlockCodeCustomText },
            { typeof(Cut), GetBlockCodeCut },
            { typeof(Delay), GetBlockCodeDelay },
            { typeof(CurrentEntityType), GetBlockCodeEntityType },
            { typeof(Extrude), GetBlockCodeExtrude },
            { typeof(ExtruderHeatupFast), GetBlockCodeExtruderHeatupFast },
            { typeof(ExtruderHeatupSlow), GetBlockCodeExtruderHeatupSlow },
            { typeof(FanOn), GetBlockCodeFanOn },
            { typeof(Home), GetBlockCodeHome },
            { typeof(CurrentLayer), GetBlockCodeLayerIndex },
            { typeof(CurrentMacroLayer), GetBlockCodeMacroLayerIndex },
            { typeof(LayersCount), GetBlockCodeLayersCount },
            { typeof(Jerk), GetBlockCodeMaximumJerk },
            { typeof(Move), GetBlockCodeMove },
            { typeof(ArcMove), GetBlockCodeArcMove },
            { typeof(Parking), GetBlockCodeParking },
            { typeof(Unparking), GetBlockCodeUnparking },
            { typeof(EndReinforcedPolygon), GetBlockCodeEndReinforcedPolygon },
            { typeof(StartReinforcedPolygon), GetBlockCodeStartReinforcedPolygon },
            { typeof(ResetExtrusion), GetBlockCodeResetExtrusion },
            { typeof(Retract), GetBlockCodeRetract },
            { typeof(SetExtruderMode), GetBlockCodeSetExtruderMode },
            { typeof(SetAbsolutePositioning), GetBlockCodeSetAbsolutePositioning },
            { typeof(SetUnitsToMM), GetBlockCodeSetUnitsToMM },
            { typeof(SynchronizeMotions), GetBlockCodeSynchronizeMotions },
            { typeof(Travel), GetBlockCodeTravel },
        };
    }

    /// <summary>
    /// Gives the names of the non-public members as strings taken by nameof, so the strings follow
    /// the members if they are renamed.
    /// </summary>
    public static class PrivateNames
    {
        public static string _blockTypeDictionary => nameof(_blockTypeDictionary);
        public static string _printerState => nameof(_printerState);
        public static string SetStartEndIndex => nameof(SetStartEndIndex);
    }

    /// <summary>
    /// Precondition: printerState is not null, because it is used after the loop. Returns the
    /// concatenated code, the blocks with their line indexes in output order, and the slots of the
    /// printer state.
    /// </summary>
    public (string, List<PPBlock>, List<SlotData>) GetCode(List<PPBlock> blocks, PrinterState printerState, double totalTime)
    {
        string[] splitedCode;
        string currentCode = "";
        CurrentLayer? tempStartLayer = null,
            tempEndLayer = null;
        double tempTotalTimeLeft = default;
        Cut? tempCut = null;
        var firstCut = default(bool);
        var hasCut = default(bool);
        var pPBlocks = new List<PPBlock>();
        var stringBuilder = new StringBuilder();
        var codeLinesIndex = 0;
        // Stored before the loop so that every GetBlockCode override sees this call's state.
        _printerState = printerState;
        foreach (var block in blocks)
        {
            var blockCode = _blockTypeDictionary[block.GetType()](block);
            // Blocks that render to empty text are dropped entirely. They appear neither in the
            // code nor in the returned list, and use no line index.
            if (blockCode == "") continue;
            // Forcing a trailing newline makes the newline count equal the line count. For
            // example, "G28" becomes "G28\n" with one match and takes the single-line path, while
            // "M104\nM109" becomes "M104\nM109\n" with two matches and is split.
            if (blockCode[blockCode.Length - 1] != '\n')
                blockCode += "\n";
            if (Regex.Matches(blockCode, "\n").Count > 1)
            {
                // These flags are recomputed for each multi-line block. Resetting firstCut means
                // only the first non-empty line of each Cut is recorded as a Cut.
                var isCurrentLayer = block is CurrentLayer;
                hasCut = block is Cut;
                firstCut = false;
                // For a CurrentLayer this also fills the time left into the text before splitting.
                splitedCode = GetSplitedBlockCodeInBlocksAndCalculateTimeLeftInLayer(blockCode, block, totalTime);
                for (var j = 0; j < splitedCode.Length; j++)
                {
                    currentCode = splitedCode[j];
                    if (string.IsNullOrEmpty(currentCode)) continue;
                    stringBuilder.Append(currentCode + "\n");
                    // Only the first line of a layer's text is represented by a new CurrentLayer
                    // with the same layer number, carrying the time left. The incoming block
                    // itself is not added, and later lines become CustomizedCodeBlock entries. For
                    // example, totalTime 120.5 and accumulated 20.1234 give 100.3766, which rounds
                    // to 100.377.
                    if (isCurrentLayer)
                    {
                        tempStartLayer = block as CurrentLayer;
                        tempEndLayer = new CurrentLayer(tempStartLayer.LayerNumber, null);
                        tempTotalTimeLeft = Math.Round(totalTime - tempStartLayer.AccumulatedTimeBeforeLayerStart, 3);
                        tempEndLayer.TotalTimeLeft = tempTotalTimeLeft.ToString();
                        // Start and end index are the same, since this entry stands for exactly
                        // one output line.
                        tempEndLayer.SetCodeLinesIndexes(codeLinesIndex, codeLinesIndex);
                        pPBlocks.Add(tempEndLayer);
                        isCurrentLayer = false;
                    }
                    else if (hasCut && !firstCut)
                    {
                        tempCut = new Cut((block as Cut).Code);
                        tempCut.SetCodeLinesIndexes(codeLinesIndex, codeLinesIndex);
                        pPBlocks.Add(tempCut);
                        firstCut = true;
                    }
                    else
                        pPBlocks.Add(new CustomizedCodeBlock(currentCode, codeLinesIndex, -1));
                    // Each emitted line advances the index by one, so indexes match line positions
                    // in the returned text, counted from zero.
                    codeLinesIndex++;
                }
                continue;
            }
            // Single-line path: the incoming block object itself gets its index set and is added
            // to the result.
            stringBuilder.Append(blockCode);
            block.SetCodeLinesIndexes(codeLinesIndex, codeLinesIndex);
            pPBlocks.Add(block);
            codeLinesIndex++;
        }
        // Runs once, after every block has been rendered and before the slots are returned.
        _printerState.ResetAmountConsumptionAndAddToTotal();
        return (
            stringBuilder.ToString(),
            pPBlocks,
            _printerState.Slots
            );
    }

    /// <summary>
    /// For a CurrentLayer, the block text is used as a composite format string with {0} filled by
    /// the time left. Any other brace in that text must be doubled, or string.Format throws
    /// FormatException. RemoveEmptyEntries drops blank lines, so "A\n\nB\n" yields two lines.
    /// </summary>
    private string[] GetSplitedBlockCodeInBlocksAndCalculateTimeLeftInLayer(string blockCode, PPBlock block, double totalTime)
    {
        var blockAsCurrentLayer = block as CurrentLayer;
        if (blockAsCurrentLayer is not null)
        {
            var timeLeft = Math.Round(totalTime - blockAsCurrentLayer.AccumulatedTimeBeforeLayerStart, 3);
            blockCode = string.Format(blockCode, timeLeft.ToString());
        }
        return blockCode.Split("\n", StringSplitOptions.RemoveEmptyEntries);

    }

    protected virtual int SetStartEndIndex(int currentIndex, string blockCode, PPBlock block)
    {
        var codeLinesCount = Regex.Matches(blockCode, "\n").Count;
        var endIndex = currentIndex + codeLinesCount;
        block.SetCodeLinesIndexes(currentIndex + 1, endIndex);
        return endIndex;
    }

    #region GetBlockCode Method

    /// <summary>
    /// Every base overload returns empty text, so a block type not overridden by a subclass
    /// produces no output and is left out of the GetCode result. Overload selection is fixed at
    /// compile time by the cast in each wrapper.
    /// </summary>
    protected virtual string GetBlockCode(Acceleration block) => "";
    protected virtual string GetBlockCode(BedHeatupFast block) => "";
    protected virtual string GetBlockCode(BedHeatupSlow block) => "";
    protected virtual string GetBlockCode(ChamberHeatupFast block) => "";
    protected virtual string GetBlockCode(ChamberHeatupSlow block) => "";
    protected virtual string GetBlockCode(ChangeExtruder block) => "";
    protected virtual string GetBlockCode(Comment block) => "";
    protected virtual string GetBlockCode(CustomText block) => "";
    protected virtual string GetBlockCode(Cut block) => "";
    protected virtual string GetBlockCode(Delay block) => "";
    protected virtual string GetBlockCode(CurrentEntityType block) => "";
    protected virtual string GetBlockCode(Extrude block) => "";
    protected virtual string GetBlockCode(ExtruderHeatupFast block) => "";
    protected virtual string GetBlockCode(ExtruderHeatupSlow block) => "";
    protected virtual string GetBlockCode(FanOn block) => "";
    protected virtual string GetBlockCode(Home block) => "";
    protected virtual string GetBlockCode(CurrentLayer block) => "";
    protected virtual string GetBlockCode(CurrentMacroLayer block) => "";
    protected virtual string GetBlockCode(LayersCount block) => "";
    protected virtual string GetBlockCode(Jerk block) => "";
    protected virtual string GetBlockCode(Move block) => "";
    protected virtual string GetBlockCode(ArcMove block) => "";
    protected virtual string GetBlockCode(Parking block) => "";
    protected virtual string GetBlockCode(Unparking block) => "";
    protected virtual string GetBlockCode(EndReinforcedPolygon block) => "";
    protected virtual string GetBlockCode(StartReinforcedPolygon block) => "";
    protected virtual string GetBlockCode(ResetExtrusion block) => "";
    protected virtual string GetBlockCode(Retract block) => "";
    protected virtual string GetBlockCode(SetExtruderMode block) => "";
    protected virtual string GetBlockCode(SetAbsolutePositioning block) => "";
    protected virtual string GetBlockCode(SetUnitsToMM block) => "";
    protected virtual string GetBlockCode(SynchronizeMotions block) => "";
    protected virtual string GetBlockCode(Travel block) => "";

    /// <summary>
    /// Throws unless a subclass overrides it.
    /// </summary>
    protected virtual string ExtruderCoordinate(SlotData slot, FeederType feederType) => throw new Exception("ExtruderCoordinate was not implemented.");



    /// <summary>
    /// Each wrapper adapts the Func&lt;PPBlock, string&gt; signature the dictionary needs to one
    /// typed overload. Because the dictionary is keyed by exact type, the "as" cast here matches
    /// the block's type.
    /// </summary>
    private string GetBlockCodeAcceleration(PPBlock block) => GetBlockCode(block as Acceleration);

    private string GetBlockCodeBedHeatupFast(PPBlock block) => GetBlockCode(block as BedHeatupFast);

    private string GetBlockCodeBedHeatupSlow(PPBlock block) => GetBlockCode(block as BedHeatupSlow);

    private string GetBlockCodeChamberHeatupFast(PPBlock block) => GetBlockCode(block as ChamberHeatupFast);

    private string GetBlockCodeChamberHeatupSlow(PPBlock block) => GetBlockCode(block as ChamberHeatupSlow);

    private string GetBlockCodeChangeExtruder(PPBlock block) => GetBlockCode(block as ChangeExtruder);

    private string GetBlockCodeComment(PPBlock block) => GetBlockCode(block as Comment);

    private string GetBlockCodeCustomText(PPBlock block) => GetBlockCode(block as CustomText);

    private string GetBlockCodeCut(PPBlock block) => GetBlockCode(block as Cut);

    private string GetBlockCodeDelay(PPBlock block) => GetBlockCode(block as Delay);

    private string GetBlockCodeEntityType(PPBlock block) => GetBlockCode(block as CurrentEntityType);

    private string GetBlockCodeExtrude(PPBlock block) => GetBlockCode(block as Extrude);

    private string GetBlockCodeExtruderHeatupFast(PPBlock block) => GetBlockCode(block as ExtruderHeatupFast);

    private string GetBlockCodeExtruderHeatupSlow(PPBlock block) => GetBlockCode(block as ExtruderHeatupSlow);

    private string GetBlockCodeFanOn(PPBlock block) => GetBlockCode(block as FanOn);

    private string GetBlockCodeHome(PPBlock block) => GetBlockCode(block as Home);

    private string GetBlockCodeLayerIndex(PPBlock block) => GetBlockCode(block as CurrentLayer);

    private string GetBlockCodeMacroLayerIndex(PPBlock block) => GetBlockCode(block as CurrentMacroLayer);

    private string GetBlockCodeLayersCount(PPBlock block) => GetBlockCode(block as LayersCount);

    private string GetBlockCodeMaximumJerk(PPBlock block) => GetBlockCode(block as Jerk);

    private string GetBlockCodeMove(PPBlock block) => GetBlockCode(block as Move);

    private string GetBlockCodeArcMove(PPBlock block) => GetBlockCode(block as ArcMove);

    private string GetBlockCodeParking(PPBlock block) => GetBlockCode(block as Parking);

    private string GetBlockCodeUnparking(PPBlock block) => GetBlockCode(block as Unparking);

    private string GetBlockCodeEndReinforcedPolygon(PPBlock block) => GetBlockCode(block as EndReinforcedPolygon);

    private string GetBlockCodeStartReinforcedPolygon(PPBlock block) => GetBlockCode(block as StartReinforcedPolygon);

    private string GetBlockCodeResetExtrusion(PPBlock block) => GetBlockCode(block as ResetExtrusion);

    private string GetBlockCodeRetract(PPBlock block) => GetBlockCode(block as Retract);

    private string GetBlockCodeSetExtruderMode(PPBlock block) => GetBlockCode(block as SetExtruderMode);

    private string GetBlockCodeSetAbsolutePositioning(PPBlock block) => GetBlockCode(block as SetAbsolutePositioning);

    private string GetBlockCodeSetUnitsToMM(PPBlock block) => GetBlockCode(block as SetUnitsToMM);

    private string GetBlockCodeSynchronizeMotions(PPBlock block) => GetBlockCode(block as SynchronizeMotions);

    /// <summary>
    /// Adding a block type needs three things: a wrapper like these, an entry in the constructor's
    /// dictionary and a GetBlockCode overload, or GetCode throws on the lookup.
    /// </summary>
    private string GetBlockCodeTravel(PPBlock block) => GetBlockCode(block as Travel);
    #endregion
}
