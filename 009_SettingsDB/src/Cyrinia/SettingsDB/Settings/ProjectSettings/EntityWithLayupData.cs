/*
 * Holds a settings record with layup and mask rule lists, model identification strings and three
 * flags. The setters of EnableLayupData and EnableMaskData keep those two flags mutually
 * exclusive. The row constructor leaves row reading to the base class and then starts both rule
 * lists empty. The flag constructor also starts with empty lists, while the full constructor takes
 * the caller's lists and values. EqualsWithoutTemp extends the base comparison to every field
 * declared here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrinia.SettingsDB.Attributes;

namespace Cyrinia.SettingsDB.Settings.ProjectSettings;

[TableName("EntityWithLayupData")]
public class EntityWithLayupData : BaseSettings
{
	private List<LayupRule> _layupRules;

	private List<MaskRule> _maskRules;

	private string _modelName;

	private string _modelType;

	private string _model;

	protected bool _isEnabled;

	private bool _enableLayupData;

	private bool _enableMaskData;

	public List<LayupRule> LayupRules
	{
		get
		{
			return _layupRules;
		}
		protected set
		{
			_layupRules = value;
		}
	}

	public List<MaskRule> MaskRules
	{
		get
		{
			return _maskRules;
		}
		protected set
		{
			_maskRules = value;
		}
	}

	[DataName("ModelName")]
	public string ModelName
	{
		get
		{
			return _modelName;
		}
		protected set
		{
			_modelName = value;
		}
	}

	[DataName("ModelType")]
	public string ModelType
	{
		get
		{
			return _modelType;
		}
		protected set
		{
			_modelType = value;
		}
	}

	[DataName("Model")]
	public string Model
	{
		get
		{
			return _model;
		}
		protected set
		{
			_model = value;
		}
	}

	[DataName("IsEnabled")]
	public bool IsEnabled
	{
		get
		{
			return _isEnabled;
		}
		set
		{
			_isEnabled = value;
			OnPropertyChanged("IsEnabled");
		}
	}

	[DataName("EnableLayupData")]
	public bool EnableLayupData
	{
		get
		{
			return _enableLayupData;
		}
		set
		{
			_enableLayupData = value;
			if (_enableLayupData)
			{
				// Turning layup on forces mask off. The nested setter receives false, so it does
				// not call back into this one, and its change notification fires before this
				// setter's own.
				EnableMaskData = false;
			}
			OnPropertyChanged("EnableLayupData");
		}
	}

	[DataName("EnableMaskData")]
	public bool EnableMaskData
	{
		get
		{
			return _enableMaskData;
		}
		set
		{
			_enableMaskData = value;
			if (_enableMaskData)
			{
				EnableLayupData = false;
			}
			OnPropertyChanged("EnableMaskData");
		}
	}

	public EntityWithLayupData(System.Data.DataRow row)
		: base(row)
	{
		LayupRules = new List<LayupRule>();
		MaskRules = new List<MaskRule>();
	}

	public EntityWithLayupData(bool isEnabled, bool enabledMaskData, bool enabledLayupData)
		: base(isTemp: false)
	{
		LayupRules = new List<LayupRule>();
		MaskRules = new List<MaskRule>();
		IsEnabled = isEnabled;
		// Order matters here: when both flags are true, the mask setter runs last and clears
		// layup, so (true, true, true) ends with mask on and layup off. This overload takes the
		// mask flag before the layup flag.
		EnableLayupData = enabledLayupData;
		EnableMaskData = enabledMaskData;
	}

	public EntityWithLayupData(Guid guid, List<LayupRule> layupRules, List<MaskRule> maskRules, string modelName, string model, Aura.Models.Enums.ModelType modelType, bool enabled, bool enabledLayupData, bool enabledMaskData, bool isTemp)
		: base(isTemp)
	{
		base.GUID = guid;
		IsTemp = isTemp;
		// The caller's list references are kept rather than copied, so later changes to those
		// lists show up in this record.
		LayupRules = layupRules;
		MaskRules = maskRules;
		ModelName = modelName;
		// The enum is stored as its member name string, and Enum.GetName yields null for a value
		// that matches no named member.
		ModelType = Enum.GetName(typeof(Aura.Models.Enums.ModelType), modelType);
		Model = model;
		IsEnabled = enabled;
		EnableLayupData = enabledLayupData;
		EnableMaskData = enabledMaskData;
	}

	public override bool EqualsWithoutTemp(object obj)
	{
		// The cast throws InvalidCastException when obj is of another type.
		EntityWithLayupData entityWithLayupData = (EntityWithLayupData)obj;
		// SequenceEqual compares the rule lists element by element, in order, using each rule's
		// Equals. The same rules in a different order therefore count as different.
		if (base.EqualsWithoutTemp(obj) && ModelName == entityWithLayupData.ModelName && LayupRules.SequenceEqual(entityWithLayupData.LayupRules) && MaskRules.SequenceEqual(entityWithLayupData.MaskRules) && ModelType == entityWithLayupData.ModelType && Model == entityWithLayupData.Model && IsEnabled == entityWithLayupData.IsEnabled && EnableLayupData == entityWithLayupData.EnableLayupData)
		{
			return EnableMaskData == entityWithLayupData.EnableMaskData;
		}
		return false;
	}
}
