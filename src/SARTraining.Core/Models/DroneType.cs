/*
 * Airframe categories for drones, with Other for anything else listed.
 */
namespace SARTraining.Core.Models;

public enum DroneType
{
    Multirotor,
    FixedWing,
    Vtol,
    Helicopter,
    Other
}
