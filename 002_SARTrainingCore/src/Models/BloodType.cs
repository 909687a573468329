namespace SARTraining.Core.Models;

public enum BloodType
{
    /// <summary>
    /// Unknown is first, so it is the default value.
    /// </summary>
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
