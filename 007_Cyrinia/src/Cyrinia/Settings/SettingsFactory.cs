/*
 * Builds the program's settings objects: mementos that hold stored values, blank mementos filled
 * with defaults, and the live material, extruder and per-feature settings objects built around
 * them. Callers reach a shared instance through GetInstance, and each other method constructs one
 * concrete type from its arguments and returns it behind its interface. New blank mementos have
 * SetDefault called before they are returned, while overloads that take an existing memento pass
 * it to that type's constructor. The two generic CreateItem methods dispatch by type to the
 * printer, profile and both material mementos, and throw NotImplementedException for any other
 * type.
 */
using System;
using System.Diagnostics.CodeAnalysis;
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

/// <summary>
/// The only field is the static shared instance, so every instance behaves the same; with no
/// declared constructor, code can still create separate instances with new.
/// </summary>
[ExcludeFromCodeCoverage]
public class SettingsFactory : ISettingsFactory
{
    /// <summary>
    /// Holds the object handed out by GetInstance; it stays null until the first call.
    /// </summary>
    private static SettingsFactory? instance;

    /// <summary>
    /// Creates the instance on the first call and returns that same object on every later call.
    /// </summary>
    public static ISettingsFactory GetInstance()
    {
        if (instance == null)
        {
            instance = new SettingsFactory();
        }

        return instance;
    }

    public IMaterialP CreateMaterialP(IMaterialPMemento memento)
    {
        return new MaterialP(memento);
    }

    public T CreateItem<T>() where T : class, ISettingsMemento
    {
        // The branch is chosen from the compile-time type argument by exact equality:
        // CreateItem<IPrinterMemento>() returns a defaulted PrinterMemento, but
        // CreateItem<PrinterMemento>() matches no branch and throws, because only the four
        // interfaces are compared.
        var nameOftype = typeof(T);
        if (nameOftype == typeof(IMaterialPMemento))
        {
            return (T)CreateNewMaterialPMemento();
        }

        if (nameOftype == typeof(IMaterialFMemento))
        {
            return (T)CreateNewMaterialFMemento();
        }

        if (nameOftype == typeof(IPrinterMemento))
        {
            return (T)CreateNewPrinter();
        }

        if (nameOftype == typeof(IProfileMemento))
        {
            return (T)CreateNewProfile();
        }

        throw new NotImplementedException();
    }

    /// <summary>
    /// The branch is chosen from the runtime type of item, not from T, and a null item matches no
    /// pattern and reaches the throw. Checks run in order, so an object that implements more than
    /// one of these interfaces goes to the first match.
    /// </summary>
    public T CreateItem<T>(T item) where T: class, ISettingsMemento
    {
        if (item is IMaterialPMemento md)
        {
            // md has the static type IMaterialPMemento, so overload resolution picks the
            // non-generic CreateItem(IMaterialPMemento) over this generic method and the call does
            // not recurse; the result is then cast back to T.
            return (T)CreateItem(md);
        }

        if (item is IMaterialFMemento mf)
        {
            return (T)CreateItem(mf);
        }

        if (item is IPrinterMemento p)
        {
            return (T)CreateItem(p);
        }

        if (item is IProfileMemento pr)
        {
            return (T)CreateItem(pr);
        }

        throw new NotImplementedException();
    }

    /// <summary>
    /// Passes the given memento to the MaterialPMemento constructor without calling SetDefault.
    /// Each of the four non-generic CreateItem overloads builds the same object as the matching
    /// CreateNew method that takes a memento.
    /// </summary>
    public IMaterialPMemento CreateItem(IMaterialPMemento item)
    {
        return new MaterialPMemento(item);
    }
    
    public IMaterialFMemento CreateItem(IMaterialFMemento item)
    {
        return new MaterialFMemento(item);
    }

    public IPrinterMemento CreateItem(IPrinterMemento item)
    {
        return new PrinterMemento(item);
    }
    
    public IProfileMemento CreateItem(IProfileMemento item)
    {
        return new ProfileMemento(item);
    }

