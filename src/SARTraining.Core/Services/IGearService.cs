using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>
/// Service over the gear inventory: editing, check-out and check-in, and maintenance history.
/// </summary>
public interface IGearService
{
    IReadOnlyList<GearItem> GetItems();
    GearItem? GetItem(Guid id);
    void Save(GearItem item);
    void Archive(Guid id);
    /// <summary>
    /// Returns a fresh item that is not saved until Save is called.
    /// </summary>
    GearItem CreateNew();
    /// <summary>Distinct categories already in use, for the editor's combo box.</summary>
    IReadOnlyList<string> KnownCategories();
    /// <summary>Items whose next maintenance date has passed.</summary>
    IReadOnlyList<GearItem> MaintenanceDue();
    /// <summary>Assigns an item to a member.</summary>
    void CheckOut(Guid itemId, Guid memberId);
    /// <summary>Returns an assigned item to the pool.</summary>
    void CheckIn(Guid itemId);
    /// <summary>Records a maintenance entry on an item's history.</summary>
    void AddMaintenance(Guid itemId, MaintenanceRecord record);
}
