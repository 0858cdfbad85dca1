/*
 * Declares the factory contract for creating settings mementos, live materials and extruders, and
 * the per-feature settings derived from a session memento. Mementos for materials, printers,
 * profiles, extruders, layup rules and global variables are created either empty or from an
 * existing memento. Live materials and extruders are then built from them, and the feature
 * settings take the session memento together with those extruders, a calculator and other
 * settings. Extruders and an extrusion calculator come before the settings that take them, and
 * inset and infill settings come before the creators that accept them.
 */
using Cyrinia.Settings.Entities;
using Cyrinia.Settings.Entities.Brim;
using Cyrinia.Settings.Entities.Infill;
using Cyrinia.Settings.Entities.Inset;
using Cyrinia.Settings.Entities.Overhang;
using Cyrinia.Settings.Entities.Skirt;
using Cyrinia.Settings.Entities.Support;
using Cyrinia.Settings.Material;
using Cyrinia.Settings.Memento;
using Cyrinia.Settings.Printer;

namespace Cyrinia.Settings;

public interface ISettingsFactory
{
    IMaterialP CreateMaterialP(IMaterialPMemento memento);

    T CreateItem<T>() where T : class, ISettingsMemento;
    T CreateItem<T>(T item) where T : class, ISettingsMemento;

    /// <summary>
    /// These non-generic overloads cover four memento types. When an argument's static type is
    /// exactly one of these and the generic form also applies, C# picks the non-generic method on
    /// the tie.
    /// </summary>
    IMaterialPMemento CreateItem(IMaterialPMemento item);
    IMaterialFMemento CreateItem(IMaterialFMemento item);
    IPrinterMemento CreateItem(IPrinterMemento item);
    IProfileMemento CreateItem(IProfileMemento item);

    /// <summary>
    /// Paired with the next overload: one takes no input, the other takes an existing
    /// plastic-material memento to start from.
    /// </summary>
    IMaterialPMemento CreateNewMaterialPMemento();

    IMaterialPMemento CreateNewMaterialPMemento(IMaterialPMemento memento);

    IMaterialF CreateMaterialF(IMaterialFMemento memento);

    IMaterialFMemento CreateNewMaterialFMemento();
    IMaterialFMemento CreateNewMaterialFMemento(IMaterialFMemento memento);
    /// <summary>
    /// Printer mementos follow the same pattern of no-argument and from-memento overloads.
    /// </summary>
    IPrinterMemento CreateNewPrinter();
    IPrinterMemento CreateNewPrinter(IPrinterMemento memento);
    IExtruderPMemento CreateNewExtruderP();
    IExtruderPFMemento CreateNewExtruderPF();

    /// <summary>
    /// Profile mementos follow the same paired pattern.
    /// </summary>
    IProfileMemento CreateNewProfile();
    IProfileMemento CreateNewProfile(IProfileMemento memento);
    ILayupRule CreateNewLayupRule();
    ILayupRule CreateNewLayupRule(ILayupRule layupRule);
    IGlobalVariableSettingsMemento CreateNewGlobalVariableSettingsMemento();
    IGlobalVariableSettingsMemento CreateNewGlobalVariableSettingsMemento(
        IGlobalVariableSettingsMemento globalVariableSettingsMemento);
    /// <summary>
    /// Every feature-settings creator below except CreateInsetSettings takes an ISessionMemento.
    /// </summary>
    ISessionMemento CreateSessionMemento();
    IHolder CreateHolder();
    /// <summary>
    /// A live material plus an extruder memento yield the live plastic extruder.
    /// </summary>
    IExtruderP CreatExtruderP(IMaterialP material, IExtruderPMemento extruder);
    IExtruderPF CreatExtruderPF(IMaterialP materialP, IMaterialF materialF, IExtruderPFMemento extruder);
    

    IGlobalSettings CreateGlobalSettings(ISessionMemento memento);
    /// <summary>
    /// Brim settings need the session, a plastic extruder and an extrusion calculator.
    /// </summary>
    IBrimSettings CraeteBrimSettings(ISessionMemento memento, IExtruderP extruderP, IExtrusionCalculator calculator);
    IInfillSettings CreateInfillSettings(ISessionMemento memento);
    IOverhangInfillSettings CreateOverhangInfillSettings(ISessionMemento memento,
        IInset0PlasticSettings inset0Plastic, IInsetXPlasticSettings insetXPlasticSettings);
    IOverhangInsetSettings CreateOverhangInsetSettings(ISessionMemento memento);
    /// <summary>
    /// Takes the IInfillSettings from CreateInfillSettings, so that creator must run first.
    /// </summary>
    IInfillPlasticSolidSettings CreateInfillPlasticSolidSettings(ISessionMemento memento, IExtruderP extruder,
        IExtrusionCalculator calculator, IInfillSettings infillSettings);
    IInfillPlasticCellularSettings CreateInfillPlasticCellularSettings(ISessionMemento memento, IExtruderP extruder,
        IExtrusionCalculator calculator, IInfillSettings infillSettings);
    /// <summary>
    /// Fiber infill takes a plastic-and-fiber extruder rather than a plastic one and no calculator.
    /// </summary>
    IInfillFiberSettings CreateInfillFiberSettings(ISessionMemento memento, IExtruderPF extruder);
    IInfillFiberSettingsBase CreateInfillFiberSolidSettings(ISessionMemento memento, IExtrusionCalculator calculator);
    IInfillFiberSettingsBase CreateInfillFiberCellularSettings(ISessionMemento memento, IExtrusionCalculator calculator);
    /// <summary>
    /// Takes no session memento, unlike every other settings creator here.
    /// </summary>
    IInsetSettings CreateInsetSettings();
    IInset0PlasticSettings CreateInset0PlasticSettings(ISessionMemento memento, IExtruderP extruder, IExtrusionCalculator calculator);
    IInsetXPlasticSettings CreateInsetXPlasticSettings(ISessionMemento memento, IExtruderP extruder,
        IExtrusionCalculator calculator);
    IInsetFiberSettings CreateInsetFiberSettings(ISessionMemento memento, IExtruderPF extruderPf, IExtrusionCalculator calculator);
    ISkirtSettings CreateSkirtSettings(ISessionMemento memento, IExtruderP extruder, IExtrusionCalculator calculator);
    /// <summary>
    /// Requires inset0 plastic settings and a separate interface extruder in addition to the main
    /// one.
    /// </summary>
    ISupportCalculatedSettings CreateSupportCalculatedSettings(ISessionMemento memento, IExtruderP extruder,
        IExtruderP interfaceExtruder, IExtrusionCalculator calculator, IInset0PlasticSettings inset0Plastic);
}
