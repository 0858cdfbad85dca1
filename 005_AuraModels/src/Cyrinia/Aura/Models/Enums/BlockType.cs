/*
 * Lists kinds of toolpath blocks, from moves and extrusion to heating, fan and setup commands,
 * then adds aliases that reuse those values rather than adding new ones.
 */
namespace Cyrinia.Aura.Models.Enums
{
    public enum BlockType
    {
        TRAVEL,
        EXTRUDE_P,
        EXTRUDE_PF,
        MOVE_P,
        MOVE_PF,
        RETRACT,
        CUT,
        HOME,
        DELAY,
        CHANGE_EXTRUDER,
        RESET_EXTRUSION,
        EXTRUDER_HEATUP_SLOW,
        EXTRUDER_HEATUP_FAST,
        BED_HEATUP_SLOW,
        BED_HEATUP_FAST,
        SET_UNIONS,
        SET_POSITIONING,
        FAN_CHANGE_SPEED,
        ACCELERATION_SET,
        JERK_SET,
        NOZZLE_MESH,
        NONE,
        // names the GUI's code viewer (010) uses for its styles and marker layers
        Travel = TRAVEL,
        PrintP = MOVE_P,
        PrintF = MOVE_PF,
        /// <summary>
        /// PrintF and Fiber both share MOVE_PF's value, so none of the three can be told apart at
        /// runtime, and ToString may return any of them.
        /// </summary>
        Fiber = MOVE_PF,
        Extruder = EXTRUDE_P,
        ExtruderPF = EXTRUDE_PF,
        Retract = RETRACT,
        Cut = CUT,
        Nozzle = NOZZLE_MESH
    }
}
