/*
 * Edits one gear item. The constructor fills the pick lists, then loads the item named by the
 * navigation service's pending id, or a freshly created one marked new when there is no id or the
 * lookup returns null. Load copies the item into the generated observable properties and the
 * maintenance list, newest first. Change hooks refresh the derived Title and service-due preview.
 * Save rebuilds a GearItem from the fields, hands it to the gear service and returns to the gear
 * list; Cancel returns without saving.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.Core.Models;
using SARTraining.Core.Services;
using SARTraining.App.Services;

namespace SARTraining.App.ViewModels;

public partial class GearEditorViewModel : ObservableObject
{
    private readonly IGearService _gear;
    private readonly IPhotoService _photos;
    private readonly INavigationService _nav;
    /// <summary>
    /// Id and archive flag come from the loaded item and are written back unchanged by Save,
    /// because the form offers no way to edit them.
    /// </summary>
    private System.Guid _id;
    private bool _isArchived;

    public GearEditorViewModel(IGearService gear, IMemberService members,
        IPhotoService photos, INavigationService nav)
    {
        _gear = gear; _photos = photos; _nav = nav;
        Conditions = new ObservableCollection<GearCondition>(System.Enum.GetValues<GearCondition>());
        Statuses = new ObservableCollection<GearStatus>(System.Enum.GetValues<GearStatus>());
        Categories = new ObservableCollection<string>(gear.KnownCategories());
        MaintenanceTypes = new ObservableCollection<string> { "Inspection", "Repair", "Service", "Test" };
        // In Load, the null entry matches when the item has no assigned member id. An id that
        // matches no member also falls back to this entry through FirstOrDefault.
        Assignees = new ObservableCollection<Member?> { null };   // null = unassigned
        foreach (var m in members.GetMembers()) Assignees.Add(m);

        var item = nav.PendingGearId is { } id ? gear.GetItem(id) : null;
        // A pending id whose lookup returns null still produces a new item, with isNew true.
        Load(item ?? gear.CreateNew(), isNew: item is null);
    }

    public ObservableCollection<GearCondition> Conditions { get; }
    public ObservableCollection<GearStatus> Statuses { get; }
    public ObservableCollection<string> Categories { get; }
    public ObservableCollection<string> MaintenanceTypes { get; }
    public ObservableCollection<Member?> Assignees { get; }
    public string? QrPayload { get; private set; }
    public PhotoViewModel? Photo { get; private set; }

    public string Title => IsNew ? "New Gear Item"
        : (string.IsNullOrWhiteSpace(Name) ? "Edit Gear Item" : Name);

    [ObservableProperty] private bool _isNew;
    [ObservableProperty] private string _name = string.Empty;
    [ObservableProperty] private string _category = string.Empty;
    [ObservableProperty] private string _makeModel = string.Empty;
    [ObservableProperty] private string _assetTag = string.Empty;
    [ObservableProperty] private GearCondition _condition;
    [ObservableProperty] private GearStatus _status;
    [ObservableProperty] private System.DateTime? _purchaseDate;
    [ObservableProperty] private decimal? _purchaseCost;
    [ObservableProperty] private Member? _assignee;
    [ObservableProperty] private string _location = string.Empty;
    [ObservableProperty] private string _notes = string.Empty;
    [ObservableProperty] private int? _serviceIntervalDays;
    [ObservableProperty] private System.DateTime? _lastServicedOn;

    public ObservableCollection<MaintenanceRecord> MaintenanceHistory { get; } = new();

    public string NextServiceDuePreview
    {
        get
        {
            // The pattern treats null, zero and negative intervals alike as no schedule.
            if (ServiceIntervalDays is not > 0) return "No schedule set";
            // The last-serviced date takes priority over the purchase date. With a 90-day interval
            // and both dates set, the preview is the last-serviced date plus 90 days.
            var basis = LastServicedOn ?? PurchaseDate;
            if (basis is { } d) return $"Next due {d.AddDays(ServiceIntervalDays.Value):MMM d, yyyy}";
            return "Set a last-serviced or purchase date";
        }
    }

    partial void OnNameChanged(string value) => OnPropertyChanged(nameof(Title));
    partial void OnPurchaseDateChanged(System.DateTime? value) => OnPropertyChanged(nameof(NextServiceDuePreview));
    partial void OnServiceIntervalDaysChanged(int? value) => OnPropertyChanged(nameof(NextServiceDuePreview));
    partial void OnLastServicedOnChanged(System.DateTime? value) => OnPropertyChanged(nameof(NextServiceDuePreview));

    private void Load(GearItem g, bool isNew)
    {
        IsNew = isNew; _id = g.Id; _isArchived = g.IsArchived;
        // New items get neither a QR payload nor a photo view model. These two are not generated
        // properties, so each raises its own change notification.
        QrPayload = isNew ? null : DeepLink.Build("gear", g.Id);
        OnPropertyChanged(nameof(QrPayload));
        Photo = isNew ? null : new PhotoViewModel(_photos, "Gear", g.Id);
        OnPropertyChanged(nameof(Photo));
        Name = g.Name; Category = g.Category; MakeModel = g.MakeModel; AssetTag = g.AssetTag;
        Condition = g.Condition; Status = g.Status; PurchaseDate = g.PurchaseDate;
        PurchaseCost = g.PurchaseCost; Location = g.Location; Notes = g.Notes;
        Assignee = Assignees.FirstOrDefault(m => m?.Id == g.AssignedToMemberId);
        ServiceIntervalDays = g.ServiceIntervalDays;
        LastServicedOn = g.LastServicedOn;
        MaintenanceHistory.Clear();
        foreach (var r in g.MaintenanceHistory.OrderByDescending(r => r.Date))
            MaintenanceHistory.Add(r);
    }

    [RelayCommand]
    private void AddMaintenance()
        => MaintenanceHistory.Insert(0, new MaintenanceRecord { Date = System.DateTime.Today, Type = "Inspection" });

    [RelayCommand]
    private void RemoveMaintenance(MaintenanceRecord? record)
    {
        if (record is not null) MaintenanceHistory.Remove(record);
    }

    [RelayCommand]
    private void Save()
    {
        // Recompute LastServicedOn from the record list if it's newer.
        var latestService = MaintenanceHistory
            .Where(r => r.Type is "Inspection" or "Service" or "Test")
            .Select(r => (System.DateTime?)r.Date)
            .DefaultIfEmpty()
            .Max();
        // Max over nullable dates skips nulls. If the typed date is earlier than the newest
        // Service record, the record's date wins; if both are null, the result stays null.
        var computedLastServiced = new[] { LastServicedOn, latestService }.Max();

        var g = new GearItem
        {
            Id = _id,
            Name = Name.Trim(),
            Category = Category?.Trim() ?? string.Empty,
            MakeModel = MakeModel.Trim(),
            AssetTag = AssetTag.Trim(),
            Condition = Condition,
            Status = Status,
            PurchaseDate = PurchaseDate,
            PurchaseCost = PurchaseCost,
            Location = Location.Trim(),
            Notes = Notes.Trim(),
            AssignedToMemberId = Assignee?.Id,
            ServiceIntervalDays = ServiceIntervalDays,
            LastServicedOn = computedLastServiced,
            IsArchived = _isArchived,
            MaintenanceHistory = MaintenanceHistory.ToList(),
        };
        // Nothing is validated before saving, and navigation happens right after the service call
        // returns.
        _gear.Save(g);
        _nav.OpenGear();
    }

    [RelayCommand]
    private void Cancel() => _nav.OpenGear();
}
