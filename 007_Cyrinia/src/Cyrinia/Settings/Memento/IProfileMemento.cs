using System;
using System.ComponentModel;

namespace Cyrinia.Settings.Memento;

/// <summary>A print profile of the legacy settings: the settings mementos of every path type.</summary>
public interface IProfileMemento : ISettingsMemento, INotifyPropertyChanged
{
    Guid? GUID { get; set; }
    string Description { get; set; }

    int? Version { get; set; }
    int TrueVersion { get; }

    bool? IsBelmetoApproved { get; set; }
    bool TrueIsBelmetoApproved { get; }

    IGlobalSettingsMemento GlobalSettingsMemento { get; set; }
    IGlobalVariableSettingsMemento GlobalVariableSettingsMemento { get; set; }
    IFiberPrintingSettingsMemento FiberPrintingSettingsMemento { get; set; }
    ILayupRule LayupRule { get; set; }
    IBrimSettingsMemento BrimSettingsMemento { get; set; }
    ISkirtSettingsMemento SkirtSettingsMemento { get; set; }
    ISSMemento SSMemento { get; set; }
    IInset0PlasticSettingsMemento Inset0PlasticSettingsMemento { get; set; }
    IInsetXPlasticSettingsMemento InsetXPlasticSettingsMemento { get; set; }
    IInsetXFiberSettingsMemento InsetXFiberSettingsMemento { get; set; }
    IInfillPlasticSolidSettingsMemento InfillPlasticSolidSettingsMemento { get; set; }
    IInfillPlasticCellularSettingsMemento InfillPlasticCellularSettingsMemento { get; set; }
    IInfillXFiberSolidSettingsMemento InfillXFiberSolidSettingsMemento { get; set; }
    IInfillXFiberCellularSettingsMemento InfillXFiberCellularSettingsMemento { get; set; }
    IOverhangInfillSettingsMemento OverhangInfillSettingsMemento { get; set; }
    IOverhangInsetSettingsMemento OverhangInsetSettingsMemento { get; set; }
}
