using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics;


namespace Cyrinia.Settings.ValidValues;

[GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.5.0.0")]
public sealed class SInsetP : ApplicationSettingsBase
{
	private static SInsetP defaultInstance = (SInsetP)Synchronized((SettingsBase)new SInsetP());

	public static SInsetP Default => defaultInstance;

	[ApplicationScopedSetting]
	[DebuggerNonUserCode]
	[DefaultSettingValue("1.2")]
	public global::System.Double EWCoeff
	{
		get
		{
			return (global::System.Double)this[at.ayk(1326)];
		}
	}

	[ApplicationScopedSetting]
	[DebuggerNonUserCode]
	[DefaultSettingValue("50")]
	public global::System.Int32 Speed
	{
		get
		{
			return (global::System.Int32)this[at.ayk(1334)];
		}
	}

	[ApplicationScopedSetting]
	[DebuggerNonUserCode]
	[DefaultSettingValue("0.1")]
	public global::System.Double EWCoeffMin
	{
		get
		{
			return (global::System.Double)this[at.ayk(1340)];
		}
	}

	[ApplicationScopedSetting]
	[DebuggerNonUserCode]
	[DefaultSettingValue("10")]
	public global::System.Double EWCoeffMax
	{
		get
		{
			return (global::System.Double)this[at.ayk(1473)];
		}
	}

	[ApplicationScopedSetting]
	[DebuggerNonUserCode]
	[DefaultSettingValue("1")]
	public global::System.Int32 SpeedMin
	{
		get
		{
			return (global::System.Int32)this[at.ayk(1482)];
		}
	}

	[ApplicationScopedSetting]
	[DebuggerNonUserCode]
	[DefaultSettingValue("1000")]
	public global::System.Int32 SpeedMax
	{
		get
		{
			return (global::System.Int32)this[at.ayk(1501)];
		}
	}

	[ApplicationScopedSetting]
	[DebuggerNonUserCode]
	[DefaultSettingValue("1.0")]
	public global::System.Double ExtrusionMultiplierP
	{
		get
		{
			return (global::System.Double)this[at.ayk(1508)];
		}
	}

	[ApplicationScopedSetting]
	[DebuggerNonUserCode]
	[DefaultSettingValue("0.1")]
	public global::System.Double ExtrusionMultiplierPMin
	{
		get
		{
			return (global::System.Double)this[at.ayk(1523)];
		}
	}

	[ApplicationScopedSetting]
	[DebuggerNonUserCode]
	[DefaultSettingValue("10")]
	public global::System.Double ExtrusionMultiplierPMax
	{
		get
		{
			return (global::System.Double)this[at.ayk(1419)];
		}
	}
}
