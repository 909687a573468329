namespace SARTraining.Core.Models;

/// <summary>Who the donor is — individual, business, foundation, government, or other.</summary>
public enum DonorType
{
    /// <summary>
    /// Other is the catch-all for anything not listed.
    /// </summary>
    Individual,
    Business,
    Foundation,
    Government,
    Other
}
