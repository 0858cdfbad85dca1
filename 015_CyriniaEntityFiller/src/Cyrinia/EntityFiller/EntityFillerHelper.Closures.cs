using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.EntityFiller.Mask;
using Cyrinia.EntityFiller.MicroLayer;
using MSClipperLib;

namespace Cyrinia.EntityFiller
{
    // Closure members the decompiler lost, written from their use in EntityFillerHelper.
    public static partial class EntityFillerHelper
    {
        private sealed partial class MicroLayerCapture
        {
            /// <summary>The micro layers of the same model as the captured one.</summary>
            internal bool Filter(MicroLayerBase microLayer)
            {
                return ReferenceEquals(microLayer, MicroLayer);
            }
        }

        private sealed partial class MaskHolder
        {
            /// <summary>The part of a support blocker that lies off the model.</summary>
            internal List<List<List<IntPoint>>> SelectBlockArea(BlockSupportMask mask)
            {
                return SelectOffModel(mask.AllArea);
            }

            /// <summary>The part of a support enforcer that lies off the model.</summary>
            internal List<List<List<IntPoint>>> SelectEnforceArea(EnforceSupportMask mask)
            {
                return SelectOffModel(mask.AllArea);
            }

            private List<List<List<IntPoint>>> SelectOffModel(List<List<List<IntPoint>>> maskArea)
            {
                if (!maskArea.TrueAny())
                    return new List<List<List<IntPoint>>>();

                if (!Area.TrueAny())
                    return PolygonHelper.Clone(maskArea);

                return PolygonHelper.Difference(maskArea, Area, 10);
            }
        }

        private sealed partial class SegmentCollector
        {
            internal void Collect(Segment segment)
            {
                Result.Add(new List<Segment> { segment });
            }
        }
    }
}
