/*
 * Returns the achievements for one user, looked up by id.
 */
namespace SARTraining.Core.Services;

public interface IAchievementService
{
    IReadOnlyList<Achievement> GetAchievements(Guid userId);
}
