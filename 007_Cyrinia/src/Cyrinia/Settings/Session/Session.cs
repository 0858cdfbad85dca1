using System.Collections.Generic;
using System.Linq;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Settings.Entities;
using Cyrinia.Settings.Entities.Brim;
using Cyrinia.Settings.Entities.Infill;
using Cyrinia.Settings.Entities.Inset;
using Cyrinia.Settings.Entities.Overhang;
using Cyrinia.Settings.Entities.Skirt;
using Cyrinia.Settings.Entities.Support;
using Cyrinia.Settings.LayupData;
using Cyrinia.Settings.Material;
using Cyrinia.Settings.Memento;
using Cyrinia.Settings.Printer;

namespace Cyrinia.Settings.Session
{
    /// <summary>
    /// Builds and holds every settings object for one slicing session from a saved memento. It
    /// creates shared material instances, wraps them in extruders, and passes those extruders to
    /// the factory for each feature's settings.
    /// </summary>
    public sealed class Session : ISession
    {
        /// <summary>File pattern of the saved session files in the sessions folder.</summary>
        public const string SessionMetadataFileName = "Session.*";

        public ISessionMemento SessionMemento { get; private set; }
        public IHolder Holder { get; private set; }
        public IGlobalSettings GlobalSettings { get; private set; }
        public IBrimSettings BrimSettings { get; private set; }
        public IInfillSettings InfillSettings { get; private set; }
        public IOverhangInfillSettings OverhangInfillSettings { get; private set; }
        public IOverhangInsetSettings OverhangInsetSettings { get; private set; }
        public IInfillPlasticSolidSettings InfillPlasticSolidSettings { get; private set; }
        public IInfillPlasticCellularSettings InfillPlasticCellularSettings { get; private set; }
        public IInfillFiberSettings InfillFiberSettingsGlobal { get; private set; }
        public IInfillFiberSettingsBase InfillFiberSolidSettings { get; private set; }
        public IInfillFiberSettingsBase InfillFiberCellularSettings { get; private set; }
        public IInsetSettings InsetSettings { get; private set; }
        public IInset0PlasticSettings Inset0PlasticSettings { get; private set; }
        public IInsetXPlasticSettings InsetXPlasticSettings { get; private set; }
        public IInsetFiberSettings InsetFiberSettings { get; private set; }
        public ISkirtSettings SkirtSettings { get; private set; }
        public ISupportCalculatedSettings SupportCalculatedSettings { get; private set; }
        /// <summary>
        /// Filled by the constructor before any GetExtruderP lookup. If the factory is null, this
        /// list and ExtruderPFs stay null, like every other property.
        /// </summary>
        public List<IExtruderP> ExtruderPs { get; }
        public List<IExtruderPF> ExtruderPFs { get; }

        public Session(ISessionMemento memento, IExtrusionCalculator calculator, ISettingsFactory factory)
        {
            // With no factory nothing is built, so every property, including both extruder lists,
            // is left unset.
            if (factory == null)
            {
                return;
            }

            SessionMemento = memento;
            Holder = factory.CreateHolder();
            ExtruderPs = new List<IExtruderP>();
            // The plastic materials of the fiber extruders are merged in, because the fiber loop
            // below looks up their plastic material in the same dictionary. The comparer-based
            // Distinct gives one IMaterialP per distinct material, so extruders with an equal
            // material share one instance.
            var materialPsMemento = memento.ExtrudersPMaterials.Select(x => x.Material)
                .Union(memento.ExtrudersPFMaterials.Select(x => x.MaterialP)).Distinct(MaterialPMemento.MaterialPMementoComparer);

            // Keys use default equality here. Lookups below scan the entries with the memento
            // comparer instead of indexing, and because the keys are already distinct under that
            // comparer, Single finds exactly one match.
            var dictionaryP = new Dictionary<MaterialPMemento, IMaterialP>();

            foreach (var materialP in materialPsMemento)
            {
                var materialP1 = factory.CreateMaterialP(materialP);
                dictionaryP.Add(materialP, materialP1);
            }

            foreach (var extP in memento.ExtrudersPMaterials)
            {
                // Gives null when the printer has no extruder with this index. If two extruders
                // share the index, Single-style lookup throws.
                var ems = SessionMemento.Printer.ExtrudersP.SingleOrDefault(x => x.TrueExtruderIndex == extP.Index);
                var mat = dictionaryP.Single(x => MaterialPMemento.MaterialPMementoComparer.Equals(x.Key, extP.Material));
                var matP = mat.Value;
                var extrP = factory.CreatExtruderP(matP, ems);
                ExtruderPs.Add(extrP);
            }

            // The fiber list is always created, even when no fiber materials exist, so later
            // lookups search an empty list rather than hitting null.
            ExtruderPFs = [];

            var materialFsMemento = memento.ExtrudersPFMaterials.Select(x => x.MaterialF).Distinct(MaterialFMemento.MaterialFMementoComparer);
            var dictionf = new Dictionary<IMaterialFMemento, IMaterialF>();

            // The fiber material and extruder loops run only when this check on the fiber
            // materials passes.
            if (materialFsMemento.TrueAny())
            {
                foreach (var materialF in materialFsMemento)
                {
                    var materialF1 = factory.CreateMaterialF(materialF);

                    dictionf.Add(materialF, materialF1);
                }

                foreach (var extP in memento.ExtrudersPFMaterials)
                {
                    var fbs = SessionMemento.Printer.ExtrudersPF.SingleOrDefault(x => x.TrueExtruderIndex == extP.Index);

                    // Resolves against dictionaryP, which already holds this extruder's plastic
                    // material because of the Union on the plastic material list.
                    var mat = dictionaryP.Single(x => MaterialPMemento.MaterialPMementoComparer.Equals(x.Key, extP.MaterialP));

                    var matP = mat.Value;

                    var mat2 = dictionf.Single(x => MaterialFMemento.MaterialFMementoComparer.Equals(x.Key, extP.MaterialF));
                    var matF = mat2.Value;

                    var extrP = factory.CreatExtruderPF(matP, matF, fbs);
                    ExtruderPFs.Add(extrP);
                }
            }

            // Order matters from here on. InfillSettings must exist before the plastic infill
            // settings that take it, Inset0PlasticSettings before support and overhang infill, and
            // InsetXPlasticSettings before overhang infill. All extruder lookups depend on the
            // lists filled above.
            GlobalSettings = factory.CreateGlobalSettings(memento);
            BrimSettings = factory.CraeteBrimSettings(memento, GetExtruderP(memento.BrimExtruder), calculator);
            InfillSettings = factory.CreateInfillSettings(memento);
            InfillPlasticSolidSettings = factory.CreateInfillPlasticSolidSettings(memento,
                GetExtruderP(memento.InfillSolidExtruder), calculator, InfillSettings);

            InfillPlasticCellularSettings = factory.CreateInfillPlasticCellularSettings(memento,
                GetExtruderP(memento.InfillPlasticCellularExtruder),
                calculator, InfillSettings);

            InfillFiberSettingsGlobal = factory.CreateInfillFiberSettings(memento,
                GetExtruderPF(memento.InfillFiberExtruder));
            InfillFiberSolidSettings = factory.CreateInfillFiberSolidSettings(memento, calculator);
            InfillFiberCellularSettings = factory.CreateInfillFiberCellularSettings(memento, calculator);

            InsetSettings = factory.CreateInsetSettings();
            Inset0PlasticSettings = factory.CreateInset0PlasticSettings(memento,
                GetExtruderP(memento.Inset0Extruder), calculator);
            InsetXPlasticSettings = factory.CreateInsetXPlasticSettings(memento,
                GetExtruderP(memento.InsetPlasticExtruder),
                calculator);
            InsetFiberSettings = factory.CreateInsetFiberSettings(memento,
                GetExtruderPF(memento.InsetFiberExtruder), calculator);

            SkirtSettings = factory.CreateSkirtSettings(memento,
                GetExtruderP(memento.SkirtExtruder), calculator);

            SupportCalculatedSettings = factory.CreateSupportCalculatedSettings(memento,
                GetExtruderP(memento.SupportExtruder),
                GetExtruderP(memento.InterfaceSupportExtruder),
                calculator, Inset0PlasticSettings);

            OverhangInfillSettings =
                factory.CreateOverhangInfillSettings(memento, Inset0PlasticSettings, InsetXPlasticSettings);
            OverhangInsetSettings = factory.CreateOverhangInsetSettings(memento);
        }