    /// <summary>
    /// SetDefault runs on the new object before it is returned, so callers get a filled-in memento
    /// rather than a bare constructed one. The fiber material, printer, extruder and profile blanks
    /// below follow the same pattern.
    /// </summary>
    public IMaterialPMemento CreateNewMaterialPMemento()
    {
        MaterialPMemento mpm = new MaterialPMemento();
        mpm.SetDefault();
        return mpm;
    }

    public IMaterialPMemento CreateNewMaterialPMemento(IMaterialPMemento memento)
    {
        return new MaterialPMemento(memento);
    }

    public IMaterialF CreateMaterialF(IMaterialFMemento memento)
    {
        return new MaterialF(memento);
    }

    public IMaterialFMemento CreateNewMaterialFMemento()
    {
        MaterialFMemento mfm = new MaterialFMemento();
        mfm.SetDefault();
        return mfm;
    }

    public IMaterialFMemento CreateNewMaterialFMemento(IMaterialFMemento memento)
    {
        return new MaterialFMemento(memento);
    }


    public IPrinterMemento CreateNewPrinter()
    {
        PrinterMemento p = new PrinterMemento();
        p.SetDefault();
        return p;
    }

    public IPrinterMemento CreateNewPrinter(IPrinterMemento memento)
    {
        return new PrinterMemento(memento);
    }

    /// <summary>
    /// Extruder mementos have no overload that takes an existing memento, and CreateItem&lt;T&gt;
    /// does not reach them.
    /// </summary>
    public IExtruderPMemento CreateNewExtruderP()
    {
        ExtruderPMemento epm = new ExtruderPMemento();
        epm.SetDefault();
        return epm;

    }

    public IExtruderPFMemento CreateNewExtruderPF()
    {
        ExtruderPFMemento epfm = new ExtruderPFMemento();
        epfm.SetDefault();
        return epfm;
    }

    public IProfileMemento CreateNewProfile()
    {
        ProfileMemento pm = new ProfileMemento();
        pm.SetDefault();
        return pm;
    }

    public IProfileMemento CreateNewProfile(IProfileMemento memento)
    {
        return new ProfileMemento(memento);
    }

    /// <summary>
    /// Unlike the memento blanks, layup rules and global-variable mementos are returned as
    /// constructed, with no SetDefault call.
    /// </summary>
    public ILayupRule CreateNewLayupRule()
    {
        return new LayupRule();
    }

    public ILayupRule CreateNewLayupRule(ILayupRule layupRule)
    {
        return new LayupRule(layupRule);
    }

    public IGlobalVariableSettingsMemento CreateNewGlobalVariableSettingsMemento()
    {
        return new GlobalVariableSettingsMemento();
    }

    public IGlobalVariableSettingsMemento CreateNewGlobalVariableSettingsMemento(IGlobalVariableSettingsMemento globalVariableSettingsMemento)
    {
        return new GlobalVariableSettingsMemento(globalVariableSettingsMemento);
    }

    /// <summary>
    /// Passes this factory into the session memento, so the memento gets the instance the call was
    /// made on, which need not be the one from GetInstance.
    /// </summary>
    public ISessionMemento CreateSessionMemento()
    {
        return new SessionMemento(this);
    }

    public IHolder CreateHolder()
    {
        return new Holder();
    }

    /// <summary>
    /// Pairs one material with an extruder memento; the PF variant below takes both a P and an F
    /// material.
    /// </summary>
    public IExtruderP CreatExtruderP(IMaterialP material, IExtruderPMemento extruder)
    {
        return new ExtruderP(material, extruder);
    }

    public IExtruderPF CreatExtruderPF(IMaterialP materialP, IMaterialF materialF, IExtruderPFMemento extruder)
    {
        return new ExtruderPF(materialP, materialF, extruder);
    }

    /// <summary>
    /// The methods from here on build per-feature settings from the session memento and, where
    /// needed, extruders, an extrusion calculator or other settings objects. Those arguments must
    /// be built first, so the inset 0 and inset X plastic settings must exist before the overhang
    /// infill settings.
    /// </summary>
    public IGlobalSettings CreateGlobalSettings(ISessionMemento memento)
    {
        return new GlobalSettings(memento);
    }

