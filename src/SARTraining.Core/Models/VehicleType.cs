/*
 * Vehicle and towed-equipment categories, including generators and command trailers.
 */
namespace SARTraining.Core.Models;

public enum VehicleType
{
    Truck,
    ATV,
    UTV,
    Boat,
    Trailer,
    Snowmobile,
    CommandTrailer,
    Generator,
    Other
}
