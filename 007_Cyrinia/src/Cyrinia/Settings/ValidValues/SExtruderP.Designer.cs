using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics;

namespace Cyrinia.Settings.ValidValues
{
  [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.6.0.0")]
  public sealed class SExtruderP : ApplicationSettingsBase
  {
    private static SExtruderP defaultInstance = (SExtruderP) SettingsBase.Synchronized((SettingsBase) new SExtruderP());

    public static SExtruderP Default
    {
      get
      {
        return SExtruderP.defaultInstance;
      }
    }

    [ApplicationScopedSetting]
    [DefaultSettingValue("0")]
    [DebuggerNonUserCode]
    public int ExtruderIndex
    {
      get
      {
        return (int) this[nameof (ExtruderIndex)];
      }
    }

    [ApplicationScopedSetting]
    [DefaultSettingValue("True")]
    [DebuggerNonUserCode]
    public bool HasFan
    {
      get
      {
        return (bool) this[nameof (HasFan)];
      }
    }

    [DebuggerNonUserCode]
    [DefaultSettingValue("0")]
    [ApplicationScopedSetting]
    public int FanIndex
    {
      get
      {
        return (int) this[nameof (FanIndex)];
      }
    }

    [DefaultSettingValue("0")]
    [DebuggerNonUserCode]
    [ApplicationScopedSetting]
    public double OffsetX
    {
      get
      {
        return (double) this[nameof (OffsetX)];
      }
    }

    [DebuggerNonUserCode]
    [ApplicationScopedSetting]
    [DefaultSettingValue("0")]
    public double OffsetY
    {
      get
      {
        return (double) this[nameof (OffsetY)];
      }
    }

    [ApplicationScopedSetting]
    [DefaultSettingValue("0")]
    [DebuggerNonUserCode]
    public double OffsetZ
    {
      get
      {
        return (double) this[nameof (OffsetZ)];
      }
    }

    [DefaultSettingValue("0.8")]
    [ApplicationScopedSetting]
    [DebuggerNonUserCode]
    public double HeatupSpeed
    {
      get
      {
        return (double) this[nameof (HeatupSpeed)];
      }
    }

    [ApplicationScopedSetting]
    [DefaultSettingValue("0")]
    [DebuggerNonUserCode]
    public int ExtruderIndexMin
    {
      get
      {
        return (int) this[nameof (ExtruderIndexMin)];
      }
    }

    [ApplicationScopedSetting]
    [DefaultSettingValue("255")]
    [DebuggerNonUserCode]
    public int ExtruderIndexMax
    {
      get
      {
        return (int) this[nameof (ExtruderIndexMax)];
      }
    }

    [DebuggerNonUserCode]
    [ApplicationScopedSetting]
    [DefaultSettingValue("0")]
    public int FanIndexMin
    {
      get
      {
        return (int) this[nameof (FanIndexMin)];
      }
    }

    [ApplicationScopedSetting]
    [DefaultSettingValue("255")]
    [DebuggerNonUserCode]
    public int FanIndexMax
    {
      get
      {
        return (int) this[nameof (FanIndexMax)];
      }
    }

    [DebuggerNonUserCode]
    [ApplicationScopedSetting]
    [DefaultSettingValue("-10000")]
    public double OffsetXMin
    {
      get
      {
        return (double) this[nameof (OffsetXMin)];
      }
    }

    [ApplicationScopedSetting]
    [DebuggerNonUserCode]
    [DefaultSettingValue("10000")]
    public double OffsetXMax
    {
      get
      {
        return (double) this[nameof (OffsetXMax)];
      }
    }

    [ApplicationScopedSetting]
    [DefaultSettingValue("-10000")]
    [DebuggerNonUserCode]
    public double OffsetYMin
    {
      get
      {
        return (double) this[nameof (OffsetYMin)];
      }
    }

    [DefaultSettingValue("10000")]
    [DebuggerNonUserCode]
    [ApplicationScopedSetting]
    public double OffsetYMax
    {
      get
      {
        return (double) this[nameof (OffsetYMax)];
      }
    }

    [ApplicationScopedSetting]
    [DebuggerNonUserCode]
    [DefaultSettingValue("-10000")]
    public double OffsetZMin
    {
      get
      {
        return (double) this[nameof (OffsetZMin)];
      }
    }

    [DefaultSettingValue("10000")]
    [DebuggerNonUserCode]
    [ApplicationScopedSetting]
    public double OffsetZMax
    {
      get
      {
        return (double) this[nameof (OffsetZMax)];
      }
    }

    [ApplicationScopedSetting]
    [DefaultSettingValue("0.4")]
    [DebuggerNonUserCode]
    public double NozzleDiameter
    {
      get
      {
        return (double) this[nameof (NozzleDiameter)];
      }
    }

    [DebuggerNonUserCode]
    [ApplicationScopedSetting]
    [DefaultSettingValue("0.1")]
    public double NozzleDiameterMin
    {
      get
      {
        return (double) this[nameof (NozzleDiameterMin)];
      }
    }

    [ApplicationScopedSetting]
    [DebuggerNonUserCode]
    [DefaultSettingValue("4")]
    public double NozzleDiameterMax
    {
      get
      {
        return (double) this[nameof (NozzleDiameterMax)];
      }
    }

    [ApplicationScopedSetting]
    [DefaultSettingValue("100")]
    [DebuggerNonUserCode]
    public double HeatupSpeedMax
    {
      get
      {
        return (double) this[nameof (HeatupSpeedMax)];
      }
    }

    [ApplicationScopedSetting]
    [DefaultSettingValue("0.1")]
    [DebuggerNonUserCode]
    public double HeatupSpeedMin
    {
      get
      {
        return (double) this[nameof (HeatupSpeedMin)];
      }
    }
  }
}