    public IBrimSettings CraeteBrimSettings(ISessionMemento memento, IExtruderP extruderP, IExtrusionCalculator calculator)
    {
        return new BrimSettings(memento, extruderP, calculator);
    }

    public IInfillSettings CreateInfillSettings(ISessionMemento memento)
    {
        return new InfillSettings(memento);
    }
    
    public IOverhangInfillSettings CreateOverhangInfillSettings(ISessionMemento memento, IInset0PlasticSettings inset0Plastic, IInsetXPlasticSettings insetXPlasticSettings)
    {
        return new OverhangInfillSettings(memento, inset0Plastic, insetXPlasticSettings);
    }

    public IOverhangInsetSettings CreateOverhangInsetSettings(ISessionMemento memento)
    {
        return new OverhangInsetSettings(memento);
    }

    public IInfillPlasticSolidSettings CreateInfillPlasticSolidSettings(
        ISessionMemento memento, 
        IExtruderP extruder,
        IExtrusionCalculator calculator,
        IInfillSettings infillSettings)
    {
        return new InfillPlasticSolidSettings(memento, extruder, calculator, infillSettings);
    }

    public IInfillPlasticCellularSettings CreateInfillPlasticCellularSettings(
        ISessionMemento memento,
        IExtruderP extruder,
        IExtrusionCalculator calculator,
        IInfillSettings infillSettings)
    {
        return new InfillPlasticCellularSettings(memento, extruder, calculator, infillSettings);
    }

    public IInfillFiberSettings CreateInfillFiberSettings(
        ISessionMemento memento,
        IExtruderPF extruder)
    {
        return new InfillFiberSettings(memento, extruder);
    }

    public IInfillFiberSettingsBase CreateInfillFiberSolidSettings(
        ISessionMemento memento,
        IExtrusionCalculator calculator)
    {
        return new InfillFiberSolidSettings(memento, calculator);
    }
    
    public IInfillFiberSettingsBase CreateInfillFiberCellularSettings(
        ISessionMemento memento,
        IExtrusionCalculator calculator)
    {
        return new InfillFiberCellularSettings(memento, calculator);
    }

    /// <summary>
    /// Takes no arguments, unlike its neighbours, so the inset settings are built without a session
    /// memento.
    /// </summary>
    public IInsetSettings CreateInsetSettings()
    {
        return new InsetSettings();
    }
    public IInset0PlasticSettings CreateInset0PlasticSettings(
        ISessionMemento memento,
        IExtruderP extruder,
        IExtrusionCalculator calculator)
    {
        return new Inset0PlasticSettings(memento, extruder, calculator);
    }

    public IInsetXPlasticSettings CreateInsetXPlasticSettings(
        ISessionMemento memento, 
        IExtruderP extruder,
        IExtrusionCalculator calculator)
    {
        return new InsetXPlasticSettings(memento, extruder, calculator);
    }

    public IInsetFiberSettings CreateInsetFiberSettings(
        ISessionMemento memento,
        IExtruderPF extruderPf,
        IExtrusionCalculator calculator)
    {
        return new InsetFiberSettings(memento, extruderPf, calculator);
    }

    public ISkirtSettings CreateSkirtSettings(
        ISessionMemento memento,
        IExtruderP extruder,
        IExtrusionCalculator calculator)
    {
        return new SkirtSettings(memento, extruder, calculator);
    }

    /// <summary>
    /// Takes two extruders, passing the second as the interface extruder, along with inset 0
    /// plastic settings that must already be built.
    /// </summary>
    public ISupportCalculatedSettings CreateSupportCalculatedSettings(
        ISessionMemento memento,
        IExtruderP extruder,
        IExtruderP interfaceExtruder,
        IExtrusionCalculator calculator,
        IInset0PlasticSettings inset0Plastic)
    {
        return new SupportCalculatedSettings(memento, extruder, interfaceExtruder, calculator, inset0Plastic);
    }
}
