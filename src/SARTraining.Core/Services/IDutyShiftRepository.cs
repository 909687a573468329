using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>Persistence boundary for standing-duty shifts on the 24/7 board.</summary>
public interface IDutyShiftRepository
{
    /// <summary>
    /// Each shift is written with Upsert, which inserts or replaces it by id.
    /// </summary>
    IReadOnlyList<DutyShift> GetAll();
    void Upsert(DutyShift shift);
    void Delete(Guid id);
    int Count();
}
