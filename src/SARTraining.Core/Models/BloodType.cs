/*
 * ABO/Rh blood types; Unknown is value 0, so it is the default.
 */
namespace SARTraining.Core.Models;

public enum BloodType
{
    Unknown,
    OPositive,
    ONegative,
    APositive,
    ANegative,
    BPositive,
    BNegative,
    ABPositive,
    ABNegative
}
