/*
 * Lists two kinematics choices; CoreXY has value 0, so it is the default.
 */
namespace Cyrinia.SettingsDB.Enums;

public enum KinematicsType
{
    CoreXY,
    Cartesian
}
