/*
 * Defines an extrusion path whose direction is fixed: it reports that it can never be reversed,
 * both by clearing the reversal flag in its constructor and by overriding CanReverse. Clone builds
 * another instance of the same type, so copies keep that fixed direction.
 */
using System.Collections.Generic;

namespace Cyrinia.LayersStruct
{
    public class ExtrusionPathOriented : ExtrusionPath
    {
        public ExtrusionPathOriented(ExtrusionRole role, double mm3PerMm, float width, float height, int layerIndex, int macroLayerIndex, long absoluteHeight)
            : base(role, mm3PerMm, width, height, layerIndex, macroLayerIndex, absoluteHeight)
        {
            _canReverse = false; // Set flag to disable reversal
        }

        /// <summary>
        /// Returns false whatever value the _canReverse flag holds.
        /// </summary>
        public override bool CanReverse => false;
        public override ExtrusionEntity Clone()
        {
            // The polyline is copied into a new list, so editing the clone's points leaves this
            // path's points as they are; the remaining per-path values are copied field by field.
            return new ExtrusionPathOriented(_role, Mm3PerMm, Width, Height, LayerIndex, MacroLayerIndex, AbsoluteHeight)
            {
                Polyline = new List<MSClipperLib.IntPoint>(Polyline),
                OverhangDegree = this.OverhangDegree,
                CurveDegree = this.CurveDegree,
                SmoothSpeed = this.SmoothSpeed,
                _noExtrusion = this._noExtrusion,
                _customizeFlag = this._customizeFlag,
                _coolingNode = this._coolingNode,
                LayerIndex = this.LayerIndex,
                MacroLayerIndex = this.MacroLayerIndex,
                AbsoluteHeight = this.AbsoluteHeight
            };
        }
    }
}
