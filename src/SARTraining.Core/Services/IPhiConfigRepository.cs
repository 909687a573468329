namespace SARTraining.Core.Services;

/// <summary>Persistence boundary for the stored encryption configuration.</summary>
public interface IPhiConfigRepository
{
    /// <summary>
    /// Returns the stored encryption configuration.
    /// </summary>
    PhiConfig Get();
    void Save(PhiConfig config);
    /// <summary>
    /// Clears the stored configuration.
    /// </summary>
    void Clear();
}