        /// <summary>
        /// A null layup rule falls back to the global fiber inset setting; otherwise the rule's own
        /// value wins. The next two methods follow the same pattern for fiber infill.
        /// </summary>
        public bool IsFiberPerimetersGenerated(ILayupRule lr)
        {
            if (lr == null)
            {
                return InsetFiberSettings.GenerateFiberPerimeters;
            }

            return lr.TrueGenerateFiberPerimeters;
        }

        public bool IsFiberInfillGenerated(ILayupRule lr)
        {
            if (lr == null)
            {
                return InfillFiberSettingsGlobal.GenerateFiberInfill;
            }

            return lr.TrueGenerateFiberInfill;
        }

        public FiberInfillType GetFiberInfillType(ILayupRule lr)
        {
            if (lr == null)
            {
                return InfillFiberSettingsGlobal.FiberInfillType;
            }

            return lr.TrueFiberInfillType;
        }

        /// <summary>
        /// Returns null when layup rules are off in the profile, or when the list holds at most one
        /// entry, since a lone entry is only the base. Otherwise it sorts by ascending Priority and
        /// drops the last entry, treated as the base. It then returns the first region whose
        /// inclusive range covers the height. Example: with priorities 1, 2, 3, and 1 spanning
        /// 0–400 and 2 spanning 300–800, height 350 gives region 1 and height 500 gives region 2.
        /// Region 3 is never returned.
        /// </summary>
        public IRegionData GetRegionDataForHeight(List<IRegionData> regionDatas, int height)
        {
            if (!SessionMemento.Profile.LayupRule.TrueUseLayupRules)
            {
                return null;
            }

            if (regionDatas.TrueAny() == false || regionDatas.Count == 1)
            {
                return null;
            }

            var lrdOrderedList = regionDatas.OrderBy(x => x.Priority).ToList();
            lrdOrderedList = lrdOrderedList.Take(lrdOrderedList.Count - 1).ToList(); // exclude base

            return lrdOrderedList.FirstOrDefault(x =>
                x.StartHeightUM <= height && x.EndHeightUM >= height);
        }

        /// <summary>
        /// Gives null when no plastic extruder has this Id, which the factory receives as the
        /// extruder for that feature. Duplicate Ids throw.
        /// </summary>
        private IExtruderP GetExtruderP(int extruderId)
        {
            return ExtruderPs.SingleOrDefault(x => x.Id == extruderId);
        }

        /// <summary>
        /// A missing fiber extruder Id means no fiber extruder is assigned, so null is returned
        /// without searching.
        /// </summary>
        private IExtruderPF GetExtruderPF(int? extruderId)
        {
            if (!extruderId.HasValue)
            {
                return null;
            }

            return ExtruderPFs.SingleOrDefault(x => x.Id == extruderId);
        }
    }
}
