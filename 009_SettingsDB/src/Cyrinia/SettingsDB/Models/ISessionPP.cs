/*
 * Read-only session view for print parameters. It holds separate plastic and composite SEM lists,
 * the license Edition, the printer, and the SEM for each slot. Eight slots hold plastic SEMs; only
 * the two fiber slots hold composite ones.
 */
using Cyrinia.LM.Enums;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.PrintSettings;


namespace Cyrinia.SettingsDB.Models;

public interface ISessionPP
{
    List<ISEMPPPlastic> CurrentSessionPSEMs { get; }
    
    List<ISEMPPComposite> CurrentSessionCSEMs { get; }
    
    Edition Edition { get; }
    
    PrinterSettings Printer { get; }
    
    ISEMPPPlastic Inset0Slot { get; }
    
    ISEMPPPlastic InsetPlasticSlot { get; }
    
    ISEMPPPlastic InfillSolidSlot { get; }
    
    ISEMPPPlastic InfillPlasticCellularSlot { get; }
    
    ISEMPPPlastic SupportSlot { get; }
    
    ISEMPPPlastic InterfaceSupportSlot { get; }
    
    ISEMPPPlastic BrimSlot { get; }
    
    ISEMPPPlastic SkirtSlot { get; }

    ISEMPPComposite InsetFiberSlot { get; }
    
    ISEMPPComposite InfillFiberSlot { get; }
}
