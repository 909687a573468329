/*
 * Storage contract for training sessions: list with an archived flag defaulting to false, nullable
 * lookup by id, separate add and update, archive by id.
 */
using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>Persistence boundary for training sessions.</summary>
public interface ITrainingRepository
{
    IReadOnlyList<TrainingSession> GetAll(bool includeArchived = false);
    TrainingSession? GetById(Guid id);
    void Add(TrainingSession session);
    void Update(TrainingSession session);
    void Archive(Guid id);
    int Count();
}
