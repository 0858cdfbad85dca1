/*
 * Reconciles a session's printer, profile and extruder materials with the settings stores, so that
 * session references point at stored items where one matches. Printer, plastic and fiber
 * synchronization follow one chain: an exact template match, then a match under another name, then
 * for approved items a Defaults entry whose name contains PRODUCTION if its version is not older,
 * and otherwise the session's own item is added to the store. Profile synchronization uses the
 * same chain without the approval check. When the session has no item, a fallback is taken from
 * Defaults, then Users, or created by the factory, reset with SetDefault and added.
 * SynchronizeMaterials picks default plastic and fiber once and hands them to the per-extruder
 * passes.
 */
using System.Linq;
using Cyrinia.Settings.Memento;
using Cyrinia.Settings.Stores;

namespace Cyrinia.Settings.Session;

public static class SessionHelper
{
    /// <summary>
    /// Either replaces session.Printer with a stored printer or adds the session's printer to the
    /// store, so afterwards the session printer is always non-null and, on most paths, held by the
    /// store.
    /// </summary>
    public static void SynchronizePrinter(ISessionMemento session, ISettingsStore<IPrinterMemento> printerStore, ISettingsFactory factory)
    {
        if (session.Printer != null) 
        {
            // An exact template match wins first, so a stored printer always takes precedence over
            // the session's copy.
            IPrinterMemento existingPrinter = printerStore.GetByTemplate(session.Printer);
            if (existingPrinter != null)
            {
                session.Printer = existingPrinter;
                return;
            }
            IPrinterMemento existingPrinterAnotherName = printerStore.GetByTemplateAnotherName(session.Printer);
            if (existingPrinterAnotherName != null)
            {
                session.Printer = existingPrinterAnotherName;
                return;
            }
            // A printer not flagged approved is kept as is and registered with the store; only
            // approved printers are compared against the PRODUCTION default below.
            if (!session.Printer.TrueIsBelmetoApproved)
            {
                printerStore.Add(session.Printer);
                return;
            }
            IPrinterMemento defaultPrinter = null;
            string originalName = session.Printer.Name;
            defaultPrinter = printerStore.Defaults.FirstOrDefault(x => x.Name.Contains("PRODUCTION"));
            if (defaultPrinter == null)
            {
                printerStore.Add(session.Printer);
                return;
            }
            // The stored default replaces the session printer unless the session's is strictly
            // newer. Example: default TrueVersion 5, session 3 gives 5 >= 3, so the default is
            // used; session 7 fails the test and the session printer is added instead.
            if (defaultPrinter.TrueVersion >= session.Printer.TrueVersion) 
            {
                session.Printer = defaultPrinter;
                return;
            }
            printerStore.Add(session.Printer);
            return;
        }

        // No printer in the session: the fallback order is a PRODUCTION default, any default, any
        // user printer, then a freshly created one.
        IPrinterMemento def = printerStore.Defaults.FirstOrDefault(x => x.Name != null && x.Name.Contains("PRODUCTION"));
        if (def != null) 
        {
            session.Printer = def;
            return;
        }
        IPrinterMemento defau = printerStore.Defaults.FirstOrDefault();
        if (defau != null)
        {
            session.Printer = defau;
            return;
        }
        IPrinterMemento default2 = printerStore.Users.FirstOrDefault();
        if (default2 != null)
        {
            session.Printer = default2;
            return;
        }

        // The new printer is reset to default values and added before assignment, so the session
        // never points at a printer the store lacks.
        IPrinterMemento newPrinter = factory.CreateItem<IPrinterMemento>();
        newPrinter.SetDefault();
        printerStore.Add(newPrinter);
        session.Printer = newPrinter;
    }

