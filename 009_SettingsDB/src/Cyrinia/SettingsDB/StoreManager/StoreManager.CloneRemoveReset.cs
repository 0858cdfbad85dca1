/*
 * Clones, removes, resets and fixes settings records through per-type stores obtained from
 * _factory, carrying each operation on to dependent records. Cloning a printer copies its
 * extruders and slots, then rebuilds the slot-extruder-material links so they point at the copied
 * extruders; cloning a profile copies its PM settings. Removal deletes the item first, then clears
 * matching session selections and removes dependents, often by calling RemoveItemSettings again
 * for each child. ResetAll and FixChanges act on the item and, for a printer, on its slots and
 * both extruder kinds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.Profile;
using Unity.Interception.Utilities;

namespace Cyrinia.SettingsDB.StoreManager {
	public partial class StoreManager {
		/// <summary>
		/// The top-level copy is made before the type check, and the isTemp argument affects only
		/// that copy. Children are read under the source item's GUID and IsTemp and cloned under
		/// the copy's GUID and IsTemp. Types other than printer, plastic, composite and profile
		/// throw.
		/// </summary>
		public virtual TModel CloneItemSettingsWithoutDB<TModel>(TModel item, bool isTemp, bool lowAp = false) where TModel : class, IBaseSettings {
			TModel t = _factory.GetSettingStore<TModel>().CloneWithoutDB(item, isTemp);
			if (t is PrinterSettings printerSettings) {
				// Maps each source extruder, of either kind, to its clone so the rebuilt SEMs can
				// be pointed at the new extruders; lookups depend on IExtruder equality.
				Dictionary<IExtruder, IExtruder> extrudersDictionary = new Dictionary<IExtruder, IExtruder>();
				foreach (var extruderP in _factory.GetSettingStore<ExtruderPSettings>().ReadByParent(item.GUID, item.IsTemp).ToList()) {
					var clone = _factory.GetSettingStore<ExtruderPSettings>().Clone(extruderP, printerSettings.GUID, printerSettings.IsTemp);
					extrudersDictionary.Add(extruderP, clone);
				}

				foreach (var extruderC in _factory.GetSettingStore<ExtruderCSettings>().ReadByParent(item.GUID, item.IsTemp).ToList()) {
					var clone = _factory.GetSettingStore<ExtruderCSettings>().Clone(extruderC, printerSettings.GUID, printerSettings.IsTemp);
					extrudersDictionary.Add(extruderC, clone);
				}

				// Maps source slots to cloned slots so that each source slot's SEMs can be
				// recreated on its copy.
				Dictionary<SlotSettings, SlotSettings> oldNewSlotsDictionary = new Dictionary<SlotSettings, SlotSettings>();
				foreach (var slotSetting in _factory.GetSettingStore<SlotSettings>().ReadByParent(item.GUID, item.IsTemp).ToList()) {
					var clone = _factory.GetSettingStore<SlotSettings>().Clone(slotSetting, printerSettings.GUID, printerSettings.IsTemp);
					oldNewSlotsDictionary.Add(slotSetting, clone);
				}

				foreach (KeyValuePair<SlotSettings, SlotSettings> keyValuePair in oldNewSlotsDictionary) {
					List<SlotExtruderMaterialSetting> sems = GetSEMsForSlot(keyValuePair.Key).ToList();
					foreach (SlotExtruderMaterialSetting slotExtruderMaterialSetting in sems) {
						IExtruder extruderBySEM = GetExtruderBySEM(slotExtruderMaterialSetting);
						IMaterial materialBySEM = GetMaterialBySEM(slotExtruderMaterialSetting);
						// When the SEM's extruder was cloned above, the clone is used; otherwise
						// the original extruder, or null, is kept. The material is reused as-is
						// and is not cloned.
						if (extruderBySEM != null && extrudersDictionary.TryGetValue(extruderBySEM, out IExtruder extruder)) {
							extruderBySEM = extruder;
						}

						CreateAndAddSEMWithModel(keyValuePair.Value, extruderBySEM, materialBySEM);
					}
				}

				AddBaseSettingTotal<TModel>(printerSettings.Name);
			}
			else if (t is PlasticSettings plasticSettings) {
				AddBaseSettingTotal<TModel>(plasticSettings.Name);
			}
			else if (t is CompositeSettings compositeSettings) {
				AddBaseSettingTotal<TModel>(compositeSettings.Name);
			}
			else if (t is ProfileSettings profileSettings) {
				// PM settings are found by scanning every record for a matching ProfileGuid rather
				// than through ReadByParent. The clones are not collected because they only need
				// to exist in the store.
				List<PMSettings> pmSettingsList = _factory.GetSettingStore<PMSettings>().ReadAll().Where((PMSettings x) => x.ProfileGuid == item.GUID).ToList();
				foreach (PMSettings pmsettings in pmSettingsList) {
					_factory.GetSettingStore<PMSettings>().Clone(pmsettings, profileSettings.GUID, profileSettings.IsTemp);
				}

				AddBaseSettingTotal<TModel>(profileSettings.Name);
			}
			else {
				throw new Exception("Invalid setting type, mismatch detected");
			}

			// LowAP runs only after all dependents have been cloned.
			if (lowAp) {
				LowAP(t);
			}

			return t;
		}

		/// <summary>
		/// The copy keeps the source's ParentGUID, so it belongs to the same parent. Only ExtruderP
		/// and ExtruderC are accepted; any other type throws after the clone is already made.
		/// </summary>
		public virtual TModel CloneItemSettingsWithParent<TModel>(TModel item, bool isTemp, bool lowAp = false) where TModel : class, IBaseSettingsWithParent {
			TModel t = _factory.GetSettingStore<TModel>().Clone(item, item.ParentGUID, isTemp);
			ExtruderPSettings extruderPSettings = t as ExtruderPSettings;
			ExtruderCSettings extruderCSettings;
			if (extruderPSettings == null) {
				extruderCSettings = t as ExtruderCSettings;
				if (extruderCSettings == null) {
					throw new Exception("Invalid setting type, mismatch detected");
				}

				AddParentSettingTotal<TModel>(extruderCSettings.Name);
			}
			else {
				AddParentSettingTotal<TModel>(extruderPSettings.Name);
			}

			if (lowAp) {
				LowAP(t);
			}

			return t;
		}

		public virtual void RemoveItemSettings<TModel>(TModel item) where TModel : class, IBaseSettings {
			// The store removal runs for every type, including those that reach the final throw.
			_factory.GetSettingStore<TModel>().Remove(item);
			// For a material, every reference to it in the SEMs is also dropped.
			if (item is PlasticSettings || item is CompositeSettings) {
				IMaterial material = (IMaterial)item;
				RemoveMaterialFromSEMs(material);
				return;
			}

			if (item is ProfileSettings profileSettings) {
				if (SessionModel.Profile == profileSettings) {
					SessionModel.Profile = null;
				}

				// The matches are copied with ToList before removal, so the store's Settings is
				// not enumerated while it changes. Each recursive call reaches the PMSettings
				// branch, which returns without further work.
				_factory.GetSettingStore<PMSettings>()
				        .Settings.Where((PMSettings x) => x.ProfileGuid == profileSettings.GUID)
				        .ToList()
				        .ForEach(new Action<PMSettings>(RemoveItemSettings));
				return;
			}

			if (item is PrinterSettings printerSettings) {
				if (SessionModel.Printer == printerSettings) {
					SessionModel.Printer = null;
				}

				// Each extruder removal also cleans that extruder out of the SEMs. Each slot
				// removal reindexes the remaining slots and removes that slot's SEMs.
				_factory.GetSettingStore<ExtruderPSettings>()
				        .Settings.Where((ExtruderPSettings x) => x.ParentGUID == printerSettings.GUID)
				        .ToList()
				        .ForEach(new Action<ExtruderPSettings>(RemoveItemSettings));
				_factory.GetSettingStore<ExtruderCSettings>()
				        .Settings.Where((ExtruderCSettings x) => x.ParentGUID == printerSettings.GUID)
				        .ToList()
				        .ForEach(new Action<ExtruderCSettings>(RemoveItemSettings));
				_factory.GetSettingStore<SlotSettings>()
				        .Settings.Where((SlotSettings x) => x.ParentGUID == printerSettings.GUID)
				        .ToList()
				        .ForEach(new Action<SlotSettings>(RemoveItemSettings));
				return;
			}

			if (item is SlotSettings slotSettings) {
				// The sibling slots are read after this slot's removal. If none remain, both the
				// reindexing and the SEM cleanup are skipped.
				List<SlotSettings> slotsListByPrinterGUID = _factory.GetSettingStore<SlotSettings>().ReadByParent(slotSettings.ParentGUID, slotSettings.IsTemp).ToList();
				if (slotsListByPrinterGUID.Count == 0) {
					return;
				}

				RecalculateSlotsIndices(slotSettings, slotsListByPrinterGUID);
				IEnumerable<SlotExtruderMaterialSetting> enumerable = _factory.GetSettingStore<SlotExtruderMaterialSetting>().ReadAll();
				if (enumerable == null) {
					return;
				}

				// Every SEM tied to the removed slot goes through RemoveSlotSem.
				enumerable.Where((SlotExtruderMaterialSetting x) => x.PrinterSlotGuid == slotSettings.GUID).ToList().ForEach(new Action<SlotExtruderMaterialSetting>(RemoveSlotSem<TModel>));
				return;
			}
			else {
				if (item is SlotExtruderMaterialSetting slotExtruderMaterialSetting) {
					// SingleOrDefault throws if more than one session SEM has this GUID. If none
					// match, nothing else happens.
					ISEMModel isemmodel = SessionModel.CurrentSessionSEMs.SingleOrDefault((ISEMModel meta) => meta.GUID == slotExtruderMaterialSetting.GUID);
					if (isemmodel == null) {
						return;
					}

					SessionModel.RemoveSEMModel(isemmodel);
					return;
				}

				if (item is ExtruderCSettings || item is ExtruderPSettings) {
					RemoveOldExtruderFromSEMs((IExtruder)(object)item);
					return;
				}

				// PM settings need no cleanup beyond the store removal.
				if (item is PMSettings) {
					return;
				}

				throw new Exception("Invalid setting type, mismatch detected");
			}
		}

		/// <summary>
		/// Resets the item, and for a printer also its slots and its ExtruderP and ExtruderC
		/// records. Other types reset only themselves.
		/// </summary>
		public virtual void ResetAll<TModel>(TModel item) where TModel : BaseSettings {
			item.ResetAllToBase();
			PrinterSettings printerSettings = item as PrinterSettings;
			if (printerSettings != null) {
				IEnumerable<SlotSettings> slotsByPrinter = GetSlotsByPrinter(printerSettings);
				Action<SlotSettings> action = delegate(SlotSettings slot) { slot.ResetAllToBase(); };
				slotsByPrinter.ForEach(action);
				List<ExtruderPSettings> extrudersPByPrinter = GetExtrudersPByPrinter(printerSettings);
				Action<ExtruderPSettings> action2 = delegate(ExtruderPSettings extruder) { extruder.ResetAllToBase(); };
				extrudersPByPrinter.ForEach(action2);
				List<ExtruderCSettings> extrudersCByPrinter = GetExtrudersCByPrinter(printerSettings);
				Action<ExtruderCSettings> action3 = delegate(ExtruderCSettings extruder) { extruder.ResetAllToBase(); };
				extrudersCByPrinter.ForEach(action3);
			}
		}

		/// <summary>
		/// Uses the same cascade as ResetAll but calls FixChanges on the item and, for a printer,
		/// on each slot and extruder.
		/// </summary>
		public virtual void FixChanges<TModel>(TModel item) where TModel : BaseSettings {
			item.FixChanges();
			PrinterSettings printerSettings = item as PrinterSettings;
			if (printerSettings != null) {
				IEnumerable<SlotSettings> slotsByPrinter = GetSlotsByPrinter(printerSettings);
				Action<SlotSettings> action = delegate(SlotSettings slot) { slot.FixChanges(); };
				slotsByPrinter.ForEach(action);
				List<ExtruderPSettings> extrudersPByPrinter = GetExtrudersPByPrinter(printerSettings);
				Action<ExtruderPSettings> action2 = delegate(ExtruderPSettings extruder) { extruder.FixChanges(); };
				extrudersPByPrinter.ForEach(action2);
				List<ExtruderCSettings> extrudersCByPrinter = GetExtrudersCByPrinter(printerSettings);
				Action<ExtruderCSettings> action3 = delegate(ExtruderCSettings extruder) { extruder.FixChanges(); };
				extrudersCByPrinter.ForEach(action3);
			}
		}
	}
}
