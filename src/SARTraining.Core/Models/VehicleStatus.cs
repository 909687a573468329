/*
 * Vehicle service states; InService is value 0 and the default.
 */
namespace SARTraining.Core.Models;

public enum VehicleStatus
{
    InService,
    OutOfService,
    Retired,
    InUse
}
