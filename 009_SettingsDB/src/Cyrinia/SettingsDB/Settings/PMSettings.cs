/*
 * Links one profile to one material, either plastic or composite, as a row of the ProfileMaterial
 * table, and checks whether a link matches a given profile, material and temp flag. Links are
 * loaded from a DataRow, built from a material, or copied under a new profile with a fresh GUID.
 */
using Cyrinia.SettingsDB.Attributes;
using Cyrinia.SettingsDB.Settings.Profile;
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;

namespace Cyrinia.SettingsDB.Settings
{
	[TableName("ProfileMaterial")]
	public class PMSettings : BaseSettingsContainer
	{
		protected Guid _profileGuid;
		protected Guid? _compositeGuid;
		protected Guid? _plasticGuid;

		[ForeignKey("Profile")]
		[DataName("ProfileGuid")]
		public Guid ProfileGuid
		{
			get => _profileGuid;
			set { _profileGuid = value; OnPropertyChanged(); }
		}

		[ForeignKey("Composite")]
		[DataName("CompositeGuid")]
		public Guid? CompositeGuid
		{
			get => _compositeGuid;
			protected set { _compositeGuid = value; OnPropertyChanged(); }
		}

		[ForeignKey("Plastic")]
		[DataName("PlasticGuid")]
		public Guid? PlasticGuid
		{
			get => _plasticGuid;
			protected set { _plasticGuid = value; OnPropertyChanged(); }
		}

		/// <summary>
		/// Plastic wins when both ids are set. With neither set it throws, so the IsContainerFor
		/// overloads that reach this call throw too.
		/// </summary>
		public Guid GetMaterialGuid()
		{
			if (PlasticGuid != null) return PlasticGuid.Value;
			if (CompositeGuid != null) return CompositeGuid.Value;
			throw new Exception("One of the material GUID must be set");
		}

		public PMSettings(DataRow row) : base(row)
		{
		}

		/// <summary>
		/// The copy keeps both material ids and the source's temp flag. Only the parent and the
		/// GUID change.
		/// </summary>
		public PMSettings(PMSettings pmSettings, Guid newParentGuid) : base(pmSettings.IsTemp)
		{
			ProfileGuid = newParentGuid;
			CompositeGuid = pmSettings.CompositeGuid;
			PlasticGuid = pmSettings.PlasticGuid;
			GUID = Guid.NewGuid();
		}

		/// <summary>
		/// A material that is neither plastic nor composite leaves both ids null, so later
		/// GetMaterialGuid calls throw.
		/// </summary>
		public PMSettings(Guid parentGuid, bool isTemp, IMaterial material) : base(isTemp)
		{
			ProfileGuid = parentGuid;
			if (material is PlasticSettings) PlasticGuid = material.GUID;
			if (material is CompositeSettings) CompositeGuid = material.GUID;
		}

		public bool IsContainerFor(ProfileSettings profile, IMaterial material)
			=> ProfileGuid == profile.GUID && GetMaterialGuid() == material.GUID && IsTemp == profile.IsTemp;

		public bool IsContainerFor(IMaterial material)
			=> GetMaterialGuid() == material.GUID && IsTemp == material.IsTemp;

		public bool IsContainerFor(ProfileSettings profile, IMaterial material, bool isTemp)
			=> ProfileGuid == profile.GUID && GetMaterialGuid() == material.GUID && IsTemp == isTemp;

		/// <summary>
		/// Matches on the profile alone and never calls GetMaterialGuid, so it cannot throw for a
		/// missing material.
		/// </summary>
		public bool IsContainerFor(ProfileSettings profile)
			=> ProfileGuid == profile.GUID && IsTemp == profile.IsTemp;
	}
}
