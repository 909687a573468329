namespace SARTraining.Core.Models;

/// <summary>
/// Resource capacity level, from most capable (Type 1) down to least (Type 4), with
/// <see cref="NotTyped"/> for ad-hoc/untyped resources.
/// </summary>
public enum NimsType
{
    /// <summary>
    /// Declaration order follows capability, with NotTyped last.
    /// </summary>
    Type1,
    Type2,
    Type3,
    Type4,
    NotTyped
}
