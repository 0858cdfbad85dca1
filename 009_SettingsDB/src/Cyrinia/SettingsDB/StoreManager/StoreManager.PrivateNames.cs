/*
 * Holds, inside StoreManager, a nested static class of string constants that spell out member
 * names, and its summary restricts it to tests. The class has no state and no behavior. Each entry
 * is a compile-time string that callers read directly.
 */
using System;

namespace Cyrinia.SettingsDB.StoreManager
{
    public partial class StoreManager
    {
        #region [VARS]

        /// <summary>
        /// ONLY FOR TESTS
        /// </summary>
        public static class PrivateNames
        {
            /// <summary>
            /// nameof here resolves to the constant itself, because that is the nearest name in
            /// scope, so each value is just its own identifier text. Renaming a StoreManager member
            /// leaves these strings unchanged, and they have to be edited by hand to stay matched.
            /// </summary>
            public const String _factory = nameof(_factory);
            /// <summary>
            /// This is the only entry whose value is not its own name: the constant is called
            /// _initialDataBase but holds the text _initialDataBaseWrapper, so anything looked up
            /// through it uses the Wrapper spelling.
            /// </summary>
            public const String _initialDataBase = "_initialDataBaseWrapper";

            /// <summary>
            /// These values are const, so the compiler copies them into every assembly that
            /// references them. A changed value reaches those assemblies only after they are
            /// rebuilt.
            /// </summary>
            public const String SetSessionSlots = nameof(SetSessionSlots);
            public const String ReplaceSEMMaterial = nameof(ReplaceSEMMaterial);

            public const String RemoveTempPlastics = nameof(RemoveTempPlastics);
            public const String RemoveTempComposites = nameof(RemoveTempComposites);
            public const String RemoveTempPrinters = nameof(RemoveTempPrinters);
            public const String RemoveTempProfiles = nameof(RemoveTempProfiles);

            /// <summary>
            /// Each entry is a bare string with no link to the kind of member it names, so it may
            /// stand for a field, a method or any other member alike, and it carries no signature
            /// or overload information.
            /// </summary>
            public const String GetAllMaterials = nameof(GetAllMaterials);
            public const String GetAllExtruders = nameof(GetAllExtruders);
            public const String Export = nameof(Export);

            public const String RemoveOldExtruderFromSEMs = nameof(RemoveOldExtruderFromSEMs);
            public const String RecalculateSlotsIndices = nameof(RecalculateSlotsIndices);

            public const String InitSessionModel = nameof(InitSessionModel);
            public const String AddExistItem = nameof(AddExistItem);

            public const String GetPrinterBySession = nameof(GetPrinterBySession);
            public const String GetPrinterBySessionOrDefault = nameof(GetPrinterBySessionOrDefault);
            public const String GetComposerA4 = nameof(GetComposerA4);
            public const String GetSEMsForSlot = nameof(GetSEMsForSlot);
            public const String GetExtruderBySEM = nameof(GetExtruderBySEM);
            public const String GetMaterialBySEM = nameof(GetMaterialBySEM);
            public const String GetProfileBySession = nameof(GetProfileBySession);

            public const String CreateAndAddSEMModel = nameof(CreateAndAddSEMModel);
            public const String SessionModelOnPropertyChanged = nameof(SessionModelOnPropertyChanged);
            public const String GetSEMsForPrinter = nameof(GetSEMsForPrinter);
            public const String CreateSEMModel = nameof(CreateSEMModel);
            public const String CreateAndAddSEMWithModel = nameof(CreateAndAddSEMWithModel);
            public const String RemoveMaterialFromSEMs = nameof(RemoveMaterialFromSEMs);
            public const String IsProfileAppropriate = nameof(IsProfileAppropriate);
            public const String HasUnsupportedMaterials = nameof(HasUnsupportedMaterials);
            public const String GetSlotBySEM = nameof(GetSlotBySEM);

            public const String LoadTempItems = nameof(LoadTempItems);
            public const String CheckTempItems = nameof(CheckTempItems);
            public const String AddTempItems = nameof(AddTempItems);

            public const String SetSessionData = nameof(SetSessionData);
            public const String GetEntityWithLayupDatas = nameof(GetEntityWithLayupDatas);
            public const String CheckItemsLicense = nameof(CheckItemsLicense);
            public const String CheckForConflicts = nameof(CheckForConflicts);
            public const String ProcessConflictsAndClearsForTemp = nameof(ProcessConflictsAndClearsForTemp);
            public const String LowAP = nameof(LowAP);
            public const String CheckChildItemsForConflict = nameof(CheckChildItemsForConflict);
            public const String ProcessConflictsAndClears = nameof(ProcessConflictsAndClears);
            public const String FillOldFromNew = nameof(FillOldFromNew);
            public const String UpdateNotAPList = nameof(UpdateNotAPList);
            public const String UpdateNotAPListBSContainer = nameof(UpdateNotAPListBSContainer);
            public const String UpdateAPList = nameof(UpdateAPList);
            public const String ClonePM = nameof(ClonePM);

            public const String ClearBadLicense = nameof(ClearBadLicense);

            public const String GetPMSettings = nameof(GetPMSettings);
            public const String GetSettingsByLicense = nameof(GetSettingsByLicense);
            public const String SetDefaults = nameof(SetDefaults);
            public const String UpdateToNewPrinters = nameof(UpdateToNewPrinters);
            public const String UpdateToNew = nameof(UpdateToNew);
            public const String UpdateToNewProfiles = nameof(UpdateToNewProfiles);
            public const String SyncAP = nameof(SyncAP);
            public const String UpdateToNewNoChildren = nameof(UpdateToNewNoChildren);
            public const String UpdateToNewSessionAP = nameof(UpdateToNewSessionAP);
            /// <summary>
            /// New member names follow the same pattern: a constant initialised with nameof of
            /// itself, so its identifier and its value are the same text. An entry that needs a
            /// different value must use a literal, as _initialDataBase does.
            /// </summary>
            public const String UpdateChildren = nameof(UpdateChildren);
        }

        #endregion [VARS]
    }
}
