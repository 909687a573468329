/*
 * Vehicle fuel sources, with None for unpowered items such as trailers.
 */
namespace SARTraining.Core.Models;

public enum FuelType
{
    Gasoline,
    Diesel,
    Electric,
    Propane,
    None
}
