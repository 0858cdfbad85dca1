using System.Collections.Generic;
using Cyrinia.SettingsDB.Settings;

namespace Cyrinia.Slicer
{
    public interface ITriangleModel: ITriangleEntity
    {
        List<LayupRule> LayupRules { get; set; }
        List<ITriangleMask> Masks { get; set; }
        bool EnableLayupData { get; set; }
        bool EnableMaskData { get; set; }
        /// <summary>The layup rule that covers the height <paramref name="z"/> (µm): the first in <paramref name="byPriority"/>, or null</summary>
        LayupRule GetLayerRuleInZ(double z, LayupRule[] byPriority);
    }
}
