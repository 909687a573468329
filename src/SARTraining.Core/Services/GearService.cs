/*
 * Manages the team's equipment inventory in a repository, covering who holds each item and its
 * service history. Member names are filled onto items whenever they are read. The constructor
 * loads a demo inventory when the repository is empty, and some demo items point at members by
 * their place in the roster. Check-out and check-in change both the assignment and the status.
 * Adding a maintenance record may move the item's last-serviced date forward.
 */
using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

public class GearService : IGearService
{
    private readonly IGearRepository _repo;
    private readonly IMemberService _members;

    public GearService(IGearRepository repo, IMemberService members)
    {
        _repo = repo;
        _members = members;
        // DemoInventory is lazy, so the roster is read while the items are being added. Members
        // must therefore already exist for the demo assignments to hold ids.
        if (_repo.Count() == 0) foreach (var item in DemoInventory()) _repo.Add(item);
    }

    // ----- Inventory --------------------------------------------------

    public IReadOnlyList<GearItem> GetItems()
    {
        var items = _repo.GetAll().OrderBy(i => i.Name).ToList();
        Resolve(items);
        return items;
    }

    public GearItem? GetItem(Guid id)
    {
        var item = _repo.GetById(id);
        // The single item is wrapped in a one-element collection so it can share the list-based
        // name lookup.
        if (item is not null) Resolve([item]);
        return item;
    }

    public void Save(GearItem item)
    {
        // Acts as an upsert: an item is added when its id is not found and updated otherwise.
        if (_repo.GetById(item.Id) is null) _repo.Add(item);
        else _repo.Update(item);
    }

    public void Archive(Guid id) => _repo.Archive(id);

    /// <summary>
    /// Defaults for a new-item form; the item is not stored until Save is called.
    /// </summary>
    public GearItem CreateNew() => new()
    {
        Condition = GearCondition.Good,
        Status = GearStatus.Available,
        PurchaseDate = DateTime.Today
    };

    /// <summary>
    /// Categories to offer in dropdowns: the common set plus anything custom already in use,
    /// so an admin's own category names always show up.
    /// </summary>
    public IReadOnlyList<string> KnownCategories() =>
        SuggestedCategories.Concat(_repo.GetAll().Select(i => i.Category))
            .Where(c => !string.IsNullOrWhiteSpace(c))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .OrderBy(c => c)
            .ToList();

    /// <summary>
    /// Merged with the categories in use by KnownCategories. Distinct ignores case and keeps the
    /// first spelling it meets, so a suggested name wins over a differently cased custom copy.
    /// </summary>
    private static readonly string[] SuggestedCategories =
    [
        "Radios / Comms", "Ropes & Hardware", "Medical", "PPE", "Navigation",
        "Shelter", "Lighting", "Water / Swiftwater", "K9 Equipment", "Vehicles", "Other"
    ];

    public IReadOnlyList<GearItem> MaintenanceDue()
    {
        // Retired items are left out whatever their due state. Items with no NextServiceDue sort
        // last because they fall back to DateTime.MaxValue.
        var items = _repo.GetAll()
            .Where(i => i.Status != GearStatus.Retired &&
                        i.MaintenanceStatus is MaintenanceDueStatus.Overdue or MaintenanceDueStatus.DueSoon)
            .OrderBy(i => i.NextServiceDue ?? DateTime.MaxValue)
            .ToList();
        Resolve(items);
        return items;
    }

    // ----- Assignment & maintenance -----------------------------------

    public void CheckOut(Guid itemId, Guid memberId)
    {
        var item = _repo.GetById(itemId);
        // An unknown id is ignored. The item's current status is not checked, so an item that is
        // already assigned is simply reassigned to the new member.
        if (item is null) return;
        item.AssignedToMemberId = memberId;
        item.Status = GearStatus.Assigned;
        _repo.Update(item);
    }

    public void CheckIn(Guid itemId)
    {
        var item = _repo.GetById(itemId);
        if (item is null) return;
        item.AssignedToMemberId = null;
        // Only an Assigned item goes back to Available. An item that is, for example, OutForRepair
        // keeps that status and only loses its holder.
        if (item.Status == GearStatus.Assigned) item.Status = GearStatus.Available;
        _repo.Update(item);
    }

    public void AddMaintenance(Guid itemId, MaintenanceRecord record)
    {
        var item = _repo.GetById(itemId);
        if (item is null) return;
        // Every record is kept in the history. LastServicedOn only moves forward, so logging an
        // older inspection after a newer one leaves the date unchanged.
        item.MaintenanceHistory.Add(record);

        // Only count service, inspection and test records as "serviced".
        if (record.Type is "Service" or "Inspection" or "Test" &&
            (item.LastServicedOn is null || record.Date > item.LastServicedOn))
            item.LastServicedOn = record.Date;

        _repo.Update(item);
    }

