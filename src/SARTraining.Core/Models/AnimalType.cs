namespace SARTraining.Core.Models;

/// <summary>Top-level search-animal category.</summary>
public enum AnimalType
{
    /// <summary>
    /// The two kinds of search animal the app tracks.
    /// </summary>
    Canine,
    Equine
}
