using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Slicer;
using MSClipperLib;

namespace Cyrinia.EntityFiller.MicroLayer
{
    public partial class MicroLayerMacro
    {
        private readonly object _fiberInfillLock = new object();
        private bool _fiberInfillGenerated;

        /// <summary>
        /// The macro layers whose content the micro layers of a group take, by macro layer index (this one).
        /// </summary>
        public IReadOnlyDictionary<int, MicroLayerMacro> SipS => new Dictionary<int, MicroLayerMacro> { [MacroLayerIndex] = this };

        /// <summary>
        /// Fibre infill of the macro layer (and of its internal masks with fibre), once; the area the fibre takes
        /// leaves the area for plastic infill.
        /// </summary>
        public void GenerateFiberInfill()
        {
            lock (_fiberInfillLock)
            {
                if (_fiberInfillGenerated)
                    return;
                _fiberInfillGenerated = true;

                UpdateInternalMasksAreaRes();
                var taken = new List<List<List<IntPoint>>>();

                if (LayerEntity.HasFlag(LayerEntity.Fiber) && FiberInfillProducer != null)
                    taken.AddRange(AddFiberInfills(GetAreaResWithoutMasks(), SessionSet, FiberInfillProducer));

                foreach (var mask in InternalMasks)
                {
                    if (mask.LayerEntity.HasFlag(LayerEntity.Fiber) && mask.FiberInfillProducer != null)
                        taken.AddRange(AddFiberInfills(mask.AreaRes, mask.SessionSet, mask.FiberInfillProducer));
                }

                if (taken.TrueAny())
                {
                    ChangeAreaRes(PolygonHelper.Difference(AreaRes, taken, SPLIT_ISLAND_MIN_DISTANCE, true, false));
                    UpdateInternalMasksAreaRes();
                }
            }
        }
    }
}
