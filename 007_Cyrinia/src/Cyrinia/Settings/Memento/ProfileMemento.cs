using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Cyrinia.Settings.ValidValues;
using Newtonsoft.Json;

namespace Cyrinia.Settings.Memento;

/// <summary>
/// A print profile of the legacy settings. Its path-type settings are stored under their
/// interfaces and read back as their memento classes.
/// </summary>
public class ProfileMemento : IProfileMemento
{
    private string _name;
    private Guid? _guid;
    private string _description;
    private int _version;
    private bool _isBelmetoApproved;

    [JsonProperty]
    public string Name
    {
        get => _name;
        set
        {
            if (Equals(_name, value)) return;

            _name = value;
            NotifyPropertyChanged();
        }
    }

    [JsonProperty]
    public Guid? GUID
    {
        get => _guid;
        set
        {
            if (Equals(_guid, value)) return;

            _guid = value;
            NotifyPropertyChanged();
        }
    }

    [JsonProperty]
    public string Description
    {
        get => _description;
        set
        {
            if (Equals(_description, value)) return;

            _description = value;
            NotifyPropertyChanged();
        }
    }

    [JsonIgnore]
    public int TrueVersion => _version;

    [JsonProperty]
    public int? Version
    {
        get => _version;
        set
        {
            var y = value ?? SProfile.Default.Version;
            if (y < SProfile.Default.VersionMin || y > SProfile.Default.VersionMax) y = SProfile.Default.Version;
            if (_version == y) return;

            _version = y;
            NotifyPropertyChanged();
        }
    }

    [JsonIgnore]
    public bool TrueIsBelmetoApproved => _isBelmetoApproved;

    [JsonProperty]
    public bool? IsBelmetoApproved
    {
        get => _isBelmetoApproved;
        set
        {
            if (_isBelmetoApproved == value) return;

            _isBelmetoApproved = value ?? SProfile.Default.IsBelmetoApproved;
            NotifyPropertyChanged();
        }
    }

    [JsonProperty]
    [JsonConverter(typeof(MementoConverter<GlobalSettingsMemento>))]
    public IGlobalSettingsMemento GlobalSettingsMemento { get; set; }

    [JsonProperty]
    [JsonConverter(typeof(MementoConverter<GlobalVariableSettingsMemento>))]
    public IGlobalVariableSettingsMemento GlobalVariableSettingsMemento { get; set; }

    [JsonProperty]
    [JsonConverter(typeof(MementoConverter<FiberPrintingSettingsMemento>))]
    public IFiberPrintingSettingsMemento FiberPrintingSettingsMemento { get; set; }

    [JsonProperty]
    [JsonConverter(typeof(MementoConverter<LayupRule>))]
    public ILayupRule LayupRule { get; set; }

    [JsonProperty]
    [JsonConverter(typeof(MementoConverter<BrimSettingsMemento>))]
    public IBrimSettingsMemento BrimSettingsMemento { get; set; }

    [JsonProperty]
    [JsonConverter(typeof(MementoConverter<SkirtSettingsMemento>))]
    public ISkirtSettingsMemento SkirtSettingsMemento { get; set; }

    [JsonProperty]
    [JsonConverter(typeof(MementoConverter<SSMemento>))]
    public ISSMemento SSMemento { get; set; }

    [JsonProperty]
    [JsonConverter(typeof(MementoConverter<Inset0PlasticSettingsMemento>))]
    public IInset0PlasticSettingsMemento Inset0PlasticSettingsMemento { get; set; }

    [JsonProperty]
    [JsonConverter(typeof(MementoConverter<InsetXPlasticSettingsMemento>))]
    public IInsetXPlasticSettingsMemento InsetXPlasticSettingsMemento { get; set; }

    [JsonProperty]
    [JsonConverter(typeof(MementoConverter<InsetXFiberSettingsMemento>))]
    public IInsetXFiberSettingsMemento InsetXFiberSettingsMemento { get; set; }

    [JsonProperty]
    [JsonConverter(typeof(MementoConverter<InfillPlasticSolidSettingsMemento>))]
    public IInfillPlasticSolidSettingsMemento InfillPlasticSolidSettingsMemento { get; set; }

