/*
 * Two-valued flag, START or END, with default values 0 and 1.
 */
namespace Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper
{
    public enum StartFlag
    {
        START,
        END
    }
}
