namespace Cyrinia.Aura.Models.Entities.PrintData;

public abstract class Consumption
{
    /// <summary>
    /// Extrusion amount of the current print accumulated since the last reset
    /// </summary>
    public virtual double ExtrusionAmountPlastic { get; protected set; }

    /// <summary>
    /// Extrusion amount of the current print accumulated since the last reset
    /// </summary>
    public virtual double ExtrusionAmountFiber { get; protected set; }

    /// <summary>
    /// Total extrusion amount of all 3D prints using the printer
    /// </summary>
    public virtual double TotalAmountPlastic { get; protected set; }

    /// <summary>
    /// Total extrusion amount of all 3D prints using the printer
    /// </summary>
    public virtual double TotalAmountFiber { get; protected set; }

    public virtual void AddExtrusionAmountPlastic(double delta)
    {
        // Delta is not checked, so a negative value lowers the running amount.
        ExtrusionAmountPlastic += delta;
    }

    public virtual void AddExtrusionAmountFiber(double delta)
    {
        ExtrusionAmountFiber += delta;
    }

    public virtual void ResetAmountPlastic()
    {
        // Fold into the total before zeroing; swapping these two lines would lose the current
        // print's amount from the total.
        TotalAmountPlastic += ExtrusionAmountPlastic;
        ExtrusionAmountPlastic = 0;
    }

    public virtual void ResetAmountFiber()
    {
        TotalAmountFiber += ExtrusionAmountFiber;
        ExtrusionAmountFiber = 0;
    }
}
