using Cyrinia.Aura.Models.Entities.Total;

namespace Cyrinia.Aura.Models.Layer.Datas;

/// <summary>
/// Serializable print layer state.
/// <remarks>Contains separated layer state. For joined layer states use <see cref="SettingsSet"/></remarks>
/// </summary>
public struct LayerData
{
    public readonly SettingsSetTotal SettingsSet { get; }

    public int AbsoluteZUM { get; private set; }

    /// <summary>
    /// <see cref="MicroLayer.LayerIndex"/>
    /// </summary>
    public readonly int MicroLayerIndex { get; }

    /// <summary>
    /// <see cref="LayerEntityBase.Index"/> or <see cref="LayerEntityTravel.Index"/> or <see cref="LayerEntityPause.Index"/>
    /// </summary>
    public readonly int MacroLayerIndex { get; }

    /// <summary>
    /// Because LayerData is a struct, setting this on a copy (such as an element read from a list)
    /// leaves the stored value unchanged.
    /// </summary>
    public LayerEntity LayerEntity { get; set; }

    public LayerData(double absoluteZmm, int microLayerIndex, int macroLayerIndex,
        SettingsSetTotal settingsSet, LayerEntity layerEntity)
    {
        // Convert.ToInt32 rounds to the nearest integer, with halves going to even, instead of
        // truncating. So 0.2 mm gives 200 µm even if the product lands just below 200. Results
        // outside the int range throw OverflowException.
        AbsoluteZUM = Convert.ToInt32(absoluteZmm * 1000);
        this.SettingsSet = settingsSet;
        this.MacroLayerIndex = macroLayerIndex;
        this.LayerEntity = layerEntity;
        this.MicroLayerIndex = microLayerIndex;
    }

    /// <summary>
    /// The value is already in micrometres. An int argument binds to this overload, so passing 2
    /// means 2 µm, not 2 mm.
    /// </summary>
    public LayerData(int absoluteZum, int microLayerIndex, int macroLayerIndex,
        SettingsSetTotal settingsSet, LayerEntity layerEntity)
    {
        AbsoluteZUM = absoluteZum;
        this.SettingsSet = settingsSet;
        this.MacroLayerIndex = macroLayerIndex;
        this.LayerEntity = layerEntity;
        this.MicroLayerIndex = microLayerIndex;
    }

    public override string ToString()
    {
        return LayerEntity.ToString();
    }
}