    [JsonProperty]
    [JsonConverter(typeof(MementoConverter<InfillPlasticCellularSettingsMemento>))]
    public IInfillPlasticCellularSettingsMemento InfillPlasticCellularSettingsMemento { get; set; }

    [JsonProperty]
    [JsonConverter(typeof(MementoConverter<InfillXFiberSolidSettingsMemento>))]
    public IInfillXFiberSolidSettingsMemento InfillXFiberSolidSettingsMemento { get; set; }

    [JsonProperty]
    [JsonConverter(typeof(MementoConverter<InfillXFiberCellularSettingsMemento>))]
    public IInfillXFiberCellularSettingsMemento InfillXFiberCellularSettingsMemento { get; set; }

    [JsonProperty]
    [JsonConverter(typeof(MementoConverter<OverhangInfillSettingsMemento>))]
    public IOverhangInfillSettingsMemento OverhangInfillSettingsMemento { get; set; }

    [JsonProperty]
    [JsonConverter(typeof(MementoConverter<OverhangInsetSettingsMemento>))]
    public IOverhangInsetSettingsMemento OverhangInsetSettingsMemento { get; set; }

    public event PropertyChangedEventHandler PropertyChanged;

    private void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    public ProfileMemento()
    {
    }

    [ExcludeFromCodeCoverage]
    public ProfileMemento(IProfileMemento memento)
    {
        Name = memento.Name;
        GUID = memento.GUID;
        Description = memento.Description;
        Version = memento.Version;
        IsBelmetoApproved = memento.IsBelmetoApproved;
        GlobalSettingsMemento = memento.GlobalSettingsMemento == null ? null : new GlobalSettingsMemento(memento.GlobalSettingsMemento);
        GlobalVariableSettingsMemento = memento.GlobalVariableSettingsMemento == null ? null : new GlobalVariableSettingsMemento(memento.GlobalVariableSettingsMemento);
        FiberPrintingSettingsMemento = memento.FiberPrintingSettingsMemento == null ? null : new FiberPrintingSettingsMemento(memento.FiberPrintingSettingsMemento);
        LayupRule = memento.LayupRule == null ? null : new LayupRule(memento.LayupRule);
        BrimSettingsMemento = memento.BrimSettingsMemento == null ? null : new BrimSettingsMemento(memento.BrimSettingsMemento);
        SkirtSettingsMemento = memento.SkirtSettingsMemento == null ? null : new SkirtSettingsMemento(memento.SkirtSettingsMemento);
        SSMemento = memento.SSMemento == null ? null : new SSMemento(memento.SSMemento);
        Inset0PlasticSettingsMemento = memento.Inset0PlasticSettingsMemento == null ? null : new Inset0PlasticSettingsMemento(memento.Inset0PlasticSettingsMemento);
        InsetXPlasticSettingsMemento = memento.InsetXPlasticSettingsMemento == null ? null : new InsetXPlasticSettingsMemento(memento.InsetXPlasticSettingsMemento);
        InsetXFiberSettingsMemento = memento.InsetXFiberSettingsMemento == null ? null : new InsetXFiberSettingsMemento(memento.InsetXFiberSettingsMemento);
        InfillPlasticSolidSettingsMemento = memento.InfillPlasticSolidSettingsMemento == null ? null : new InfillPlasticSolidSettingsMemento(memento.InfillPlasticSolidSettingsMemento);
        InfillPlasticCellularSettingsMemento = memento.InfillPlasticCellularSettingsMemento == null ? null : new InfillPlasticCellularSettingsMemento(memento.InfillPlasticCellularSettingsMemento);
        InfillXFiberSolidSettingsMemento = memento.InfillXFiberSolidSettingsMemento == null ? null : new InfillXFiberSolidSettingsMemento(memento.InfillXFiberSolidSettingsMemento);
        InfillXFiberCellularSettingsMemento = memento.InfillXFiberCellularSettingsMemento == null ? null : new InfillXFiberCellularSettingsMemento(memento.InfillXFiberCellularSettingsMemento);
        OverhangInfillSettingsMemento = memento.OverhangInfillSettingsMemento == null ? null : new OverhangInfillSettingsMemento(memento.OverhangInfillSettingsMemento);
        OverhangInsetSettingsMemento = memento.OverhangInsetSettingsMemento == null ? null : new OverhangInsetSettingsMemento(memento.OverhangInsetSettingsMemento);
    }

