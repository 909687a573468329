/*
 * Drone service states; InService is value 0 and the default.
 */
namespace SARTraining.Core.Models;

public enum DroneStatus
{
    InService,
    Maintenance,
    Grounded,
    Retired,
    InFlight
}
