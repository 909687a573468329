/*
 * Animal storage: GetAll takes includeArchived, which defaults to false, and Archive takes only an
 * id.
 */
namespace SARTraining.Core.Services;

public interface IAnimalRepository
{
    IReadOnlyList<Animal> GetAll(bool includeArchived = false);
    Animal? GetById(Guid id);
    void Add(Animal animal);
    void Update(Animal animal);
    void Archive(Guid id);
    int Count();
}
