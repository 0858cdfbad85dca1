using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics;

namespace Cyrinia.Settings.ValidValues
{
  [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.5.0.0")]
  public sealed class SBrim : ApplicationSettingsBase
  {
    private static SBrim defaultInstance = (SBrim) SettingsBase.Synchronized((SettingsBase) new SBrim());

    public static SBrim Default
    {
      get
      {
        return SBrim.defaultInstance;
      }
    }

    [DefaultSettingValue("1.3")]
    [ApplicationScopedSetting]
    [DebuggerNonUserCode]
    public double EWCoeff
    {
      get
      {
        return (double) this[nameof (EWCoeff)];
      }
    }

    [DebuggerNonUserCode]
    [ApplicationScopedSetting]
    [DefaultSettingValue("10")]
    public int Loops
    {
      get
      {
        return (int) this[nameof (Loops)];
      }
    }

    [DefaultSettingValue("0.1")]
    [DebuggerNonUserCode]
    [ApplicationScopedSetting]
    public double EWCoeffMin
    {
      get
      {
        return (double) this[nameof (EWCoeffMin)];
      }
    }

    [ApplicationScopedSetting]
    [DefaultSettingValue("10")]
    [DebuggerNonUserCode]
    public double EWCoeffMax
    {
      get
      {
        return (double) this[nameof (EWCoeffMax)];
      }
    }

    [DefaultSettingValue("0")]
    [ApplicationScopedSetting]
    [DebuggerNonUserCode]
    public int LoopsMin
    {
      get
      {
        return (int) this[nameof (LoopsMin)];
      }
    }

    [ApplicationScopedSetting]
    [DebuggerNonUserCode]
    [DefaultSettingValue("1000")]
    public int LoopsMax
    {
      get
      {
        return (int) this[nameof (LoopsMax)];
      }
    }

    [DefaultSettingValue("1.0")]
    [DebuggerNonUserCode]
    [ApplicationScopedSetting]
    public double ExtrusionMultiplierP
    {
      get
      {
        return (double) this[nameof (ExtrusionMultiplierP)];
      }
    }

    [DefaultSettingValue("0.1")]
    [DebuggerNonUserCode]
    [ApplicationScopedSetting]
    public double ExtrusionMultiplierPMin
    {
      get
      {
        return (double) this[nameof (ExtrusionMultiplierPMin)];
      }
    }

    [DebuggerNonUserCode]
    [DefaultSettingValue("10")]
    [ApplicationScopedSetting]
    public double ExtrusionMultiplierPMax
    {
      get
      {
        return (double) this[nameof (ExtrusionMultiplierPMax)];
      }
    }
  }
}