    // ----- Helpers ----------------------------------------------------

    private void Resolve(IReadOnlyList<GearItem> items)
    {
        // Skips the member lookup entirely when no item is assigned.
        if (items.All(i => i.AssignedToMemberId is null)) return;
        var names = _members.GetMembers().ToDictionary(m => m.Id, m => m.FullName);
        // An item whose member id is not found gets a null name instead of a stale one.
        foreach (var item in items)
            item.AssignedToName = item.AssignedToMemberId is { } id && names.TryGetValue(id, out var n) ? n : null;
    }

    /// <summary>Inventory a real team would actually have, so the maintenance views aren't empty.</summary>
    private IEnumerable<GearItem> DemoInventory()
    {
        var roster = _members.GetMembers();
        // Returns null when the roster has fewer than i+1 members, so a demo item can be marked
        // Assigned without any holder.
        Guid? Member(int i) => roster.Count > i ? roster[i].Id : null;

        // Last serviced 400 days ago on a 365-day interval, which puts it 35 days past its
        // interval.
        yield return new GearItem
        {
            Name = "Handheld Radio", Category = "Radios / Comms", MakeModel = "Motorola APX 6000",
            AssetTag = "RAD-014", Condition = GearCondition.Good, Status = GearStatus.Available,
            PurchaseDate = DateTime.Today.AddYears(-3), PurchaseCost = 2400, Location = "Comms cache",
            ServiceIntervalDays = 365, LastServicedOn = DateTime.Today.AddDays(-400),
            MaintenanceHistory =
            {
                new MaintenanceRecord
                {
                    Date = DateTime.Today.AddDays(-400), Type = "Inspection", PerformedBy = "K. Morgan",
                    Passed = true, Notes = "Annual radio check — battery replaced."
                }
            }
        };
        // Serviced 345 days ago on a 365-day interval, which leaves 20 days, and it is held by the
        // first roster member.
        yield return new GearItem
        {
            Name = "Static Rope 200 ft", Category = "Ropes & Hardware", MakeModel = "Sterling HTP 11mm",
            AssetTag = "ROP-007", Condition = GearCondition.Good, Status = GearStatus.Assigned,
            AssignedToMemberId = Member(0), PurchaseDate = DateTime.Today.AddYears(-2),
            PurchaseCost = 380, Location = "With member",
            ServiceIntervalDays = 365, LastServicedOn = DateTime.Today.AddDays(-345),
            MaintenanceHistory =
            {
                new MaintenanceRecord
                {
                    Date = DateTime.Today.AddDays(-345), Type = "Inspection", PerformedBy = "L. Bennett",
                    Passed = true, Notes = "No glazing or core shots. 4 mission-uses logged."
                }
            }
        };
        // Halfway through its 180-day interval, since it was serviced 90 days ago.
        yield return new GearItem
        {
            Name = "Rescue Litter", Category = "Medical", MakeModel = "CMC ProSeries", AssetTag = "LIT-002",
            Condition = GearCondition.Fair, Status = GearStatus.Available,
            PurchaseDate = DateTime.Today.AddYears(-5), PurchaseCost = 650, Location = "Rescue truck",
            ServiceIntervalDays = 180, LastServicedOn = DateTime.Today.AddDays(-90)
        };
        // Has no service interval and is held by the fifth roster member, if one exists.
        yield return new GearItem
        {
            Name = "Trauma Kit", Category = "Medical", MakeModel = "North American Rescue",
            AssetTag = "MED-021", Condition = GearCondition.Good, Status = GearStatus.Assigned,
            AssignedToMemberId = Member(4), Location = "With member", PurchaseCost = 240,
            PurchaseDate = DateTime.Today.AddYears(-1)
        };
        yield return new GearItem
        {
            Name = "GPS Unit", Category = "Navigation", MakeModel = "Garmin GPSMAP 66i",
            AssetTag = "NAV-009", Condition = GearCondition.Good, Status = GearStatus.Available,
            PurchaseDate = DateTime.Today.AddMonths(-14), PurchaseCost = 600,
            Location = "Comms cache", ServiceIntervalDays = 365,
            LastServicedOn = DateTime.Today.AddDays(-30)
        };
        // Has no service dates and is marked OutForRepair, so CheckIn would leave its status
        // unchanged.
        yield return new GearItem
        {
            Name = "Rescue Helmet", Category = "PPE", MakeModel = "Petzl Vertex", AssetTag = "PPE-033",
            Condition = GearCondition.Good, Status = GearStatus.OutForRepair,
            PurchaseDate = DateTime.Today.AddYears(-2), PurchaseCost = 120,
            Location = "Repair bench", Notes = "Suspension webbing frayed — awaiting replacement part."
        };
    }
}
