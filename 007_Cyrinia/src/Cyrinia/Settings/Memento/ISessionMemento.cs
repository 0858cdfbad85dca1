using System.Collections.Generic;

namespace Cyrinia.Settings.Memento;

/// <summary>
/// A legacy session: the printer, the profile, the materials loaded in the extruders and the
/// extruder (by index) that prints each path type.
/// </summary>
public interface ISessionMemento : ISettingsMemento
{
    IPrinterMemento Printer { get; set; }
    IProfileMemento Profile { get; set; }

    List<ExtruderPMaterial> ExtrudersPMaterials { get; set; }
    List<ExtruderPFMaterial> ExtrudersPFMaterials { get; set; }

    int BrimExtruder { get; set; }
    int SkirtExtruder { get; set; }
    int Inset0Extruder { get; set; }
    int InsetPlasticExtruder { get; set; }
    int InfillSolidExtruder { get; set; }
    int InfillPlasticCellularExtruder { get; set; }
    int SupportExtruder { get; set; }
    int InterfaceSupportExtruder { get; set; }

    int? InsetFiberExtruder { get; set; }
    int? InfillFiberExtruder { get; set; }
}
