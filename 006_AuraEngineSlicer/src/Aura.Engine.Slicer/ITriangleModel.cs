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
    }
}
