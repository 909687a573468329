/*
 * Award storage with upsert-by-object, delete-by-id and a count.
 */
namespace SARTraining.Core.Services;

public interface IAwardRepository
{
    IReadOnlyList<Award> GetAll();
    void Upsert(Award award);
    void Delete(Guid id);
    int Count();
}
