namespace SARTraining.Core.Services;

public interface IAnimalService
{
    IReadOnlyList<Animal> GetAnimals();
    Animal? GetAnimal(Guid id);
    void Save(Animal animal);
    void Archive(Guid id);
    /// <summary>
    /// Gives a new unsaved record; Save persists it.
    /// </summary>
    Animal CreateNew();

    /// <summary>The top-level training session types for the given animal type.</summary>
    IReadOnlyList<string> SessionTypesFor(AnimalType type);
}
