using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Cyrinia.Settings.Memento;

/// <summary>
/// A legacy session: the printer and profile, the materials loaded in the printer's extruders
/// (matched by extruder index) and the extruder index that prints each path type.
/// </summary>
public class SessionMemento : ISessionMemento
{
    private readonly ISettingsFactory _factory;

    /// <summary>For reading a session file.</summary>
    public SessionMemento() : this(SettingsFactory.GetInstance())
    {
    }

    public SessionMemento(ISettingsFactory factory)
    {
        _factory = factory;
        ExtrudersPMaterials = new List<ExtruderPMaterial>();
        ExtrudersPFMaterials = new List<ExtruderPFMaterial>();
    }

    [JsonProperty]
    public string Name { get; set; }

    [JsonProperty]
    [JsonConverter(typeof(MementoConverter<PrinterMemento>))]
    public IPrinterMemento Printer { get; set; }

    [JsonProperty]
    [JsonConverter(typeof(MementoConverter<ProfileMemento>))]
    public IProfileMemento Profile { get; set; }

    [JsonProperty]
    public List<ExtruderPMaterial> ExtrudersPMaterials { get; set; }

    [JsonProperty]
    public List<ExtruderPFMaterial> ExtrudersPFMaterials { get; set; }

    [JsonProperty] public int BrimExtruder { get; set; }
    [JsonProperty] public int SkirtExtruder { get; set; }
    [JsonProperty] public int Inset0Extruder { get; set; }
    [JsonProperty] public int InsetPlasticExtruder { get; set; }
    [JsonProperty] public int InfillSolidExtruder { get; set; }
    [JsonProperty] public int InfillPlasticCellularExtruder { get; set; }
    [JsonProperty] public int SupportExtruder { get; set; }
    [JsonProperty] public int InterfaceSupportExtruder { get; set; }
    [JsonProperty] public int? InsetFiberExtruder { get; set; }
    [JsonProperty] public int? InfillFiberExtruder { get; set; }

    /// <summary>
    /// A new default printer and profile, the default plastic in every extruder and the default
    /// fibre in the composite ones; plastic paths on the first plastic extruder, fibre paths on the
    /// first composite extruder.
    /// </summary>
    public void SetDefault()
    {
        Name ??= "Session";
        Printer = _factory.CreateNewPrinter();
        Profile = _factory.CreateNewProfile();

        var plastic = (MaterialPMemento)_factory.CreateNewMaterialPMemento();
        var fiber = (MaterialFMemento)_factory.CreateNewMaterialFMemento();

        ExtrudersPMaterials = Printer.ExtrudersP
            .Select(e => new ExtruderPMaterial { Index = e.TrueExtruderIndex, Material = plastic })
            .ToList();
        ExtrudersPFMaterials = Printer.ExtrudersPF
            .Select(e => new ExtruderPFMaterial { Index = e.TrueExtruderIndex, MaterialP = plastic, MaterialF = fiber })
            .ToList();

        var plasticExtruder = Printer.ExtrudersP.Select(e => e.TrueExtruderIndex).FirstOrDefault();
        BrimExtruder = plasticExtruder;
        SkirtExtruder = plasticExtruder;
        Inset0Extruder = plasticExtruder;
        InsetPlasticExtruder = plasticExtruder;
        InfillSolidExtruder = plasticExtruder;
        InfillPlasticCellularExtruder = plasticExtruder;
        SupportExtruder = plasticExtruder;
        InterfaceSupportExtruder = plasticExtruder;

        var fiberExtruder = Printer.ExtrudersPF.Select(e => (int?)e.TrueExtruderIndex).FirstOrDefault();
        InsetFiberExtruder = fiberExtruder;
        InfillFiberExtruder = fiberExtruder;
    }
}