    /// <summary>Set all settings with memory from default-memory.</summary>
    public void SetDefault()
    {
        Name ??= SProfile.Default.Name;
        Description ??= SProfile.Default.Description;
        Version = SProfile.Default.Version;
        IsBelmetoApproved = SProfile.Default.IsBelmetoApproved;
        var globalSettingsMemento = new GlobalSettingsMemento();
        globalSettingsMemento.SetDefault();
        GlobalSettingsMemento = globalSettingsMemento;
        var globalVariableSettingsMemento = new GlobalVariableSettingsMemento();
        globalVariableSettingsMemento.SetDefault();
        GlobalVariableSettingsMemento = globalVariableSettingsMemento;
        var fiberPrintingSettingsMemento = new FiberPrintingSettingsMemento();
        fiberPrintingSettingsMemento.SetDefault();
        FiberPrintingSettingsMemento = fiberPrintingSettingsMemento;
        var layupRule = new LayupRule();
        layupRule.SetDefault();
        LayupRule = layupRule;
        var brimSettingsMemento = new BrimSettingsMemento();
        brimSettingsMemento.SetDefault();
        BrimSettingsMemento = brimSettingsMemento;
        var skirtSettingsMemento = new SkirtSettingsMemento();
        skirtSettingsMemento.SetDefault();
        SkirtSettingsMemento = skirtSettingsMemento;
        var sSMemento = new SSMemento();
        sSMemento.SetDefault();
        SSMemento = sSMemento;
        var inset0PlasticSettingsMemento = new Inset0PlasticSettingsMemento();
        inset0PlasticSettingsMemento.SetDefault();
        Inset0PlasticSettingsMemento = inset0PlasticSettingsMemento;
        var insetXPlasticSettingsMemento = new InsetXPlasticSettingsMemento();
        insetXPlasticSettingsMemento.SetDefault();
        InsetXPlasticSettingsMemento = insetXPlasticSettingsMemento;
        var insetXFiberSettingsMemento = new InsetXFiberSettingsMemento();
        insetXFiberSettingsMemento.SetDefault();
        InsetXFiberSettingsMemento = insetXFiberSettingsMemento;
        var infillPlasticSolidSettingsMemento = new InfillPlasticSolidSettingsMemento();
        infillPlasticSolidSettingsMemento.SetDefault();
        InfillPlasticSolidSettingsMemento = infillPlasticSolidSettingsMemento;
        var infillPlasticCellularSettingsMemento = new InfillPlasticCellularSettingsMemento();
        infillPlasticCellularSettingsMemento.SetDefault();
        InfillPlasticCellularSettingsMemento = infillPlasticCellularSettingsMemento;
        var infillXFiberSolidSettingsMemento = new InfillXFiberSolidSettingsMemento();
        infillXFiberSolidSettingsMemento.SetDefault();
        InfillXFiberSolidSettingsMemento = infillXFiberSolidSettingsMemento;
        var infillXFiberCellularSettingsMemento = new InfillXFiberCellularSettingsMemento();
        infillXFiberCellularSettingsMemento.SetDefault();
        InfillXFiberCellularSettingsMemento = infillXFiberCellularSettingsMemento;
        var overhangInfillSettingsMemento = new OverhangInfillSettingsMemento();
        overhangInfillSettingsMemento.SetDefault();
        OverhangInfillSettingsMemento = overhangInfillSettingsMemento;
        var overhangInsetSettingsMemento = new OverhangInsetSettingsMemento();
        overhangInsetSettingsMemento.SetDefault();
        OverhangInsetSettingsMemento = overhangInsetSettingsMemento;
    }
}
