using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>
/// Persistence boundary for <see cref="TrainingCode"/> — the org's editable list
/// of training-session codes.
/// </summary>
public interface ITrainingCodeRepository
{
    /// <summary>
    /// Has no Delete, so codes are kept.
    /// </summary>
    IReadOnlyList<TrainingCode> GetAll();
    void Add(TrainingCode code);
    void Update(TrainingCode code);
    int Count();
}
