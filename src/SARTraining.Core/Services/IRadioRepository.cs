using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>Persistence boundary for the organization's individual-equipment radio roster.</summary>
public interface IRadioRepository
{
    /// <summary>
    /// Archived radios are left out unless includeArchived is true.
    /// </summary>
    IReadOnlyList<Radio> GetAll(bool includeArchived = false);
    Radio? GetById(Guid id);
    void Add(Radio radio);
    void Update(Radio radio);
    void Archive(Guid id);
    int Count();
}
