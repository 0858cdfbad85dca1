using System.Collections.Generic;
using Cyrinia.Settings.Entities;
using Cyrinia.Settings.Entities.Brim;
using Cyrinia.Settings.Entities.Infill;
using Cyrinia.Settings.Entities.Inset;
using Cyrinia.Settings.Entities.Overhang;
using Cyrinia.Settings.Entities.Skirt;
using Cyrinia.Settings.Entities.Support;
using Cyrinia.Settings.LayupData;
using Cyrinia.Settings.Memento;
using Cyrinia.Settings.Printer;

namespace Cyrinia.Settings.Session;

public interface ISession
{
    ISessionMemento SessionMemento { get; }
    IHolder Holder { get; }
    IGlobalSettings GlobalSettings { get; }
    IBrimSettings BrimSettings { get; }
    IInfillSettings InfillSettings { get; }
    IOverhangInfillSettings OverhangInfillSettings { get; }
    IOverhangInsetSettings OverhangInsetSettings { get; }
    IInfillPlasticSolidSettings InfillPlasticSolidSettings { get; }
    IInfillPlasticCellularSettings InfillPlasticCellularSettings { get; }
    IInfillFiberSettings InfillFiberSettingsGlobal { get; }
    IInfillFiberSettingsBase InfillFiberSolidSettings { get; }
    IInfillFiberSettingsBase InfillFiberCellularSettings { get; }
    IInsetSettings InsetSettings { get; }
    IInset0PlasticSettings Inset0PlasticSettings { get; }
    IInsetXPlasticSettings InsetXPlasticSettings { get; }
    IInsetFiberSettings InsetFiberSettings { get; }
    ISkirtSettings SkirtSettings { get; }
    ISupportCalculatedSettings SupportCalculatedSettings { get; }
    List<IExtruderP> ExtruderPs { get; }
    List<IExtruderPF> ExtruderPFs { get; }
    bool IsFiberPerimetersGenerated(ILayupRule lr);
    bool IsFiberInfillGenerated(ILayupRule lr);
    FiberInfillType GetFiberInfillType(ILayupRule lr);
    IRegionData GetRegionDataForHeight(List<IRegionData> regionDatas, int height);
}
