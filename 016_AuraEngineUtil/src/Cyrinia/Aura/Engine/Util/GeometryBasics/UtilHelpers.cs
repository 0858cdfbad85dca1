/*
 * Holds six inset, infill and polygon-optimizer helpers, given once through the public constructor
 * and returned unchanged by read-only properties. Nothing here builds or checks them, so a null
 * argument comes back as null.
 */
using Cyrinia.Aura.Engine.Util.GeometryBasics.BoostVoronoiLib;
using Cyrinia.Aura.Engine.Util.GeometryBasics.BoostVoronoiLib.Outputs;
using Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper;
using Cyrinia.Aura.Engine.Util.PolygonOptimizer;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics
{
    /// <summary>
    /// Non-state helper methods
    /// </summary>
    public class UtilHelpers
    {
        /// <summary>
        /// The readonly fields fix the set after construction. The protected constructor leaves
        /// every field null.
        /// </summary>
        private readonly InsetPlasticHelper insetPlasticHelper;
        private readonly InfillHelperUtil      infillHelperUtil;
        private readonly InfillHelperPlastic      infillHelperPlastic;
        private readonly InfillHelperFiber fiberInfillHelper;
        private readonly InsetFiberHelper insetFiberHelper;
        private readonly PolygonOptimizer.PolygonOptimizer polygonOptimizer;

        /// <summary>
        /// Only this property and the fiber-infill and optimizer properties are virtual, so a
        /// subclass can override just these three.
        /// </summary>
        public virtual InsetPlasticHelper InsetPlasticHelper => insetPlasticHelper;

        public InfillHelperUtil InfillHelperUtil => infillHelperUtil;

        public InfillHelperPlastic InfillHelperPlastic => infillHelperPlastic;

        public virtual InfillHelperFiber FiberInfillHelper => fiberInfillHelper;

        public InsetFiberHelper InsetFiberHelper => insetFiberHelper;

        public virtual PolygonOptimizer.PolygonOptimizer PolygonOptimizer => polygonOptimizer;

        /// <summary>
        /// Needed for creating mocks for unit tests
        /// </summary>
        protected UtilHelpers() { }
        /// <summary>
        /// The parameter order differs from the field order: the fiber inset helper comes before
        /// the fiber infill helper, so positional calls must follow this order.
        /// </summary>
        public UtilHelpers(InsetPlasticHelper insetPlasticHelper, InfillHelperUtil infillHelperUtil, InfillHelperPlastic infillHelperPlastic, InsetFiberHelper insetFiberHelper, InfillHelperFiber fiberInfillHelper, PolygonOptimizer.PolygonOptimizer polygonOptimizer)
        {
            this.insetPlasticHelper = insetPlasticHelper;
            this.infillHelperUtil   = infillHelperUtil;
            this.infillHelperPlastic   = infillHelperPlastic;
            this.fiberInfillHelper = fiberInfillHelper;
            this.insetFiberHelper = insetFiberHelper;
            this.polygonOptimizer = polygonOptimizer;
        }
    }
}