    /// <summary>
    /// Returns a fallback plastic, trying in turn a PRODUCTION default, a default with the named
    /// default-plastic name, a user plastic whose name contains "1", any default, any user plastic,
    /// and finally a new one. Only the last step changes the store.
    /// </summary>
    public static IMaterialPMemento GetDefaultPlastic(ISettingsStore<IMaterialPMemento> plasticStore, ISettingsFactory factory)
    {
        IMaterialPMemento defaultPlastic = plasticStore.Defaults.FirstOrDefault(x => x.Name != null && x.Name.Contains("PRODUCTION"));
        IMaterialPMemento defaultPlastic2 = null;
        if (defaultPlastic != null)
        {
            return defaultPlastic;
        }
        else
        {
            // Searched in Defaults, unlike the fiber lookup, which looks for its named default in
            // Users.
            defaultPlastic2 = plasticStore.Defaults.FirstOrDefault(x => x.Name != null && x.Name.Contains("Belmeto_default_plastic"));
            if (defaultPlastic2 != null) 
            {
                return defaultPlastic2;
            }
            else 
            {
                // Matches any user plastic whose name contains the character 1 anywhere, e.g. both
                // "PLA1" and "10mm" qualify; the first in enumeration order is taken.
                IMaterialPMemento defaultPlastic3 = plasticStore.Users.FirstOrDefault(x => x.Name != null && x.Name.Contains("1"));
                if (defaultPlastic3 != null) 
                { 
                    return defaultPlastic3;
                }
                else 
                {
                    IMaterialPMemento defPlastic = plasticStore.Defaults.FirstOrDefault();
                    if (defPlastic != null)
                    {
                        return defPlastic;
                    }
                    else 
                    {
                        IMaterialPMemento defPlastic2 = plasticStore.Users.FirstOrDefault();
                        if (defPlastic2 != null)
                        {
                            return defPlastic2;
                        }
                        else 
                        {
                            // Reached only when both Defaults and Users are empty, since the two
                            // earlier FirstOrDefault calls without filters would otherwise have
                            // returned something.
                            IMaterialPMemento newPlastic = factory.CreateItem<IMaterialPMemento>();
                            newPlastic.SetDefault();
                            plasticStore.Add(newPlastic);
                            return newPlastic;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same fallback shape as the plastic version with one fewer step: PRODUCTION default, the
    /// named default fiber among Users, any default, any user fiber, then a new fiber added to the
    /// store.
    /// </summary>
    public static IMaterialFMemento GetDefaultFiber(ISettingsStore<IMaterialFMemento> fiberStore, ISettingsFactory factory)
    {
        IMaterialFMemento defaultFiber = fiberStore.Defaults.FirstOrDefault(x => x.Name != null && x.Name.Contains("PRODUCTION"));
        IMaterialFMemento defaultFiber2 = null;
        if (defaultFiber != null)
        {
            return defaultFiber;
        }
        else
        {
            defaultFiber2 = fiberStore.Users.FirstOrDefault(x => x.Name != null && x.Name.Contains("Belmeto_default_fiber"));
            if (defaultFiber2 != null)
            {
                return defaultFiber2;
            }
            else
            {
                IMaterialFMemento defFiber = fiberStore.Defaults.FirstOrDefault();
                if (defFiber != null)
                {
                    return defFiber;
                }
                else
                {
                    IMaterialFMemento defFiber2 = fiberStore.Users.FirstOrDefault();
                    if (defFiber2 != null)
                    {
                        return defFiber2;
                    }
                    else
                    {
                        // Reached only when both Defaults and Users are empty.
                        IMaterialFMemento newFiber = factory.CreateItem<IMaterialFMemento>();
                        newFiber.SetDefault();
                        fiberStore.Add(newFiber);
                        return newFiber;
                    }
                }
            }
        }
    }

    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public static void SynchronizePlasticExtruders(ISessionMemento session, IMaterialPMemento defaultPlastic, ISettingsStore<IMaterialPMemento> plasticStore)
    {
        // Each extruder's material is passed through a local because a property cannot be passed
        // by ref, then the resolved value is written back.
        foreach (ExtruderPMaterial extruderPMaterial in session.ExtrudersPMaterials)
        {
            IMaterialPMemento plastic = extruderPMaterial.Material;
            SynchronizePlastic(ref plastic, defaultPlastic, plasticStore);
            extruderPMaterial.Material = plastic as MaterialPMemento;
        }
    }

    /// <summary>
    /// Resolves one plastic through the ref parameter; the caller must read the variable back to
    /// see the result. A null plastic becomes the supplied default with no store lookup.
    /// </summary>
    public static void SynchronizePlastic(ref IMaterialPMemento plastic, IMaterialPMemento defaultPlastic, ISettingsStore<IMaterialPMemento> plasticStore)
    {
        if (plastic == null) 
        { 
            plastic = defaultPlastic as MaterialPMemento;
            return;
        }
        IMaterialPMemento existingPlastic = plasticStore.GetByTemplate(plastic);
        if (existingPlastic != null) 
        {
            plastic = existingPlastic as MaterialPMemento;
            return;
        }
        IMaterialPMemento existingPlasticAnotherName = plasticStore.GetByTemplateAnotherName(plastic);
        if (existingPlasticAnotherName != null)
        {
            plastic = existingPlasticAnotherName as MaterialPMemento;
            return;
        }
        // Unapproved plastics are added to the store unchanged and keep their identity in the
        // caller.
        if (!plastic.TrueIsBelmetoApproved)
        {
            plasticStore.Add(plastic);
            return;
        }
        IMaterialPMemento defaultPlasticSearch = null;
        string originalName = plastic.Name;
        defaultPlasticSearch = plasticStore.Defaults.FirstOrDefault(x => x.Name.Contains("PRODUCTION"));
        if (defaultPlasticSearch == null)
        {
            plasticStore.Add(plastic);
            return;
        }
        // Equal versions favor the stored default; only a strictly newer incoming plastic is added
        // instead.
        if (defaultPlasticSearch.TrueVersion >= plastic.TrueVersion)
        {
            plastic = defaultPlasticSearch as MaterialPMemento;
            return;
        }
        plasticStore.Add(plastic);
    }

    /// <summary>
    /// Fiber counterpart of SynchronizePlastic with the same order of checks; a null fiber becomes
    /// the supplied default.
    /// </summary>
    public static void SynchronizeFiber(ref IMaterialFMemento fiber, IMaterialFMemento defaultFiber, ISettingsStore<IMaterialFMemento> fiberStore)
    {
        if (fiber == null) 
        { 
            fiber = defaultFiber as MaterialFMemento;
            return;
        }
        IMaterialFMemento existingFiber = fiberStore.GetByTemplate(fiber);
        if (existingFiber != null)
        {
            fiber = existingFiber as MaterialFMemento;
            return;
        }
        IMaterialFMemento existingFiberAnotherName = fiberStore.GetByTemplateAnotherName(fiber);
        if (existingFiberAnotherName != null)
        {
            fiber = existingFiberAnotherName as MaterialFMemento;
            return;
        }
        // Unapproved fibers are added as they are, skipping the PRODUCTION comparison.
        if (!fiber.TrueIsBelmetoApproved)
        {
            fiberStore.Add(fiber);
            return;
        }
        IMaterialFMemento defaultFiberSearch = null;
        string originalName = fiber.Name;
        defaultFiberSearch = fiberStore.Defaults.FirstOrDefault(x => x.Name.Contains("PRODUCTION"));
        if (defaultFiberSearch == null)
        {
            fiberStore.Add(fiber);
            return;
        }
        if (defaultFiberSearch.TrueVersion >= fiber.TrueVersion)
        {
            fiber = defaultFiberSearch as MaterialFMemento;
            return;
        }
        fiberStore.Add(fiber);
    }

    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public static void SynchronizeFiberExtruders(ISessionMemento session, ISettingsStore<IMaterialPMemento> plasticStore, ISettingsStore<IMaterialFMemento> fiberStore, IMaterialPMemento defaultPlastic, IMaterialFMemento defaultFiber)
    {
        // Each extruder of this kind carries both a plastic and a fiber; both are resolved
        // independently against their own stores and defaults.
        foreach (ExtruderPFMaterial extruderPFMaterial in session.ExtrudersPFMaterials)
        {
            IMaterialPMemento plastic = extruderPFMaterial.MaterialP;
            SynchronizePlastic(ref plastic, defaultPlastic, plasticStore);
            extruderPFMaterial.MaterialP = plastic as MaterialPMemento;

            IMaterialFMemento fiber = extruderPFMaterial.MaterialF;
            SynchronizeFiber(ref fiber, defaultFiber, fiberStore);
            extruderPFMaterial.MaterialF = fiber as MaterialFMemento;
        }
    }

    /// <summary>
    /// Entry point for materials; the default plastic and fiber are computed once and shared by
    /// every extruder, so a null material on several extruders resolves to the same object.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public static void SynchronizeMaterials(ISessionMemento session, ISettingsStore<IMaterialPMemento> plasticStore, ISettingsStore<IMaterialFMemento> fiberStore, ISettingsFactory factory)
    {
        // Called before the extruder passes because it may add a new item to the store, which
        // later lookups then see.
        IMaterialPMemento defaultPlastic = GetDefaultPlastic(plasticStore, factory);
        IMaterialFMemento defaultFiber = GetDefaultFiber(fiberStore, factory);
        SynchronizePlasticExtruders(session, defaultPlastic, plasticStore);
        SynchronizeFiberExtruders(session, plasticStore, fiberStore, defaultPlastic, defaultFiber);
    }

    /// <summary>
    /// Resolves session.Profile like the printer, but carries the session profile's layup rule and
    /// global variable settings over to whichever profile is chosen.
    /// </summary>
    public static void SynchronizeProfile(ISessionMemento session, ISettingsStore<IProfileMemento> profileStore, ISettingsFactory factory)
    {
        if (session.Profile != null) 
        {
            // Copies are made through the factory before session.Profile is replaced; doing this
            // later would read the settings of the stored profile instead of the incoming one.
            ILayupRule layupRule = factory.CreateNewLayupRule(session.Profile.LayupRule);
            IGlobalVariableSettingsMemento globalVariableSettingsMemento = factory.CreateNewGlobalVariableSettingsMemento(session.Profile.GlobalVariableSettingsMemento);

            IProfileMemento existingProfile = profileStore.GetByTemplate(session.Profile);
            if (existingProfile != null) 
            {
                session.Profile = existingProfile;
            }
            else 
            {
                IProfileMemento existingProfileAnotherName = profileStore.GetByTemplateAnotherName(session.Profile);
                if (existingProfileAnotherName != null)
                {
                    session.Profile = existingProfileAnotherName;
                }
                else 
                {
                    IProfileMemento defaultProfile = null;
                    string originalName = session.Profile.Name;
                    defaultProfile = profileStore.Defaults.FirstOrDefault(x => x.Name.Contains("PRODUCTION"));
                    if (defaultProfile == null)
                    {
                        profileStore.Add(session.Profile);
                    }
                    else
                    {
                        // Version is nullable here: if the default's Version is null the
                        // comparison is false and the session profile is added. Example: Version 4
                        // against TrueVersion 4 keeps the default.
                        int? v_profile = defaultProfile.Version;
                        int r_profile = session.Profile.TrueVersion;
                        if (v_profile >= r_profile)
                        {
                            session.Profile = defaultProfile;
                        }
                        else
                        {
                            profileStore.Add(session.Profile);
                        }
                    }
                }
            }
            // Applied to whichever profile ended up in the session, including a stored or default
            // one, so those shared objects get the incoming layup rule and global variables.
            session.Profile.LayupRule = layupRule;
            session.Profile.GlobalVariableSettingsMemento = globalVariableSettingsMemento;
            return;
        }

        // No profile in the session: same fallback order as for printers, ending in a new profile
        // reset with SetDefault and added to the store.
        IProfileMemento defProfile = profileStore.Defaults.FirstOrDefault(x => x.Name != null && x.Name.Contains("PRODUCTION"));
        if (defProfile != null) 
        { 
            session.Profile = defProfile;
            return;
        }
        IProfileMemento defProfile2 = profileStore.Defaults.FirstOrDefault();
        if (defProfile2 != null)
        { 
            session.Profile = defProfile2;
            return;
        }
        IProfileMemento defProfile3 = profileStore.Users.FirstOrDefault();
        if (defProfile3 != null)
        {
            session.Profile = defProfile3;
            return;
        }

        IProfileMemento newProfile = factory.CreateItem<IProfileMemento>();
        newProfile.SetDefault();
        profileStore.Add(newProfile);
        session.Profile = newProfile;
    }
}
