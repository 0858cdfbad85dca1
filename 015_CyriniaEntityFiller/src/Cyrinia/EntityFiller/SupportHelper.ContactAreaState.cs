using MSClipperLib;

namespace Cyrinia.EntityFiller;

// Closure classes and fields the decompiler lost, declared from their use.
public static partial class SupportHelper
{
    private sealed class MicroLayerState
    {
        public List<(SupportLayerData, SupportMicroLayerAreas)> MicroLayers;
        public int StartIndex;
        public int EndIndex;
    }

    private sealed partial class ContactAreaBuilder
    {
        public int Index;
        public MicroLayerState Context;
    }
}
